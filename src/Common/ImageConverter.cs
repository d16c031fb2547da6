/*
 * Converts a writable bitmap to a BitmapImage by passing it through an in-memory 400 by 300 JPEG
 * at quality 100; a null input gives an empty BitmapImage.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Phone;

namespace ThreeDeeCam.Common
{
    public class ImageConverter
    {
        public static BitmapImage WritableBitmapToBitmapImage(WriteableBitmap writableBitmap)
        {
            var ms = new MemoryStream();
            var result = new BitmapImage();
            if (writableBitmap != null)
            {
                writableBitmap.SaveJpeg(ms, 400, 300, 0, 100);
                // Rewinds the stream so SetSource reads the JPEG just written instead of starting
                // at its end.
                ms.Seek(0, SeekOrigin.Begin);
                result.SetSource(ms);
            }
            return result;
        }
    }
}
