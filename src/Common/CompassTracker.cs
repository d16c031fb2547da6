using System;
using Microsoft.Devices.Sensors;

namespace ThreeDeeCam.Common
{
    /// <summary>
    /// Tracks how far the phone turns from the heading at start and raises AngleDegreesReached once
    /// the turn reaches the target. Without a compass, LastError holds the reason and StartTracking
    /// and StopTracking return false.
    /// </summary>
    public class CompassTracker
    {
        private Compass compass;
        private Accelerometer accelerometer;
        private string lastError;
        private double originalHeading;

        private bool isValidOrientation;
        private int trackDegrees;
        public event EventHandler AngleDegreesReached;
        public event EventHandler ShowCalibrationScreen;

        public double DeltaHeading
        {
            get;
            set;
        }
        public double HeadingAccuracy
        {
            get;
            set;
        }

        public string LastError
        {
            get { return lastError; }
        }
        private bool IsSupported
        {
            get { return Compass.IsSupported; }
        }

        public bool NeedCalibrationProgress
        {
            get;
            set;
        }

        // Constructor
        public CompassTracker()
        {
            if (IsSupported)
            {
                compass = new Compass();
                // the compass will fire a change event 50 times per second, which allows granual detection of
                // different angles, since the device can be rotated around 180 degrees with not much movement
                compass.TimeBetweenUpdates = TimeSpan.FromMilliseconds(20);
                compass.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<CompassReading>>(compass_CurrentValueChanged);
                compass.Calibrate += new EventHandler<CalibrationEventArgs>(compass_Calibrate);
                lastError = string.Empty;
            }
            else
                lastError = Resources.CompassNotSupported;
        }

        void compass_Calibrate(object sender, CalibrationEventArgs e)
        {
            // whenever the compass wants to calibrate(show-calibration), we raise an event, to display the calibration page.
            if (ShowCalibrationScreen != null)
            {
                ShowCalibrationScreen(this, new EventArgs());
            }
        }

        /// <summary>
        /// Runs for every compass reading. The target check uses the DeltaHeading from the previous
        /// reading, so the event fires one reading after the delta was set.
        /// </summary>
        void compass_CurrentValueChanged(object sender, SensorReadingEventArgs<CompassReading> e)
        {
            // The first reading after StartTracking is the base heading.
            if (double.IsNaN(originalHeading))
            {
                originalHeading = e.SensorReading.MagneticHeading;
            }
            if (isValidOrientation)
            {
                // check if we have reached the angle the user has set as target, e.g. 10 degrees.
                if (Math.Abs(DeltaHeading) >= trackDegrees)
                {
                    // user has rotates enough, notify observer
                    if (AngleDegreesReached != null)
                    {
                        AngleDegreesReached(this, new EventArgs());
                    }
                    // stop the compass and accelerometer here
                    StopTracking();
                }
                // The delta is wrapped at 0/360 into -180..180: a start of 355 and a reading of 5
                // give 10.
                DeltaHeading = (e.SensorReading.MagneticHeading - originalHeading + 540) % 360 - 180;
            }

            // HeadingAccuracy is only updated while NeedCalibrationProgress is set. Otherwise it
            // keeps its last value.
            if (NeedCalibrationProgress)
            {
                HeadingAccuracy = e.SensorReading.HeadingAccuracy;
            }
        }
    
        /// <summary>
        /// The base heading is the first reading after Start, and the delta of an earlier tracking
        /// is cleared. Any exception is stored in LastError and reported as false.
        /// </summary>
        public bool StartTracking(int trackDegrees)
        {
            if (compass == null)
                return false;

            try
            {
                // we start out with a valid orientation. Once the accelerometer tells us were holding the
                // phone the wrong way(to the side, top or buttom upward) we stop registrating compass changes
                // and also stop showing changes on the watch
                isValidOrientation = true;

                originalHeading = double.NaN;
                DeltaHeading = 0;
                this.trackDegrees = trackDegrees;
                compass.Start();

                // The Accelerometer is made and subscribed on the first call; later calls restart it.
                if (accelerometer == null)
                {
                    accelerometer = new Accelerometer();
                    accelerometer.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(accelerometer_CurrentValueChanged);
                }
                accelerometer.Start();

                return true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return false;
            }
        }

        public bool StopTracking()
        {
            if (compass == null)
                return false;

            try
            {
                compass.Stop();
                if (accelerometer != null)
                {
                    accelerometer.Stop();
                }
                return true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Each reading first clears the flag, so compass deltas count only while X stays above
        /// 0.95. That is close to 1 g along the X axis.
        /// </summary>
        void accelerometer_CurrentValueChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {
            // check to see the phone is held in the correct position
            Microsoft.Xna.Framework.Vector3 acceleration = e.SensorReading.Acceleration;
            // this isValidOrientation indcates show the compass is supposed to behave.
            isValidOrientation = false;
            if (acceleration.X > 0.95)
            {
                // we are holding the phone vertically; it may lean a bit left or right
                // that is okay, we should not ignore the rotation in this case
                isValidOrientation = true;
            }
        }
    }

    /// <summary>
    /// Carries a HeadingAccuracy value that is fixed when the object is constructed.
    /// </summary>
    public class CalibrationProgressEventHandlerArgs
    {
        private double headingAccuracy;

        public double HeadingAccuracy
        {
            get { return headingAccuracy; }
        }

        public CalibrationProgressEventHandlerArgs(double headingAccuracy)
        {
            this.headingAccuracy = headingAccuracy;
        }
    }
}
