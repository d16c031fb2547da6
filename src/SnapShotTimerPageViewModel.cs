using System;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using Microsoft.Devices;
using ThreeDeeCam.Data;

namespace ThreeDeeCam
{
    /// <summary>
    /// Drives the two-shot capture: each countdown fires one photo, and the page navigates back
    /// once both left and right images are saved.
    /// </summary>
    public class SnapShotTimerPageViewModel : PropertyChangedBase
    {
        private readonly INavigationService navigationService;

        private DispatcherTimer timer;
        private PhotoCamera photoCamera;
        private int counterStart;

        private bool imageLeftInprogress;
        private bool captureInprogress;
        private bool imageLeftDone;
        private bool imageRightDone;

        public SnapShotTimerPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            InitializePhotoCamera();
            StartTimer();
        }
             
        private void photoCamera_CaptureImageAvailable(object sender, ContentReadyEventArgs e)
        {
            // The flag set just before CaptureImage decides which file this image goes to; a tap
            // during a capture is ignored, so it cannot flip the flag before this event arrives.
            if (imageLeftInprogress)
            {
                ImageRepository.SavePhotoCaptureFile(e.ImageStream, ImageRepository.LeftImageFileName);
                imageLeftDone = true;
            }
            else
            {
                ImageRepository.SavePhotoCaptureFile(e.ImageStream, ImageRepository.RightImageFileName);
                imageRightDone = true;
            }
        }

        private void StartTimer()
        {
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += timer_Tick;
            timer.Start();
        }

        private void InitializePhotoCamera()
        {
            photoCamera = ((App)Application.Current).ActivePhotoCamera;
            photoCamera.CaptureImageAvailable += photoCamera_CaptureImageAvailable;
            photoCamera.CaptureCompleted += photoCamera_CaptureCompleted;
        }

        private void photoCamera_CaptureCompleted(object sender, CameraOperationCompletedEventArgs e)
        {
            captureInprogress = false;
        }

        /// <summary>
        /// Called when the page is left for good, so no later tick shoots with its disposed camera.
        /// </summary>
        public void StopTimer()
        {
            timer.Stop();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // One counter counts down on each tick, so when one shot fires it rearms the other
            // countdown and the second photo follows counterStart seconds later.
            if (CounterLeft > 0)
            {
                CounterLeft--;
                if (CounterLeft == 0)
                {
                    TakeLeftPicture();
                }
            }
            else if (CounterRight > 0)
            {
                CounterRight--;
                if (CounterRight == 0)
                {
                    TakeRightPicture();
                }
            }

            // Navigation back happens only on a tick after both images are saved, never from the
            // capture event itself.
            if (imageLeftDone && imageRightDone)
            {
                timer.Stop();
                navigationService.GoBack();
            }
        }

        private void TakeRightPicture()
        {
            // Zeroing first stops the tick from firing this shot again.
            CounterRight = 0;
            if (!imageLeftDone)
            {
                // The left countdown restarts only if the left image is still missing, so a
                // right-first sequence still ends with both shots.
                CounterLeft = counterStart;
            }
            imageLeftInprogress = false;
            captureInprogress = true;
            photoCamera.CaptureImage();
        }

        private void TakeLeftPicture()
        {
            CounterLeft = 0;
            if (!imageRightDone)
            {
                CounterRight = counterStart;
            }
            imageLeftInprogress = true;
            captureInprogress = true;
            photoCamera.CaptureImage();
        }

        /// <summary>
        /// A tap fires the left shot while its countdown runs, otherwise the right shot; once both
        /// counters are zero, each tap takes another right picture. A tap during a capture does nothing.
        /// </summary>
        public void TapViewFinder()
        {
            if (captureInprogress)
            {
                return;
            }
            if (CounterLeft > 0)
            {
                TakeLeftPicture();
            }
            else 
            {
                TakeRightPicture();
            }
        }


        private int counterLeft;
        public int CounterLeft
        {
            get { return counterLeft; }
            set
            {
                counterLeft = value;
                // The first nonzero value set on either counter becomes counterStart, the delay
                // reused for the second shot; a later value does not change it.
                if (counterStart == 0)
                {
                    counterStart = value;
                }
                NotifyOfPropertyChange(() => CounterLeft);
                NotifyOfPropertyChange(() => CounterLeftText);
            }
        }

        public string CounterLeftText
        {
            get 
            {
                // Zero shows as blank text, so the countdown label disappears once a shot has
                // fired.
                if (counterLeft > 0) return counterLeft.ToString();
                return string.Empty;
            }
        }

        private int counterRight;
        public int CounterRight
        {
            get { return counterRight; }
            set
            {
                counterRight = value;
                if (counterStart == 0)
                {
                    counterStart = value;
                }
                NotifyOfPropertyChange(() => CounterRight);
                NotifyOfPropertyChange(() => CounterRightText);
            }
        }

        public string CounterRightText
        {
            get
            {
                if (counterRight > 0) return counterRight.ToString();
                return string.Empty;
            }
        }
    }
}
