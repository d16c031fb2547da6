/*
 * View model for the main page. It collects a left and a right photo from the camera, the photo
 * chooser or a timer page, and stores them through ImageRepository. It then hands them to
 * ImageProcessingService, which builds either an anaglyph or a side-by-side picture and then opens
 * the picture page. Caliburn.Micro binds each public method to the control of the same name and
 * enables it through the matching Can property. Those guards all depend on IsBusy and on which
 * images are stored, so they must be re-notified whenever either changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Caliburn.Micro;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using ThreeDeeCam.Common;
using ThreeDeeCam.Data;
using ThreeDeeCam.Services;

namespace ThreeDeeCam
{
    public class MainPageViewModel : PropertyChangedBase
    {
        private INavigationService navigationService;
        private bool isBusy;

        /// <summary>
        /// Reads and converts the stored file on every get, so each change notification reloads the
        /// image; it returns null while no left image is stored.
        /// </summary>
        public BitmapImage LeftImage
        {
            get 
            {
                if (ImageRepository.HasLeftImage)
                {
                    return ImageConverter.WritableBitmapToBitmapImage(ImageRepository.GetImageFromFile(ImageRepository.LeftImageFileName));
                }
                else
                {
                    return null;
                }
            }
        }

        public BitmapImage RightImage
        {
            get
            {
                if (ImageRepository.HasRightImage)
                {
                    return ImageConverter.WritableBitmapToBitmapImage(ImageRepository.GetImageFromFile(ImageRepository.RightImageFileName));
                }
                else
                {
                    return null;
                }
            }
        }

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // Every Can guard derives from IsBusy, so all of them are re-raised here;
                // otherwise bound buttons would keep a stale enabled state.
                isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
                NotifyOfPropertyChange(() => CanTakeLeftImage);
                NotifyOfPropertyChange(() => CanPickLeftImage);
                NotifyOfPropertyChange(() => CanTakeRightImage);
                NotifyOfPropertyChange(() => CanPickRightImage);
                NotifyOfPropertyChange(() => CanMergeImages);
            }
        }

        public bool CanTakeLeftImage
        {
            get
            {
                return !IsBusy;
            }
        }

        public bool CanPickLeftImage
        {
            get
            {
                return !IsBusy;
            }
        }

        public bool CanTakeRightImage
        {
            get
            {
                return !IsBusy;
            }
        }

        public bool CanPickRightImage
        {
            get
            {
                return !IsBusy;
            }
        }

        public bool CanMergeImages
        {
            get
            {
                // Merging also needs both images, so callers that store an image must raise this
                // property as well.
                return !IsBusy && ImageRepository.HasLeftAndRightImage;
            }
        }

        public MainPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            // The subscription lasts as long as the navigation service and keeps this view model
            // reachable from it.
            this.navigationService.Navigated += new NavigatedEventHandler(navigationService_Navigated);
        }

        void navigationService_Navigated(object sender, NavigationEventArgs e)
        {
            // Another page may have changed the stored images. Returning with Back does not run a
            // capture callback, so the images and the merge guard are refreshed here.
            if (e.NavigationMode == NavigationMode.Back)
            {
                NotifyOfPropertyChange(() => LeftImage);
                NotifyOfPropertyChange(() => RightImage);
                NotifyOfPropertyChange(() => CanMergeImages);
            }
        }

        public void TakeLeftImage()
        {
            var settingsRepository = new SettingsRepository();
            // With the timer setting on, the timer page is opened with a CounterLeft value of 5
            // instead of the camera, and this view model receives no callback for that path.
            if (settingsRepository.UseTimerShot)
            {
                navigationService.Navigate(new Uri("/SnapShotTimerPage.xaml?CounterLeft=5", UriKind.RelativeOrAbsolute));
            }
            else
            {
                var imageCaptureTask = new CameraCaptureTask();
                // The camera and the chooser share one completion handler per side, so both store
                // to the same file.
                imageCaptureTask.Completed += new EventHandler<PhotoResult>(imageLeftTask_Completed);
                imageCaptureTask.Show();
            }
        }

        public void PickLeftImage()
        {
            
            var photoChooserTask = new PhotoChooserTask();
            photoChooserTask.Completed += new EventHandler<PhotoResult>(imageLeftTask_Completed);
            photoChooserTask.Show();
        }

        void imageLeftTask_Completed(object sender, PhotoResult e)
        {
            // A cancelled or failed task leaves the stored image and the guards unchanged.
            if (e.TaskResult == TaskResult.OK)
            {
                ImageRepository.SavePhotoCaptureFile(e.ChosenPhoto, ImageRepository.LeftImageFileName);
                NotifyOfPropertyChange(() => LeftImage);
                NotifyOfPropertyChange(() => CanMergeImages);
            }
        }

        public void PickRightImage()
        {
            var photoChooserTask = new PhotoChooserTask();
            photoChooserTask.Completed += new EventHandler<PhotoResult>(imageRightTask_Completed);
            photoChooserTask.Show();
        }

        public void TakeRightImage()
        {
            var settingsRepository = new SettingsRepository();
            if (settingsRepository.UseTimerShot)
            {
                // Mirrors TakeLeftImage, but passes the right-side counter key to the timer page.
                navigationService.Navigate(new Uri("/SnapShotTimerPage.xaml?CounterRight=5", UriKind.RelativeOrAbsolute));
            }
            else
            {
                var imageCaptureTask = new CameraCaptureTask();
                imageCaptureTask.Completed += new EventHandler<PhotoResult>(imageRightTask_Completed);
                imageCaptureTask.Show();
            }
            
        }

        void imageRightTask_Completed(object sender, PhotoResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                // Overwrites any earlier right image, then refreshes the preview and the merge
                // guard.
                ImageRepository.SavePhotoCaptureFile(e.ChosenPhoto, ImageRepository.RightImageFileName);
                NotifyOfPropertyChange(() => RightImage);
                NotifyOfPropertyChange(() => CanMergeImages);
            }
        }

        public void MergeImages()
        {
            // Repeats the guard check so a direct call without both images does nothing.
            if (ImageRepository.HasLeftAndRightImage)
            {
                IsBusy = true;

                Create3DImage();
            }
        }

        void service_MergeCompleted(object sender, EventArgs e)
        {
            // Raised synchronously from inside Create3DImage, so this runs before the try block in
            // Create3DImage returns.
            IsBusy = false;
            navigationService.Navigate(new Uri("/PicturePage.xaml", UriKind.RelativeOrAbsolute));
        }

        private void Create3DImage()
        {
            var settingsRepository = new SettingsRepository();
            var imageProcessingService = new ImageProcessingService(settingsRepository);
            // The service raises MergeCompleted only after it has saved the merged file, which is
            // why navigation to the picture page waits for this event.
            imageProcessingService.MergeCompleted += service_MergeCompleted;
            try
            {
                if (settingsRepository.UseSideBySide)
                {
                    imageProcessingService.CreateSideBySideImage();
                }
                else
                {
                    imageProcessingService.CreateAnaglyphImage();
                }
            }
            catch (Exception ex)
            {
                // On any exception the full text is stored in settings, and IsBusy is cleared so
                // the buttons become usable again.
                settingsRepository.LastError = ex.ToString();
                IsBusy = false;
            }
        }

        public void Settings()
        {
            navigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.RelativeOrAbsolute));
        }

        public string HelpInfo
        {
            get
            {
                // Text comes from the app's resource strings.
                return Resources.HomeInfo;
            }
        }
    }
}
