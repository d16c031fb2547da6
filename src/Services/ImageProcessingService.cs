/*
 * Builds a stereo picture from the stored left and right images and writes it as the merged image
 * file. CreateAnaglyphImage and CreateSideBySideImage each load both files, compose a new
 * WriteableBitmap, save it and then raise MergeCompleted synchronously. The anaglyph path reduces
 * each source pixel to a grey value weighted by ToneFactor.BlackAndWhite. The left and right
 * ColorFilters then decide which output channel takes which eye's value. The toned variant fills
 * channels claimed by neither filter from half of one source's own colour. Both anaglyph merges
 * use only the overlapping area of the two images and can centre-crop it to 2000 pixels per axis.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ThreeDeeCam.Common;
using ThreeDeeCam.Data;

namespace ThreeDeeCam.Services
{
    public class ImageProcessingService
    {
        #region privates

        private const double DeltaBlue = 0.05;
        private const double DeltaGreen = 0.15;
        /// <summary>
        /// Side length of the centre crop, used when cropping is requested and the overlap is
        /// larger.
        /// </summary>
        private const int MaxPixelsCroppedX = 2000;
        /// <summary>
        /// Same crop limit for the vertical axis.
        /// </summary>
        private int MaxPixelsCroppedY = 2000;
        #endregion

        #region events

        public event EventHandler MergeCompleted;

        #endregion

        private SettingsRepository settingsRepository;

        public ImageProcessingService(SettingsRepository settingsRepository)
        {
            this.settingsRepository = settingsRepository; 
        }

        public void CreateAnaglyphImage()
        {
            // The ToneOriginalColor setting selects between the toned merge and the plain grey
            // merge; both get the same tones and crop flag.
            var bitmap = settingsRepository.ToneOriginalColor
                             ? MergeTonedImage(
                                   ImageRepository.GetImageFromFile(ImageRepository.LeftImageFileName),
                                   ImageRepository.GetImageFromFile(ImageRepository.RightImageFileName),
                                   settingsRepository.LeftToneColor, settingsRepository.RightToneColor,
                                   settingsRepository.CropMaxPixels)
                             : MergeLeftRightImage(
                                   ImageRepository.GetImageFromFile(ImageRepository.LeftImageFileName),
                                   ImageRepository.GetImageFromFile(ImageRepository.RightImageFileName),
                                   settingsRepository.LeftToneColor, settingsRepository.RightToneColor,
                                   settingsRepository.CropMaxPixels);

            ImageRepository.SaveImageToFile(bitmap, ImageRepository.MergedImageFileName);
            OnMergeCompleted();
        }

        public void CreateSideBySideImage()
        {
            var leftBitmap = ImageRepository.GetImageFromFile(ImageRepository.LeftImageFileName);
            var rightBitmap = ImageRepository.GetImageFromFile(ImageRepository.RightImageFileName);

            // ensure use the same size of images
            int maxResWidth = Math.Min(leftBitmap.PixelWidth, rightBitmap.PixelWidth);
            // The output takes the smaller width and the smaller height, so a larger source is
            // clipped at its right or bottom edge.
            int maxResHeight = Math.Min(leftBitmap.PixelHeight, rightBitmap.PixelHeight);

            // Each source is wrapped in an Image element sized to its own pixels so it can be
            // drawn into the target with transforms.
            Image leftImage = new Image { Source = leftBitmap, Width = leftBitmap.PixelWidth, Height = leftBitmap.PixelHeight };
            Image rightImage = new Image { Source = rightBitmap, Width = rightBitmap.PixelWidth, Height = rightBitmap.PixelHeight};

            // create left half of side by side
            WriteableBitmap leftSideBySide = new WriteableBitmap(maxResWidth, maxResHeight);

            // Halving only the horizontal scale squeezes the left image into the left half.
            // Example: with two 1600x1200 sources it fills x 0 to 800 at full height.
            leftSideBySide.Render(leftImage, new ScaleTransform()
            {
                    ScaleX = 0.5,
                    ScaleY = 1.0
            });

            // create right half of side by side
            var groupTransform = new TransformGroup();
            groupTransform.Children.Add(new ScaleTransform()
                                                {
                                                    ScaleX = 0.5,
                                                    ScaleY = 1.0
                                                });
            // The group applies the scale first and then this shift, so the offset is in output
            // pixels. Example: a 1600-pixel-wide right image is shifted by 800 and fills x 800 to
            // 1600.
            groupTransform.Children.Add(new TranslateTransform()
                                            {
                                                X = rightBitmap.PixelWidth / 2
                                            });

            leftSideBySide.Render(rightImage, groupTransform);

            // Render only queues drawing into a WriteableBitmap; Invalidate commits it, so the
            // saved pixels contain both halves.
            leftSideBySide.Invalidate();

            ImageRepository.SaveImageToFile(leftSideBySide, ImageRepository.MergedImageFileName);
            OnMergeCompleted();
        }

        public WriteableBitmap MergeLeftRightImage(WriteableBitmap leftBitmap, WriteableBitmap rightBitmap,
                                                   Color leftTone, Color rightTone, bool cropMaxPixels)
        {
            var leftFilter = ColorFilter.FromColor(leftTone);
            var rightFilter = ColorFilter.FromColor(rightTone);

            // Pixels is a flat row-major array, so a row's stride equals the image's pixel width.
            // Each source keeps its own stride, so images of different widths are still addressed
            // correctly.
            var leftImageStride = leftBitmap.PixelWidth;
            var rightImageStride = rightBitmap.PixelWidth;

            // ensure use the same size of images
            int maxResWidth = Math.Min(leftBitmap.PixelWidth, rightBitmap.PixelWidth);
            int maxResHeight = Math.Min(leftBitmap.PixelHeight, rightBitmap.PixelHeight);

            var cropX = maxResWidth > MaxPixelsCroppedX;
            var cropY = maxResHeight > MaxPixelsCroppedY;

            // Example: overlap width 2592 with cropping on gives xOrigin (2592 - 2000) / 2 = 296
            // and an output width of 2000. The source columns read are 296 to 2295, which is still
            // inside the narrower image.
            int xOrigin = (cropX && cropMaxPixels) ? (maxResWidth - MaxPixelsCroppedX) / 2 : 0;
            int yOrigin = (cropY && cropMaxPixels) ? (maxResHeight - MaxPixelsCroppedY) / 2 : 0;
            int xEndLength = (cropX && cropMaxPixels) ? MaxPixelsCroppedX : maxResWidth;
            int yEndLength = (cropY && cropMaxPixels) ? MaxPixelsCroppedY : maxResHeight;

            // The target is exactly the chosen area, so its own stride is xEndLength.
            WriteableBitmap bitmap = new WriteableBitmap(xEndLength, yEndLength);

            // Both eyes are reduced to grey with the same channel weights.
            var factor = ToneFactor.BlackAndWhite;

            for (var y = 0; y < yEndLength; y++)
            {
                for (var x = 0; x < xEndLength; x++)
                {
                    // The same offset is applied to both sources, so matching output pixels come
                    // from the same position in each photo.
                    int leftSourceIndex = leftImageStride * (y + yOrigin) + x + xOrigin;
                    int rightSourceIndex = rightImageStride * (y + yOrigin) + x + xOrigin;
                    int targetIndex = xEndLength * y + x;

                    var leftSourcePixelBytes = leftBitmap.Pixels[leftSourceIndex];
                    var rightSourcePixelBytes = rightBitmap.Pixels[rightSourceIndex];

                    var newPixel = MergePixel(factor, leftSourcePixelBytes, leftFilter, rightSourcePixelBytes,
                                              rightFilter);
                    bitmap.Pixels[targetIndex] = newPixel;
                }
            }


            return bitmap;
        }

        /// <summary>
        /// Follows the layout, cropping and indexing of MergeLeftRightImage, but uses
        /// MergeTonedPixel, which also takes colour from one eye.
        /// </summary>
        public WriteableBitmap MergeTonedImage(WriteableBitmap leftBitmap, WriteableBitmap rightBitmap,
                                               Color leftTone, Color rightTone, bool cropMaxPixels)
        {
            // A red component above 128 in the left tone picks the right image as the colour
            // source; otherwise the left image is used.
            var useLeftTone = leftTone.R > 128;

            var leftFilter = ColorFilter.FromColor(leftTone);
            var rightFilter = ColorFilter.FromColor(rightTone);

            var leftImageStride = leftBitmap.PixelWidth;
            var rightImageStride = rightBitmap.PixelWidth;

            // ensure use the same size of images
            int maxResWidth = Math.Min(leftBitmap.PixelWidth, rightBitmap.PixelWidth);
            int maxResHeight = Math.Min(leftBitmap.PixelHeight, rightBitmap.PixelHeight);

            var cropX = maxResWidth > MaxPixelsCroppedX;
            var cropY = maxResHeight > MaxPixelsCroppedY;

            int xOrigin = (cropX && cropMaxPixels) ? (maxResWidth - MaxPixelsCroppedX) / 2 : 0;
            int yOrigin = (cropY && cropMaxPixels) ? (maxResHeight - MaxPixelsCroppedY) / 2 : 0;
            int xEndLength = (cropX && cropMaxPixels) ? MaxPixelsCroppedX : maxResWidth;
            int yEndLength = (cropY && cropMaxPixels) ? MaxPixelsCroppedY : maxResHeight;

            WriteableBitmap bitmap = new WriteableBitmap(xEndLength, yEndLength);

            var factor = ToneFactor.BlackAndWhite;

            for (var y = 0; y < yEndLength; y++)
            {
                for (var x = 0; x < xEndLength; x++)
                {
                    int leftSourceIndex = leftImageStride * (y + yOrigin) + x + xOrigin;
                    int rightSourceIndex = rightImageStride * (y + yOrigin) + x + xOrigin;
                    int targetIndex = xEndLength * y + x;

                    var leftSourcePixelBytes = leftBitmap.Pixels[leftSourceIndex];
                    var rightSourcePixelBytes = rightBitmap.Pixels[rightSourceIndex];

                    // This pixel supplies the green or blue channel whenever neither filter claims
                    // that channel.
                    var extraPixelBytes = useLeftTone ? rightSourcePixelBytes : leftSourcePixelBytes;

                    var newPixel = MergeTonedPixel(factor, leftSourcePixelBytes, leftFilter, rightSourcePixelBytes,
                                              rightFilter, extraPixelBytes);
                    bitmap.Pixels[targetIndex] = newPixel;
                }
            }


            return bitmap;
        }

        void OnMergeCompleted()
        {
            // The check avoids a null reference when nothing is subscribed.
            if (MergeCompleted != null)
            {
                MergeCompleted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Merge two pixels of left and right image into anachrome pixel
        /// </summary>
        /// <param name="leftFilter">anachrome color for left eye (red)</param>
        /// <param name="rightFilter">anachrome color for right eye (cyan)</param>
        int MergePixel(ToneFactor bwToneFactor,
                                int leftSourcePixelBytes, ColorFilter leftFilter,
                                int rightSourcePixelBytes, ColorFilter rightFilter)
        {
            // Bits 16 to 23 are read as red, 8 to 15 as green and 0 to 7 as blue. The grey value
            // is their sum weighted by the tone factor.
            var lValue = (bwToneFactor.RedFactor*((leftSourcePixelBytes >> 16) & 0xFF)) +
                         (bwToneFactor.GreenFactor*((leftSourcePixelBytes >> 8) & 0xFF)) +
                         (bwToneFactor.BlueFactor*(leftSourcePixelBytes & 0xFF));

            var rValue = (bwToneFactor.RedFactor*((rightSourcePixelBytes >> 16) & 0xFF)) +
                         (bwToneFactor.GreenFactor*((rightSourcePixelBytes >> 8) & 0xFF)) +
                         (bwToneFactor.BlueFactor*(rightSourcePixelBytes & 0xFF));

            // Red takes the left grey value if the left filter has red, and otherwise the right
            // one. Green and blue take the left value, else the right value, else zero. Adding 0.5
            // before the byte cast rounds to the nearest integer, for example 100.6 becomes 101.
            return ((byte) ((leftFilter.RedFilter ? lValue + 0.5f : rValue + 0.5f))) << 16 |
                   ((byte) ((leftFilter.GreenFilter ? lValue + 0.5f : (rightFilter.GreenFilter ? rValue + 0.5f : 0f))) << 8) |
                   ((byte) ((leftFilter.BlueFilter ? lValue + 0.5f : (rightFilter.BlueFilter ? rValue + 0.5f : 0.0f))));
        }

        int MergeTonedPixel(ToneFactor bwToneFactor,
                                int leftSourcePixelBytes, ColorFilter leftFilter,
                                int rightSourcePixelBytes, ColorFilter rightFilter, int extraPixelBytes)
        {
            var lValue = (bwToneFactor.RedFactor * ((leftSourcePixelBytes >> 16) & 0xFF)) +
                         (bwToneFactor.GreenFactor * ((leftSourcePixelBytes >> 8) & 0xFF)) +
                         (bwToneFactor.BlueFactor * (leftSourcePixelBytes & 0xFF));

            var rValue = (bwToneFactor.RedFactor * ((rightSourcePixelBytes >> 16) & 0xFF)) +
                         (bwToneFactor.GreenFactor * ((rightSourcePixelBytes >> 8) & 0xFF)) +
                         (bwToneFactor.BlueFactor * (rightSourcePixelBytes & 0xFF));

            // Same channel choice as MergePixel, except that an unclaimed green or blue channel
            // gets half of that channel from extraPixelBytes. Example: an extra green of 200 gives
            // 0.5 * 200 + 0.5 = 100.5, stored as 100.
            return ((byte)((leftFilter.RedFilter ? lValue + 0.5f : rValue + 0.5f))) << 16 |
                   ((byte)((leftFilter.GreenFilter ? lValue + 0.5f : (rightFilter.GreenFilter ? rValue + 0.5f : 0.5f * ((extraPixelBytes >> 8) & 0xFF) + 0.5f))) << 8) |
                   ((byte)((leftFilter.BlueFilter ? lValue + 0.5f : (rightFilter.BlueFilter ? rValue + 0.5f : 0.5f * ((extraPixelBytes) & 0xFF) + 0.5f))));
        }
    }
}
