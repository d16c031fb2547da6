/*
 * Sets up the application object: it hooks a global exception handler and an exit handler before
 * loading its XAML, and holds the camera a page is using so other code can reach it through
 * Application.Current. On a normal exit the stored left and right images are deleted, so a
 * captured pair does not carry over to the next launch.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ThreeDeeCam.Data;

namespace ThreeDeeCam
{
    public class App : Application
    {
        private bool _contentLoaded;

        public PhotoCamera ActivePhotoCamera { get; set; }

        // Constructor
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;
            Exit += App_Exit;
            // Standard Silverlight initialization
            InitializeComponent();
        }

        private void App_Exit(object sender, EventArgs e)
        {
            ImageRepository.RemoveLeftRightImages();
        }

        // Code to execute if an unhandled exception is caught.
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The handler only breaks into an attached debugger and does nothing else with the
            // exception.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// The _contentLoaded flag makes repeated calls load the XAML only once.
        /// </summary>
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            LoadComponent(this, new Uri("/ThreeDeeCam;component/App.xaml", UriKind.Relative));
        }
    }
}
