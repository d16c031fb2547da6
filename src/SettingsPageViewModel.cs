/*
 * A view model for the settings page that reads and writes every option through a
 * SettingsRepository it creates itself, and tells the view which bound properties changed. The
 * display choice is a single stored flag: side by side when it is on, anaglyph when it is off,
 * with the anaglyph presets picking the left and right tone colors. Each command writes the
 * repository first and then raises change notices for every property it affects.
 */
using Caliburn.Micro;
using ThreeDeeCam.Data;
using System.Windows.Media;

namespace ThreeDeeCam
{
    public class SettingsPageViewModel : PropertyChangedBase
    {
        private INavigationService navigationService;

        private SettingsRepository settingsRepository;

        public SettingsPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            settingsRepository = new SettingsRepository();
        }

        public bool UseSideBySide
        {
            get { return settingsRepository.UseSideBySide; }
        }

        /// <summary>
        /// Derived as the opposite of UseSideBySide, so it has no storage of its own and must be
        /// notified whenever that flag changes.
        /// </summary>
        public bool UseAnaglyph
        {
            get { return !settingsRepository.UseSideBySide; }
        }

        /// <summary>
        /// Only the layout flag changes; the stored tone colors are kept as they are.
        /// </summary>
        public void SetSideBySide()
        {
            settingsRepository.UseSideBySide = true;
            NotifyOfPropertyChange(() => UseSideBySide);
            NotifyOfPropertyChange(() => UseAnaglyph);
        }

        /// <summary>
        /// Each preset sets both tone colors, turns side by side off, then notifies all four bound
        /// properties; this one leaves LeftToneColor red, RightToneColor green and UseAnaglyph
        /// true.
        /// </summary>
        public void SetLeftRedRightGreen()
        {
            settingsRepository.LeftToneColor = SettingsRepository.FullRed;
            settingsRepository.RightToneColor = SettingsRepository.FullGreen;
            settingsRepository.UseSideBySide = false;
            NotifyOfPropertyChange(() => UseSideBySide);
            NotifyOfPropertyChange(() => UseAnaglyph);
            NotifyOfPropertyChange(() => LeftToneColor);
            NotifyOfPropertyChange(() => RightToneColor);
        }

        public void SetLeftGreenRightRed()
        {
            settingsRepository.LeftToneColor = SettingsRepository.FullGreen;
            settingsRepository.RightToneColor = SettingsRepository.FullRed;
            settingsRepository.UseSideBySide = false;
            NotifyOfPropertyChange(() => UseSideBySide);
            NotifyOfPropertyChange(() => UseAnaglyph);
            NotifyOfPropertyChange(() => LeftToneColor);
            NotifyOfPropertyChange(() => RightToneColor);
        }

        public void SetLeftRedRightBlue()
        {
            settingsRepository.LeftToneColor = SettingsRepository.FullRed;
            settingsRepository.RightToneColor = SettingsRepository.FullBlue;
            settingsRepository.UseSideBySide = false;
            NotifyOfPropertyChange(() => UseSideBySide);
            NotifyOfPropertyChange(() => UseAnaglyph);
            NotifyOfPropertyChange(() => LeftToneColor);
            NotifyOfPropertyChange(() => RightToneColor);
        }
        
        public void SetLeftBlueRightRed()
        {
            settingsRepository.LeftToneColor = SettingsRepository.FullBlue;
            settingsRepository.RightToneColor = SettingsRepository.FullRed;
            settingsRepository.UseSideBySide = false;
            NotifyOfPropertyChange(() => UseSideBySide);
            NotifyOfPropertyChange(() => UseAnaglyph);
            NotifyOfPropertyChange(() => LeftToneColor);
            NotifyOfPropertyChange(() => RightToneColor);
        }

        /// <summary>
        /// A new brush is built from the stored color on every read, so a change notice for this
        /// property is enough to refresh the view.
        /// </summary>
        public SolidColorBrush LeftToneColor
        {
            get { return new SolidColorBrush(settingsRepository.LeftToneColor); }
        }

        public SolidColorBrush RightToneColor
        {
            get { return new SolidColorBrush(settingsRepository.RightToneColor); }
        }

        public bool ToneOriginalColor
        {
            get
            {
                return settingsRepository.ToneOriginalColor;
            }
            // The setter stores the value and notifies even when it equals the current one.
            set
            {
                settingsRepository.ToneOriginalColor = value;
                NotifyOfPropertyChange(() => ToneOriginalColor);
            }
        }

        public bool CropMaxPixels
        {
            get
            {
                return settingsRepository.CropMaxPixels;
            }
            set
            {
                settingsRepository.CropMaxPixels = value;
                NotifyOfPropertyChange(() => CropMaxPixels);
            }
        }

        /// <summary>
        /// Like the other toggles, this passes straight through to the repository with no checks.
        /// </summary>
        public bool UseTimerShot
        {
            get
            {
                return settingsRepository.UseTimerShot;
            }
            set
            {
                settingsRepository.UseTimerShot = value;
                NotifyOfPropertyChange(() => UseTimerShot);
            }
        }        
    }
}
