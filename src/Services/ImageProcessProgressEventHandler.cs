/*
 * Delegate type for events reporting image-processing progress.
 */
using ThreeDeeCam.Common;

namespace ThreeDeeCam.Services
{
    public delegate void ImageProcessProgressEventHandler(object sender, ImageProcessProgressEventArgs e);
}
