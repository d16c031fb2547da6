/*
 * Holds a range and a position, both set once through the constructor and read-only from outside.
 */
using System;

namespace ThreeDeeCam.Common
{
    public class ImageProcessProgressEventArgs
    {
        public int Range { get; private set; }
        public int Position { get; private set; }

        public ImageProcessProgressEventArgs(int range, int position)
        {
            Range = range;
            Position = position;
        }
    }
}
