// The phone itself (the handset), for the host that plays its part (the start in example/ and the tests): its
// pictures and media library folders, compass, screen as text, taps, Back, popups and the UI
// dispatcher's pump.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Caliburn.Micro;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;

namespace WindowsPhone.Stubs
{
    public static class Handset
    {
        private static readonly List<string> notices = new List<string>();
        private static string picturesFolder;
        private static int nextPicture;
        private static object popup;
        private static Action dismissPopup;

        /// <summary>The camera and the photo chooser take the JPEGs of this folder in name order.</summary>
        public static string PicturesFolder
        {
            get { return picturesFolder; }
            set
            {
                picturesFolder = value;
                nextPicture = 0;
            }
        }

        /// <summary>Where MediaLibrary.SavePicture writes.</summary>
        public static string MediaLibraryFolder { get; set; }

        /// <summary>
        /// Compass.IsSupported returns this fixed value in this stub, whereas on a phone it depends
        /// on whether the hardware has a compass.
        /// </summary>
        public static bool HasCompass { get; set; } = true;

        /// <summary>How the user answers an OK/Cancel dialog.</summary>
        public static MessageBoxResult MessageBoxAnswer { get; set; } = MessageBoxResult.OK;

        public static PhoneApplicationFrame Frame
        {
            get { return (PhoneApplicationFrame)Application.Current.RootVisual; }
        }

        public static PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)Frame.Content; }
        }

        public static bool IsClosed
        {
            get { return Application.Current.IsClosed; }
        }

        /// <summary>
        /// Camera.IsCameraTypeSupported answers with this for either camera type in this stub,
        /// whereas on a phone it reports whether that camera exists.
        /// </summary>
        internal static bool HasPicture
        {
            get { return Pictures().Length > 0; }
        }

        /// <summary>The next picture of the folder, wrapping round; null when it has none.</summary>
        internal static string NextPicture()
        {
            var pictures = Pictures();
            // The camera cycles through the folder's files rather than taking a new photo: with
            // three files, the fourth shot finds nextPicture at 3, and 3 % 3 gives the first file
            // again.
            return pictures.Length == 0 ? null : pictures[nextPicture++ % pictures.Length];
        }

        private static string[] Pictures()
        {
            return PicturesFolder == null || !Directory.Exists(PicturesFolder)
                ? new string[0]
                : Directory.GetFiles(PicturesFolder)
                    .Where(f => f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        /// <summary>Something the screen shows until the user's next step (a dialog, the store).</summary>
        internal static void Notice(string text)
        {
            notices.Add(text);
        }

        internal static void OpenPopup(object content, Action dismissed)
        {
            popup = content;
            dismissPopup = dismissed;
        }

        /// <summary>Taps the element, application bar item or menu item of that name; false when the page has none.</summary>
        public static bool Tap(string name)
        {
            notices.Clear();
            var target = Page.FindName(name);
            if (target == null)
            {
                return false;
            }

            Application.Run(() =>
            {
                if (target is Control control && !control.IsEnabled)
                {
                    return;
                }
                if (target is ButtonBase button)
                {
                    button.OnClick();
                }
                else if (target is UIElement element)
                {
                    element.OnTap();
                }
                (target as AppBarMenuItem)?.OnClick();
            });
            Pump(0);
            return true;
        }

        public static void Back()
        {
            notices.Clear();
            Application.Run(Frame.GoBack);
            Pump(0);
        }

        /// <summary>Dismisses the open popup.</summary>
        public static void Ok()
        {
            notices.Clear();
            var dismissed = dismissPopup;
            popup = null;
            dismissPopup = null;
            if (dismissed != null)
            {
                Application.Run(dismissed);
            }
            Pump(0);
        }

        /// <summary>Lets the app run (its queue and timers) for that many seconds.</summary>
        public static void Pump(double seconds)
        {
            if (!IsClosed)
            {
                Dispatcher.UI.Pump(TimeSpan.FromSeconds(seconds));
            }
        }

        public static void Close()
        {
            popup = null;
            dismissPopup = null;
            Application.Current.Close();
        }

        public static void ReportHeading(double magneticHeading, double headingAccuracy)
        {
            // Readings reach started sensors only when the host calls this, whatever their
            // TimeBetweenUpdates, unlike the phone's sensors, which report on their own at that
            // interval.
            Compass.Report(new CompassReading { MagneticHeading = magneticHeading, HeadingAccuracy = headingAccuracy });
        }

        public static void ReportTilt(float x, float y, float z)
        {
            Accelerometer.Report(new AccelerometerReading { Acceleration = new Vector3(x, y, z) });
        }

        public static void RequestCalibration()
        {
            Compass.RequestCalibration();
        }

        /// <summary>
        /// The page's name, each named element with what it shows, the application bar, the open
        /// popup and what else the last step showed.
        /// </summary>
        public static string Screen()
        {
            if (IsClosed)
            {
                return "(the app is closed)" + Environment.NewLine;
            }

            var text = new StringBuilder(Page.GetType().Name + Environment.NewLine);
            foreach (var element in Page.Elements.Where(e => !string.IsNullOrEmpty(e.Name)))
            {
                var shows = Shows(element);
                if (shows != null)
                {
                    text.AppendLine("  " + element.Name + ": " + shows);
                }
            }
            foreach (var named in Page.Names.Where(n => n.Value is AppBarMenuItem))
            {
                text.AppendLine("  " + named.Key + ": " + ((AppBarMenuItem)named.Value).Text + " (application bar)");
            }
            foreach (var notice in notices)
            {
                text.AppendLine(notice);
            }
            if (popup != null)
            {
                text.AppendLine("popup: " + popup);
            }
            return text.ToString();
        }

        private static string Shows(FrameworkElement element)
        {
            var disabled = element is Control control && !control.IsEnabled ? " (disabled)" : string.Empty;
            switch (element)
            {
                case TextBlock textBlock:
                    return textBlock.Text;
                case CheckBox checkBox:
                    return checkBox.Content + (checkBox.IsChecked == true ? " [x]" : " [ ]") + disabled;
                case ButtonBase button:
                    return button.Content + disabled;
                case Image image:
                    var bitmap = image.Source as BitmapSource;
                    return bitmap == null ? "no picture" : string.Format("picture {0}x{1}", bitmap.PixelWidth, bitmap.PixelHeight);
                case Shape shape when shape.Fill is SolidColorBrush brush:
                    return brush.Color + ColorName(brush.Color);
                case PerformanceProgressBar progressBar:
                    return progressBar.IsIndeterminate ? "busy" : "idle";
                default:
                    return null;
            }
        }

        private static string ColorName(System.Windows.Media.Color color)
        {
            var name = color.R == 255 && color.G == 0 && color.B == 0 ? "red"
                : color.R == 0 && color.G == 255 && color.B == 0 ? "green"
                : color.R == 0 && color.G == 0 && color.B == 255 ? "blue" : null;
            return name == null ? string.Empty : " (" + name + ")";
        }
    }
}
