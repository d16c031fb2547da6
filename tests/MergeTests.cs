/*
 * Checks the anaglyph and side-by-side merges in two ways: through taps on the running app, and by
 * calling ImageProcessingService directly on small solid bitmaps. The app tests open a
 * PhoneSession, write solid-colour JPEGs into its pictures folder, and pick or take them in order.
 * They then tap merge and read the merged file back through ImageRepository. AssertPixel unpacks
 * the packed ARGB ints that all the checks compare. Solid builds the bitmaps that the direct
 * service calls take.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ThreeDeeCam.Common;
using ThreeDeeCam.Data;
using ThreeDeeCam.Services;
using WindowsPhone.Stubs;
using Xunit;

namespace ThreeDeeCam.Tests
{
    public class MergeTests
    {
        // Luminance (0.299, 0.587, 0.114) of the two test colours: 124.2 and 148.8.
        private const byte LeftRed = 200, LeftGreen = 100, LeftBlue = 50;
        private const byte RightRed = 20, RightGreen = 220, RightBlue = 120;

        /// <summary>
        /// Red is read from bits 16–23, green from bits 8–15 and blue from bits 0–7, and alpha is
        /// ignored. The range is inclusive on both sides, so expected 124 with tolerance 3 accepts
        /// 121 to 127. The tolerance absorbs JPEG rounding in the app tests. SettingsTests calls
        /// this too.
        /// </summary>
        internal static void AssertPixel(int expectedRed, int expectedGreen, int expectedBlue, int pixel, int tolerance = 0)
        {
            Assert.InRange((pixel >> 16) & 0xFF, expectedRed - tolerance, expectedRed + tolerance);
            Assert.InRange((pixel >> 8) & 0xFF, expectedGreen - tolerance, expectedGreen + tolerance);
            Assert.InRange(pixel & 0xFF, expectedBlue - tolerance, expectedBlue + tolerance);
        }

        /// <summary>
        /// Every pixel gets the same packed value, with alpha 255 in the top byte. That makes the
        /// int negative, which AssertPixel's masking ignores.
        /// </summary>
        private static WriteableBitmap Solid(int width, int height, byte red, byte green, byte blue)
        {
            var bitmap = new WriteableBitmap(width, height);
            Array.Fill(bitmap.Pixels, (255 << 24) | (red << 16) | (green << 8) | blue);
            return bitmap;
        }

        /// <summary>
        /// The pictures are used in the order they were added: pick takes a-left and take takes
        /// b-right.
        /// </summary>
        [Fact]
        public void PickTakeAndMergeShowTheAnaglyph()
        {
            using (var session = new PhoneSession())
            {
                session.AddPicture("a-left.jpg", 160, 120, LeftRed, LeftGreen, LeftBlue);
                session.AddPicture("b-right.jpg", 160, 120, RightRed, RightGreen, RightBlue);

                Handset.Tap("PickLeftImage");
                Assert.Equal("picture 400x300", PhoneSession.Shown("leftImage"));
                // Merge stays disabled until both a left and a right image are stored.
                Assert.Equal("3D (disabled)", PhoneSession.Shown("MergeImages"));
                Handset.Tap("TakeRightImage");
                Assert.Equal("picture 400x300", PhoneSession.Shown("rightImage"));
                Assert.Equal("3D", PhoneSession.Shown("MergeImages"));

                // The next picture wraps round to the left one: picking again replaces the stored file.
                Handset.Tap("PickLeftImage");
                Assert.Equal("picture 400x300", PhoneSession.Shown("leftImage"));

                // Merging opens PicturePage, and the merged file keeps the 160-pixel source width.
                Handset.Tap("MergeImages");
                Assert.Equal("PicturePage", PhoneSession.Page);
                Assert.Equal("picture 400x300", PhoneSession.Shown("mergedImage"));
                var merged = ImageRepository.GetImageFromFile(ImageRepository.MergedImageFileName);
                Assert.Equal(160, merged.PixelWidth);
                // Index 60 * 160 + 80 is row 60, column 80, the centre. With the default pair, red
                // is the left luminance 124, green is the right luminance 149, and blue is 0.
                AssertPixel(124, 149, 0, merged.Pixels[60 * 160 + 80], 3);

                // A second merge saves over the merged file the picture page has shown.
                Handset.Tap("Close");
                Handset.Tap("MergeImages");
                // Reaching PicturePage again shows the second save over the merged file did not
                // fail.
                Assert.Equal("PicturePage", PhoneSession.Page);
            }
        }

        /// <summary>
        /// With an empty pictures folder, pick and take store nothing, so merge stays disabled.
        /// </summary>
        [Fact]
        public void PickWithNoPictureChangesNothing()
        {
            using (new PhoneSession())
            {
                Handset.Tap("PickLeftImage");
                Handset.Tap("TakeRightImage");

                Assert.Equal("no picture", PhoneSession.Shown("leftImage"));
                Assert.False(ImageRepository.HasLeftImage || ImageRepository.HasRightImage);
                Assert.Equal("3D (disabled)", PhoneSession.Shown("MergeImages"));
            }
        }

        [Fact]
        public void SideBySideHoldsLeftInTheLeftHalfAndRightInTheRightHalf()
        {
            using (var session = new PhoneSession())
            {
                // The setting is stored before any tap, so the merge that follows reads it.
                new SettingsRepository().UseSideBySide = true;
                session.AddPicture("a-left.jpg", 160, 120, LeftRed, LeftGreen, LeftBlue);
                session.AddPicture("b-right.jpg", 160, 120, RightRed, RightGreen, RightBlue);
                Handset.Tap("PickLeftImage");
                Handset.Tap("PickRightImage");

                Handset.Tap("MergeImages");

                var merged = ImageRepository.GetImageFromFile(ImageRepository.MergedImageFileName);
                Assert.Equal(160, merged.PixelWidth);
                // Column 30 falls in the left half and column 130 in the right half of the
                // 160-pixel-wide result. Each half keeps its source colour within 4.
                AssertPixel(LeftRed, LeftGreen, LeftBlue, merged.Pixels[60 * 160 + 30], 4);
                AssertPixel(RightRed, RightGreen, RightBlue, merged.Pixels[60 * 160 + 130], 4);
            }
        }

        /// <summary>
        /// Each row gives the flag, the left tone, the right tone, and then the expected red, green
        /// and blue of a merged pixel.
        /// </summary>
        [Theory]
        [InlineData(false, 255, 0, 0, 0, 255, 0, 124, 149, 0)]   // left red, right green: green from the right eye
        [InlineData(false, 0, 0, 255, 255, 0, 0, 149, 0, 124)]   // left blue, right red: red from the right eye
        [InlineData(true, 255, 0, 0, 0, 255, 0, 124, 149, 60)]   // toned, left red: blue is half of the right pixel's
        [InlineData(true, 0, 0, 255, 255, 0, 0, 149, 50, 124)]   // toned, left not red: green is half of the left pixel's
        public void MergedPixelsFollowTheColourPair(bool toned, byte lr, byte lg, byte lb, byte rr, byte rg, byte rb, int red, int green, int blue)
        {
            var service = new ImageProcessingService(new SettingsRepository());
            var left = Solid(4, 3, LeftRed, LeftGreen, LeftBlue);
            var right = Solid(4, 3, RightRed, RightGreen, RightBlue);
            var leftTone = Color.FromArgb(255, lr, lg, lb);
            var rightTone = Color.FromArgb(255, rr, rg, rb);

            // The flag chooses the toned merge or the plain one. Both are called without cropping.
            var merged = toned
                ? service.MergeTonedImage(left, right, leftTone, rightTone, false)
                : service.MergeLeftRightImage(left, right, leftTone, rightTone, false);

            // Index 5 is row 1, column 1 of the 4 × 3 result. Every pixel is the same, so any
            // index would do.
            AssertPixel(red, green, blue, merged.Pixels[5]);
        }

        /// <summary>
        /// The crop centres on each picture. Left starts at (2010 − 2000) / 2 = 5 columns and (2004
        /// − 2004 + 4) / 2 = 2 rows in, so its pixel at row 2, column 5 becomes cropped index 0.
        /// </summary>
        [Fact]
        public void CropTakesTheCentred2000PixelsOfALargerPicture()
        {
            var service = new ImageProcessingService(new SettingsRepository());
            var left = Solid(2010, 2004, 0, 0, 0);
            // A white pixel gives left luminance 255, so the merged pixel is red 255 against a
            // black right image.
            left.Pixels[2 * 2010 + 5] = unchecked((int)0xFFFFFFFF);
            var right = Solid(2012, 2004, 0, 0, 0);

            var cropped = service.MergeLeftRightImage(left, right, SettingsRepository.FullRed, SettingsRepository.FullGreen, true);
            var whole = service.MergeLeftRightImage(left, right, SettingsRepository.FullRed, SettingsRepository.FullGreen, false);

            Assert.Equal(2000, cropped.PixelWidth);
            Assert.Equal(2000, cropped.PixelHeight);
            AssertPixel(255, 0, 0, cropped.Pixels[0]);
            // Uncropped, the result takes the left picture's 2010 × 2004 size, not the right
            // picture's 2012 width. The white pixel then stays at its own index.
            Assert.Equal(2010, whole.PixelWidth);
            Assert.Equal(2004, whole.PixelHeight);
            AssertPixel(255, 0, 0, whole.Pixels[2 * 2010 + 5]);
        }

        /// <summary>
        /// A channel passes only when it is strictly above 128, so 129 passes while 128 and 0 do
        /// not.
        /// </summary>
        [Fact]
        public void ColourFilterPassesAChannelOnlyAbove128()
        {
            var filter = ColorFilter.FromColor(Color.FromArgb(255, 129, 128, 0));

            Assert.True(filter.RedFilter);
            Assert.False(filter.GreenFilter);
            Assert.False(filter.BlueFilter);
        }
    }
}
