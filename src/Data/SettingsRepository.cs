/*
 * Exposes the app's user options as properties backed by
 * IsolatedStorageSettings.ApplicationSettings, with one string key per option. Each setter updates
 * a private field and writes the value under its key. The two color properties load from storage
 * once per instance and default to full red and full green when no key exists. The bool and string
 * properties reread storage on every get, so they see values written through any instance, while
 * an instance's already loaded colors do not.
 */
namespace ThreeDeeCam.Data
{
    using System.IO.IsolatedStorage;
    using System.Windows.Media;

    public class SettingsRepository
    {
        /// <summary>
        /// Keys into the application settings dictionary; changing one leaves values stored under
        /// the old name unread, so the getter falls back to its default.
        /// </summary>
        readonly string LeftToneColorKey = "LeftToneColor";
        readonly string RightToneColorKey = "RightToneColor";
        readonly string ToneOriginalColorKey = "ToneOriginalColor";
        readonly string CropMaxPixelsKey = "CropMaxPixels";
        readonly string UseTimerShotKey = "UseTimerShot";
        readonly string UseSideBySideKey = "UseSideBySide";
        readonly string LastErrorKey = "LastError";

        /// <summary>
        /// Opaque primary colors; FullRed and FullGreen are the defaults for the left and right
        /// tone colors.
        /// </summary>
        public static readonly Color FullRed = Color.FromArgb(255, 255, 0, 0);
        public static readonly Color FullGreen = Color.FromArgb(255, 0, 255, 0);
        public static readonly Color FullBlue = Color.FromArgb(255, 0, 0, 255);

        /// <summary>
        /// Default Color value that marks a color not yet loaded in this instance.
        /// </summary>
        private static readonly Color EmptyColor = new Color();

        private Color leftToneColor = SettingsRepository.EmptyColor;
        public Color LeftToneColor
        {
            get
            {
                // Loads once per instance: after the first read the field no longer equals
                // EmptyColor and storage is not consulted again, unless the loaded color itself
                // equals EmptyColor.
                if (leftToneColor == SettingsRepository.EmptyColor)
                {
                    if (IsolatedStorageSettings.ApplicationSettings.Contains(LeftToneColorKey))
                    {
                        // The cast throws if something other than a Color is stored under this
                        // key.
                        leftToneColor = (Color)IsolatedStorageSettings.ApplicationSettings[LeftToneColorKey];
                    }
                    else
                    {
                        leftToneColor = SettingsRepository.FullRed;
                    }
                }
                return leftToneColor;
            }
            set
            {
                leftToneColor = value;
                // Writes only to the in-memory settings dictionary; this class never calls Save.
                IsolatedStorageSettings.ApplicationSettings[LeftToneColorKey] = leftToneColor;
            }
        }

        private Color rightToneColor = SettingsRepository.EmptyColor;
        public Color RightToneColor
        {
            get
            {
                // Same lazy load as LeftToneColor, with full green as the default.
                if (rightToneColor == SettingsRepository.EmptyColor)
                {
                    if (IsolatedStorageSettings.ApplicationSettings.Contains(RightToneColorKey))
                    {
                        rightToneColor = (Color)IsolatedStorageSettings.ApplicationSettings[RightToneColorKey];
                    }
                    else
                    {
                        rightToneColor = SettingsRepository.FullGreen;
                    }
                }
                return rightToneColor;
            }
            set
            {
                rightToneColor = value;
                IsolatedStorageSettings.ApplicationSettings[RightToneColorKey] = rightToneColor;
            }
        }

        private bool toneOriginalColor = false;
        public bool ToneOriginalColor
        {
            get
            {
                // Storage is reread on each get; with no key stored, the field's last value is
                // returned, which is false until the setter has run.
                if (IsolatedStorageSettings.ApplicationSettings.Contains(ToneOriginalColorKey))
                {
                    toneOriginalColor = (bool)IsolatedStorageSettings.ApplicationSettings[ToneOriginalColorKey];
                }
                return toneOriginalColor;
            }
            set
            {
                toneOriginalColor = value;
                IsolatedStorageSettings.ApplicationSettings[ToneOriginalColorKey] = toneOriginalColor;
            }
        }

        private bool cropMaxPixels = false;
        public bool CropMaxPixels
        {
            get
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(CropMaxPixelsKey))
                {
                    cropMaxPixels = (bool)IsolatedStorageSettings.ApplicationSettings[CropMaxPixelsKey];
                }
                return cropMaxPixels;
            }
            set
            {
                cropMaxPixels = value;
                IsolatedStorageSettings.ApplicationSettings[CropMaxPixelsKey] = cropMaxPixels;
            }
        }

        private bool useTimerShot = false;
        public bool UseTimerShot
        {
            get
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(UseTimerShotKey))
                {
                    useTimerShot = (bool)IsolatedStorageSettings.ApplicationSettings[UseTimerShotKey];
                }
                return useTimerShot;
            }
            set
            {
                useTimerShot = value;
                IsolatedStorageSettings.ApplicationSettings[UseTimerShotKey] = useTimerShot;
            }
        }

        private bool useSideBySide = false;
        public bool UseSideBySide
        {
            get
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(UseSideBySideKey))
                {
                    useSideBySide = (bool)IsolatedStorageSettings.ApplicationSettings[UseSideBySideKey];
                }
                return useSideBySide;
            }
            set
            {
                useSideBySide = value;
                IsolatedStorageSettings.ApplicationSettings[UseSideBySideKey] = useSideBySide;
            }
        }

        private string lastError;
        public string LastError
        {
            get
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(LastErrorKey))
                {
                    lastError = (string)IsolatedStorageSettings.ApplicationSettings[LastErrorKey];
                }
                else
                {
                    // Goes through the setter, so a missing key is stored as an empty string and
                    // later reads take the branch above.
                    LastError = string.Empty;
                }
                return lastError;
            }
            set
            {
                lastError = value;
                IsolatedStorageSettings.ApplicationSettings[LastErrorKey] = lastError;
            }
        }
    }
}
