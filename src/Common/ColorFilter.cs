/*
 * Turns a color into three on/off channel flags.
 */
using System.Windows.Media;

namespace ThreeDeeCam.Common
{
    public class ColorFilter
    {
        public bool RedFilter;
        public bool GreenFilter;
        public bool BlueFilter;
        /// <summary>
        /// Each channel is on only above 128, so the color (200, 50, 128) gives red on and green
        /// and blue off.
        /// </summary>
        public static ColorFilter FromColor(Color color)
        {
            return new ColorFilter
                       {
                           RedFilter = color.R > 128,
                           GreenFilter = color.G > 128,
                           BlueFilter = color.B > 128,
                       };
        }
    }
}
