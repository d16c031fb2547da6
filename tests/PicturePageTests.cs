/*
 * Drives the page that shows the merged picture. It checks store under a trial licence and under a
 * paid one, cancelling the trial message, the About popup, Close, and the light-theme icons.
 * Merged reaches that page from a fresh session. Tests that change the static
 * Handset.MessageBoxAnswer or LicenseInformation.Trial set them back in finally blocks, so the
 * next test starts from OK and a trial licence.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Phone.Marketplace;
using WindowsPhone.Stubs;
using Xunit;

namespace ThreeDeeCam.Tests
{
    public class PicturePageTests
    {
        /// <summary>
        /// The session is returned still open, and the caller disposes it through using. One 32 ×
        /// 24 grey picture serves as both left and right, because the second pick wraps round to
        /// it.
        /// </summary>
        private static PhoneSession Merged()
        {
            var session = new PhoneSession();
            session.AddPicture("a.jpg", 32, 24, 90, 90, 90);
            Handset.Tap("PickLeftImage");
            Handset.Tap("PickRightImage");
            Handset.Tap("MergeImages");
            Assert.Equal("PicturePage", PhoneSession.Page);
            return session;
        }

        [Fact]
        public void TrialStoreShowsTheTrialMessageAndTheStorePageAndSavesNothing()
        {
            using (var session = Merged())
            {
                Handset.Tap("StoreMergedImage");

                var screen = Handset.Screen();
                Assert.Contains(Resources.IsTrialInfo, screen);
                Assert.Contains("the store page was opened", screen);
                // Under a trial licence the media library folder is never created, which shows
                // nothing was saved.
                Assert.False(Directory.Exists(session.MediaLibraryFolder));
            }
        }

        [Fact]
        public void CancellingTheTrialMessageLeavesTheStoreClosed()
        {
            using (Merged())
            {
                Handset.MessageBoxAnswer = MessageBoxResult.Cancel;
                try
                {
                    Handset.Tap("StoreMergedImage");
                }
                finally
                {
                    // Restored in finally so that a failing tap cannot leave Cancel as the answer
                    // for later tests.
                    Handset.MessageBoxAnswer = MessageBoxResult.OK;
                }

                Assert.DoesNotContain("the store page was opened", Handset.Screen());
            }
        }

        [Fact]
        public void PaidStoreSavesIntoTheMediaLibraryAndReturnsWhenThePromptIsDismissed()
        {
            using (var session = Merged())
            {
                // A paid licence makes store save instead of showing the trial message.
                LicenseInformation.Trial = false;
                try
                {
                    Handset.Tap("StoreMergedImage");
                }
                finally
                {
                    LicenseInformation.Trial = true;
                }

                var saved = Assert.Single(Directory.GetFiles(session.MediaLibraryFolder));
                // The saved name is tdi-, eight digits, a dash, four digits and .jpg.
                Assert.Matches(@"^tdi-\d{8}-\d{4}\.jpg$", Path.GetFileName(saved));
                Assert.Contains(string.Format(Resources.MergedImageStoredPrompt, Path.GetFileName(saved)), Handset.Screen());
                // Dismissing the stored prompt returns to MainPage.
                Handset.Ok();
                Assert.Equal("MainPage", PhoneSession.Page);

                // The saved stream is closed, so the next merge can save over the merged file.
                Handset.Tap("MergeImages");
                Assert.Equal("PicturePage", PhoneSession.Page);
            }
        }

        [Fact]
        public void AboutShowsUntilDismissedAndCloseReturns()
        {
            using (Merged())
            {
                Handset.Tap("showAboutCommand");
                Assert.Contains("popup: " + Resources.ApplicationTitle + ", version 1.0: " + Resources.AboutInfo, Handset.Screen());
                Handset.Ok();
                Assert.DoesNotContain("popup:", Handset.Screen());

                Handset.Tap("Close");
                Assert.Equal("MainPage", PhoneSession.Page);
            }
        }

        [Fact]
        public void TheLightThemeTakesTheLightIcons()
        {
            using (var session = new PhoneSession())
            {
                // Collapsing PhoneDarkThemeVisibility before navigating makes the page take the
                // icons under /Images/light.
                Application.Current.Resources["PhoneDarkThemeVisibility"] = Visibility.Collapsed;
                Handset.Frame.Navigate(new Uri("/PicturePage.xaml", UriKind.Relative));

                var save = (Caliburn.Micro.AppBarButton)Handset.Page.FindName("StoreMergedImage");
                Assert.Equal("/Images/light/appbar.save.rest.png", save.IconUri.ToString());
            }
        }
    }
}
