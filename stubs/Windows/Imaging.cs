// Stand-in for Silverlight's System.Windows.Media.Imaging and Microsoft.Phone's PictureDecoder and
// SaveJpeg on Windows Phone 7.1. JPEG decoding and encoding go through StbImageSharp and
// StbImageWriteSharp.
using System;
using System.IO;
using System.Windows.Controls;
using StbImageSharp;
using StbImageWriteSharp;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }

        public int PixelHeight { get; protected set; }
    }

    public class BitmapImage : BitmapSource
    {
        public void SetSource(Stream streamSource)
        {
            var info = ImageInfo.FromStream(streamSource).Value;
            PixelWidth = info.Width;
            PixelHeight = info.Height;
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        /// <summary>One premultiplied ARGB value a pixel, row by row.</summary>
        public int[] Pixels { get; private set; }

        /// <summary>
        /// Draws an Image whose source is a WriteableBitmap through the transform, taking the
        /// nearest source pixel; what falls outside this bitmap is clipped.
        /// </summary>
        public void Render(UIElement element, Transform transform)
        {
            var source = (element as Image)?.Source as WriteableBitmap;
            if (source == null)
            {
                return;
            }

            double scaleX = 1, scaleY = 1, offsetX = 0, offsetY = 0;
            transform?.Append(ref scaleX, ref scaleY, ref offsetX, ref offsetY);
            for (var y = 0; y < PixelHeight; y++)
            {
                var sourceY = (int)Math.Floor((y + 0.5 - offsetY) / scaleY);
                for (var x = 0; x < PixelWidth; x++)
                {
                    var sourceX = (int)Math.Floor((x + 0.5 - offsetX) / scaleX);
                    if (sourceX >= 0 && sourceX < source.PixelWidth && sourceY >= 0 && sourceY < source.PixelHeight)
                    {
                        Pixels[y * PixelWidth + x] = source.Pixels[sourceY * source.PixelWidth + sourceX];
                    }
                }
            }
        }

        /// <summary>Render draws straight into Pixels here, so there is nothing left to do.</summary>
        public void Invalidate()
        {
        }

        /// <summary>
        /// Writes the bitmap as a JPEG scaled to targetWidth x targetHeight (nearest pixel); alpha
        /// is dropped. The orientation is not applied.
        /// </summary>
        public void SaveJpeg(Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            var rgb = new byte[targetWidth * targetHeight * 3];
            for (var y = 0; y < targetHeight; y++)
            {
                for (var x = 0; x < targetWidth; x++)
                {
                    var pixel = Pixels[(y * PixelHeight / targetHeight) * PixelWidth + x * PixelWidth / targetWidth];
                    var i = (y * targetWidth + x) * 3;
                    rgb[i] = (byte)(pixel >> 16);
                    rgb[i + 1] = (byte)(pixel >> 8);
                    rgb[i + 2] = (byte)pixel;
                }
            }

            new ImageWriter().WriteJpg(rgb, targetWidth, targetHeight, StbImageWriteSharp.ColorComponents.RedGreenBlue, targetStream, quality);
        }
    }
}

namespace Microsoft.Phone
{
    using System.Windows.Media.Imaging;

    public static class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source)
        {
            var image = ImageResult.FromStream(source, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var bitmap = new WriteableBitmap(image.Width, image.Height);
            for (var i = 0; i < bitmap.Pixels.Length; i++)
            {
                bitmap.Pixels[i] = (image.Data[i * 4 + 3] << 24) | (image.Data[i * 4] << 16) | (image.Data[i * 4 + 1] << 8) | image.Data[i * 4 + 2];
            }
            return bitmap;
        }
    }
}
