/*
 * View model for the page that shows the merged image. It loads the merged file from the image
 * repository for display and saves it to the phone's media library in the full version. In trial
 * mode it instead offers to open the marketplace details page. It navigates back on Close or once
 * the user dismisses the save confirmation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ThreeDeeCam.Common;
using ThreeDeeCam.Data;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Marketplace;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace ThreeDeeCam
{
    public class PicturePageViewModel : PropertyChangedBase
    {
        private readonly INavigationService navigationService;

        public PicturePageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
        }

        public BitmapImage MergedImage
        {
            get
            {
                // Evaluated on every get, so each binding refresh decodes the merged file again;
                // returns null until both left and right images exist.
                if (ImageRepository.HasLeftAndRightImage)
                {
                    return ImageConverter.WritableBitmapToBitmapImage(ImageRepository.GetImageFromFile(ImageRepository.MergedImageFileName));
                }

                return null;
            }
        }

        public void StoreMergedImage()
        {
            LicenseInformation license = new LicenseInformation();
            // Saving only happens in the full version; the trial path stores nothing.
            if (license.IsTrial())
            {
                PromptTrialMode();
            }
            else
            {
                HandleStoreMergedImage();
            }
        }

        private static void PromptTrialMode()
        {
            if (MessageBox.Show(Resources.IsTrialInfo, Resources.ApplicationTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                MarketplaceDetailTask task = new MarketplaceDetailTask();
                task.Show();
            }
        }

        private void HandleStoreMergedImage()
        {
            MediaLibrary mediaLib = new MediaLibrary();

            if (mediaLib != null)
            {
                // get appropriate Stream and Filename
                using IsolatedStorageFileStream fs = ImageRepository.GetImageStreamFromFile(ImageRepository.MergedImageFileName);
                // With a null stream nothing is saved and no prompt appears; the using declaration
                // disposes the stream at the end of the enclosing block.
                if (fs != null)
                {
                    // Name comes from local time to the minute, so a save at 14:05 ends in
                    // -1405.jpg and two saves in the same minute get the same name.
                    String sFilename = string.Format("tdi-{0:yyyyMMdd-HHmm}.jpg", DateTime.Now);

                    // Rewinds so SavePicture reads the stream from its start.
                    fs.Position = 0;

                    // Save stream to the media library
                    mediaLib.SavePicture(sFilename, fs);
                    PromptCompleted(sFilename);
                }
            }
        }

        public void Close()
        {
            navigationService.GoBack();
        }

        private void PromptCompleted(string fileName)
        {
            MessagePrompt prompt = new MessagePrompt();
            prompt.Message = string.Format(Resources.MergedImageStoredPrompt, fileName);
            prompt.Title = Resources.ApplicationTitle;
            prompt.Show();
            // Dismissing the prompt navigates back, so the page closes after a save.
            prompt.Completed += prompt_Completed;
        }

        private void prompt_Completed(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            navigationService.GoBack();
        }

        public void ShowAbout()
        {
            AboutPrompt prompt = new AboutPrompt();
            prompt.Title = Resources.ApplicationTitle;
            prompt.VersionNumber = "1.0";
            prompt.Footer = "http://www.camera-maker.example/";
            prompt.Body = new TextBlock { Text = Resources.AboutInfo, TextWrapping = System.Windows.TextWrapping.Wrap };
            prompt.Show();
        }
    }
}
