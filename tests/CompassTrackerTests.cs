/*
 * Each test subscribes to CompassTracker's events, starts tracking with a target of 10 and feeds
 * readings into the static Handset. It then stops tracking and checks how often an event fired or
 * which error was kept.
 */
using ThreeDeeCam.Common;
using WindowsPhone.Stubs;
using Xunit;

namespace ThreeDeeCam.Tests
{
    public class CompassTrackerTests
    {
        /// <summary>
        /// Feeds start, then a tilt, then the remaining headings, and returns how many times
        /// AngleDegreesReached fired before StopTracking.
        /// </summary>
        private static int Track(double start, params double[] headings)
        {
            var tracker = new CompassTracker();
            var reached = 0;
            tracker.AngleDegreesReached += (s, e) => reached++;
            Assert.True(tracker.StartTracking(10));
            Handset.ReportHeading(start, 5);
            Handset.ReportTilt(1, 0, 0);
            foreach (var heading in headings)
            {
                Handset.ReportHeading(heading, 5);
            }
            tracker.StopTracking();
            return reached;
        }

        [Fact]
        public void ATurnOfTheTargetIsReportedOnceByTheNextReading()
        {
            // From 100, 109.7 is still 9.7 short of 10 and 112.3 is 12.3 away. One event is
            // expected although three later readings are also past 10.
            Assert.Equal(1, Track(100, 104.6, 109.7, 112.3, 112.4, 112.5, 112.6));
        }

        [Fact]
        public void ATurnAcrossNorthCounts()
        {
            // The turn from 355 to 5.2 crosses north: 5 up to 360, then 5.2 more, 10.2 in all.
            Assert.Equal(1, Track(355, 359.5, 5.2, 5.3));
        }

        [Fact]
        public void ASmallerTurnIsNotReported()
        {
            Assert.Equal(0, Track(100, 104.6, 109.7, 109.9));
        }

        [Fact]
        public void ATrackingStartedAgainMeasuresFromItsOwnFirstReading()
        {
            var tracker = new CompassTracker();
            var reached = 0;
            tracker.AngleDegreesReached += (s, e) => reached++;
            tracker.StartTracking(10);
            Handset.ReportHeading(100, 5);
            Handset.ReportHeading(112, 5);
            Handset.ReportHeading(112.1, 5);
            Assert.Equal(1, reached);

            // The second run goes from 200 to 202, a turn of 2. The count staying at 1 means the
            // new run measures from 200, not from the first run's 100.
            tracker.StartTracking(10);
            Handset.ReportHeading(200, 5);
            Handset.ReportHeading(201, 5);
            Handset.ReportHeading(202, 5);
            tracker.StopTracking();

            Assert.Equal(1, reached);
        }

        [Fact]
        public void NoTurnCountsWhileThePhoneLiesFlat()
        {
            Handset.ReportHeading(100, 5);
            var tracker = new CompassTracker();
            var reached = false;
            tracker.AngleDegreesReached += (s, e) => reached = true;
            tracker.StartTracking(10);

            Handset.ReportTilt(0, 0, -1);
            Handset.ReportHeading(130, 5);
            Handset.ReportHeading(131, 5);
            tracker.StopTracking();

            Assert.False(reached);
        }

        [Fact]
        public void ACalibrationRequestAsksForTheCalibrationScreen()
        {
            var tracker = new CompassTracker();
            var asked = false;
            tracker.ShowCalibrationScreen += (s, e) => asked = true;
            tracker.StartTracking(10);

            Handset.RequestCalibration();
            tracker.StopTracking();

            Assert.True(asked);
        }

        [Fact]
        public void WithoutACompassTrackingFailsWithTheReason()
        {
            Handset.HasCompass = false;
            try
            {
                var tracker = new CompassTracker();

                Assert.False(tracker.StartTracking(10));
                Assert.Equal(Resources.CompassNotSupported, tracker.LastError);
            }
            finally
            {
                // HasCompass is static Handset state seen by the other tests, so it is restored
                // even when an assertion fails.
                Handset.HasCompass = true;
            }
        }
    }
}
