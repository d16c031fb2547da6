/*
 * Checks the timer shot page, which counts down from 5 for the left shot and then again for the
 * right one before returning to MainPage. Handset.Pump advances the clock in seconds.
 * WithTimerShot adds pictures, turns the timer on and opens the page. With no pictures, the page
 * reports that no camera is available.
 */
using ThreeDeeCam.Data;
using WindowsPhone.Stubs;
using Xunit;

namespace ThreeDeeCam.Tests
{
    public class TimerShotTests
    {
        /// <summary>
        /// The pictures are written before the tap, and the count decides what the page finds: 2
        /// allows both shots, 0 gives the no-camera message.
        /// </summary>
        private static PhoneSession WithTimerShot(int pictures)
        {
            var session = new PhoneSession();
            for (var i = 0; i < pictures; i++)
            {
                session.AddPicture("p" + i + ".jpg", 32, 24, 90, 90, 90);
            }
            // The flag is set before the tap so that take opens the timer page instead of shooting
            // at once.
            new SettingsRepository().UseTimerShot = true;
            Handset.Tap("TakeLeftImage");
            Assert.Equal("SnapShotTimerPage", PhoneSession.Page);
            return session;
        }

        [Fact]
        public void CountdownsShootLeftThenRightAndReturn()
        {
            using (WithTimerShot(2))
            {
                Assert.Equal("5", PhoneSession.Shown("LeftCounterTextBlock"));
                // After 1.5 seconds the counter shows 4. After 5.5 seconds in all, the left shot
                // is taken, its counter is blank and the right count starts at 5.
                Handset.Pump(1.5);
                Assert.Equal("4", PhoneSession.Shown("LeftCounterTextBlock"));
                Handset.Pump(4);
                Assert.True(ImageRepository.HasLeftImage);
                Assert.False(ImageRepository.HasRightImage);
                Assert.Equal(string.Empty, PhoneSession.Shown("LeftCounterTextBlock"));
                Assert.Equal("5", PhoneSession.Shown("RightCounterTextBlock"));

                // A further 5.5 seconds finishes the right countdown, stores the shot and returns
                // to MainPage.
                Handset.Pump(5.5);

                Assert.Equal("MainPage", PhoneSession.Page);
                Assert.Equal("picture 400x300", PhoneSession.Shown("rightImage"));
                Assert.Equal("3D", PhoneSession.Shown("MergeImages"));
            }
        }

        [Fact]
        public void BackDuringTheCountdownEndsIt()
        {
            using (WithTimerShot(2))
            {
                Handset.Pump(1.5);
                Handset.Back();
                // 11 seconds is longer than both countdowns. Back had already left the page, so no
                // shot is taken and the app stays open.
                Handset.Pump(11);

                Assert.False(Handset.IsClosed);
                Assert.Equal("MainPage", PhoneSession.Page);
                Assert.False(ImageRepository.HasLeftImage);
            }
        }

        [Fact]
        public void TappingTheViewfinderShootsAtOnce()
        {
            using (WithTimerShot(2))
            {
                // The tap takes the left shot without waiting and starts the right countdown at 5.
                Handset.Tap("viewfinderCanvas");

                Assert.True(ImageRepository.HasLeftImage);
                Assert.Equal("5", PhoneSession.Shown("RightCounterTextBlock"));
            }
        }

        [Fact]
        public void WithNoCameraThePageSaysSo()
        {
            using (WithTimerShot(0))
            {
                Assert.Equal("A Camera is not available on this device.", PhoneSession.Shown("InfoTextBlock"));
            }
        }
    }
}
