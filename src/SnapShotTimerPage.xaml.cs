using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Devices;
using Microsoft.Phone.Controls;

namespace ThreeDeeCam
{
    public partial class SnapShotTimerPage 
    {
        PhotoCamera photoCamera;

        public SnapShotTimerPage()
        {
            InitializeComponent();
            // The camera is created once per page instance and shared through
            // App.ActivePhotoCamera, so other code reaches it through App.
            photoCamera = new PhotoCamera();
            photoCamera.CaptureCompleted += photoCamera_CaptureCompleted;
            ((App) Application.Current).ActivePhotoCamera = photoCamera;
        }

        void photoCamera_CaptureCompleted(object sender, CameraOperationCompletedEventArgs e)
        {
            // CaptureCompleted is raised off the UI thread, so the storyboard has to be started
            // through the Dispatcher.
            Dispatcher.BeginInvoke(() =>
                                        {
                                            RunSnapAnimation();
                                        });
        }

        private void RunSnapAnimation()
        {
            Storyboard snapAnimation = (Storyboard)Resources["SnapAnimation"];
            snapAnimation.Begin();
        }

        // Code to execute when the user navigates to this page (e.g., by using the back button)
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // If the phone has a camera, show the viewfinder; otherwise, 
            // display a message.
            if (Microsoft.Devices.Camera.IsCameraTypeSupported(CameraType.Primary) == true)
            {
                // Display viewfinder.
                viewfinderBrush.SetSource(photoCamera);
            }
            else
            {
                // The camera is not supported on the phone.
                Dispatcher.BeginInvoke(() => { InfoTextBlock.Text = "A Camera is not available on this device."; });
            }
        }

        /// <summary>
        /// The camera is only created in the constructor, so it is disposed, and the countdown
        /// stopped, only when Back ends this page. A page left forward can come back to both.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (photoCamera != null && e.NavigationMode == NavigationMode.Back)
            {
                // Cleanup the camera.
                photoCamera.Dispose();
                ((SnapShotTimerPageViewModel)DataContext).StopTimer();
            }
        }
    }
}
