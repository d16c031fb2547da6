/*
 * Checks the first screen, moving to settings and back, and that Back on MainPage closes the app.
 * Closing also removes both stored shots. Each test runs in its own PhoneSession.
 */
using ThreeDeeCam.Data;
using WindowsPhone.Stubs;
using Xunit;

namespace ThreeDeeCam.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainPageOpensWithHelpAndGoesToSettingsAndBack()
        {
            using (new PhoneSession())
            {
                Assert.Equal("MainPage", PhoneSession.Page);
                Assert.Equal(Resources.HomeInfo, PhoneSession.Shown("HelpInfo"));
                Assert.Equal("pick", PhoneSession.Shown("PickLeftImage"));
                Assert.Equal("take", PhoneSession.Shown("TakeRightImage"));
                Assert.Equal("3D (disabled)", PhoneSession.Shown("MergeImages"));

                // Tap returns true here, which the test takes as the tap having reached an
                // element.
                Assert.True(Handset.Tap("Settings"));
                Assert.Equal("SettingsPage", PhoneSession.Page);
                Handset.Back();
                Assert.Equal("MainPage", PhoneSession.Page);
                // Back from MainPage closes the app instead of navigating.
                Handset.Back();
                Assert.True(Handset.IsClosed);
            }
        }

        [Fact]
        public void ClosingTheAppDeletesTheLeftAndRightShots()
        {
            using (var session = new PhoneSession())
            {
                session.AddPicture("a.jpg", 64, 48, 10, 20, 30);
                Handset.Tap("PickLeftImage");
                Handset.Tap("TakeRightImage");
                Assert.True(ImageRepository.HasLeftAndRightImage);

                // Closing the app deletes the left and right shots, so neither remains stored.
                Handset.Back();

                Assert.True(Handset.IsClosed);
                Assert.False(ImageRepository.HasLeftImage);
                Assert.False(ImageRepository.HasRightImage);
            }
        }
    }
}
