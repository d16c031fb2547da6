// Stand-in for Windows Phone 7.1's camera and sensors (Microsoft.Devices,
// Microsoft.Devices.Sensors) and XNA's Vector3. The camera shoots the next picture of the phone's
// pictures folder; the phone reports headings, tilts and calibration requests to started sensors.
using System;
using System.Collections.Generic;
using System.IO;
using WindowsPhone.Stubs;

namespace Microsoft.Devices
{
    public enum CameraType
    {
        Primary,
        FrontFacing
    }

    public abstract class Camera : IDisposable
    {
        /// <summary>The phone has a camera while its pictures folder has a picture.</summary>
        public static bool IsCameraTypeSupported(CameraType type)
        {
            return Handset.HasPicture;
        }

        /// <summary>The stand-in's camera holds nothing to free.</summary>
        public void Dispose()
        {
        }
    }

    public sealed class PhotoCamera : Camera
    {
        public event EventHandler<ContentReadyEventArgs> CaptureImageAvailable;

        public event EventHandler<CameraOperationCompletedEventArgs> CaptureCompleted;

        /// <summary>Shoots the next picture of the pictures folder; with none, nothing happens.</summary>
        public void CaptureImage()
        {
            var picture = Handset.NextPicture();
            if (picture == null)
            {
                return;
            }

            CaptureImageAvailable?.Invoke(this, new ContentReadyEventArgs { ImageStream = new MemoryStream(File.ReadAllBytes(picture)) });
            CaptureCompleted?.Invoke(this, new CameraOperationCompletedEventArgs());
        }
    }

    public sealed class ContentReadyEventArgs : EventArgs
    {
        public Stream ImageStream { get; internal set; }
    }

    public sealed class CameraOperationCompletedEventArgs : EventArgs
    {
    }
}

namespace Microsoft.Devices.Sensors
{
    using Microsoft.Xna.Framework;

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; internal set; }
    }

    public class CalibrationEventArgs : EventArgs
    {
    }

    public struct CompassReading
    {
        public double MagneticHeading { get; internal set; }

        public double HeadingAccuracy { get; internal set; }
    }

    public struct AccelerometerReading
    {
        public Vector3 Acceleration { get; internal set; }
    }

    /// <summary>A sensor hears the phone's reports while it is started.</summary>
    public abstract class SensorBase<TSensorReading> where TSensorReading : struct
    {
        internal static readonly List<SensorBase<TSensorReading>> Started = new List<SensorBase<TSensorReading>>();

        public TimeSpan TimeBetweenUpdates { get; set; }

        public event EventHandler<SensorReadingEventArgs<TSensorReading>> CurrentValueChanged;

        public void Start()
        {
            if (!Started.Contains(this))
            {
                Started.Add(this);
            }
        }

        public void Stop()
        {
            Started.Remove(this);
        }

        internal static void Report(TSensorReading reading)
        {
            foreach (var sensor in Started.ToArray())
            {
                sensor.CurrentValueChanged?.Invoke(sensor, new SensorReadingEventArgs<TSensorReading> { SensorReading = reading });
            }
        }
    }

    public sealed class Compass : SensorBase<CompassReading>
    {
        public static bool IsSupported
        {
            get { return Handset.HasCompass; }
        }

        public event EventHandler<CalibrationEventArgs> Calibrate;

        internal static void RequestCalibration()
        {
            foreach (Compass compass in Started.ToArray())
            {
                compass.Calibrate?.Invoke(compass, new CalibrationEventArgs());
            }
        }
    }

    public sealed class Accelerometer : SensorBase<AccelerometerReading>
    {
    }
}

namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
