/*
 * Checks that settings choices show on the settings page and survive a close and restart. Close
 * followed by PhoneSession.Start inside one session keeps the isolated store, so the restarted app
 * reads the choices back. A second test picks a colour pair and checks the merge uses it.
 */
using ThreeDeeCam.Data;
using WindowsPhone.Stubs;
using Xunit;

namespace ThreeDeeCam.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ChoicesAreShownAndKeptForTheNextStart()
        {
            using (var session = new PhoneSession())
            {
                Handset.Tap("Settings");
                Assert.Equal("#FFFF0000 (red)", PhoneSession.Shown("LeftToneRectangle"));
                Assert.Equal("#FF00FF00 (green)", PhoneSession.Shown("RightToneRectangle"));

                // Choosing side by side sets the stored flag, and choosing a colour pair
                // afterwards clears it again.
                Handset.Tap("SideBySideButton");
                Assert.True(new SettingsRepository().UseSideBySide);
                Handset.Tap("LeftBlueRightRedButton");
                Assert.False(new SettingsRepository().UseSideBySide);
                Assert.Equal("#FF0000FF (blue)", PhoneSession.Shown("LeftToneRectangle"));
                Assert.Equal("#FFFF0000 (red)", PhoneSession.Shown("RightToneRectangle"));
                // These three taps set the check boxes that must read [x] after the restart.
                Handset.Tap("UseTimerShot");
                Handset.Tap("ToneOriginalColor");
                Handset.Tap("CropMaxPixels");

                Handset.Close();
                // Only the app restarts. The session's store and folders stay, so the choices are
                // read back from it.
                PhoneSession.Start();
                Handset.Tap("Settings");

                Assert.Equal("use timer shot [x]", PhoneSession.Shown("UseTimerShot"));
                Assert.Equal("tone original color [x]", PhoneSession.Shown("ToneOriginalColor"));
                Assert.Equal("crop to maximum pixels [x]", PhoneSession.Shown("CropMaxPixels"));
                Assert.Equal("#FF0000FF (blue)", PhoneSession.Shown("LeftToneRectangle"));
                Assert.Equal("#FFFF0000 (red)", PhoneSession.Shown("RightToneRectangle"));
            }
        }

        [Fact]
        public void TheMergeFollowsTheChosenColourPair()
        {
            using (var session = new PhoneSession())
            {
                session.AddPicture("a-left.jpg", 32, 24, 200, 100, 50);
                session.AddPicture("b-right.jpg", 32, 24, 20, 220, 120);
                Handset.Tap("PickLeftImage");
                Handset.Tap("PickRightImage");
                Handset.Tap("Settings");
                Handset.Tap("LeftRedRightBlueButton");
                // Back returns to MainPage with the two pictures still stored.
                Handset.Back();

                Handset.Tap("MergeImages");

                var pixel = ImageRepository.GetImageFromFile(ImageRepository.MergedImageFileName).Pixels[12 * 32 + 16];
                // Index 12 * 32 + 16 is the centre. Red carries the left luminance 124, blue the
                // right luminance 149, and green is 0.
                MergeTests.AssertPixel(124, 0, 149, pixel, 3);
            }
        }
    }
}
