// Stand-in for Silverlight's System.Windows.Application, MessageBox and the enums the app uses on
// Windows Phone 7.1. The phone (WindowsPhone.Stubs.Handset) plays the runtime around it.
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using WindowsPhone.Stubs;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            // A new start: nothing of an earlier run stays queued, and the settings are read
            // again from the isolated store.
            Current = this;
            Dispatcher.UI.Clear();
            IsolatedStorageSettings.Reset();
            Resources["PhoneDarkThemeVisibility"] = Visibility.Visible;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public event EventHandler Exit;

        internal bool IsClosed { get; private set; }

        /// <summary>
        /// Reads the XAML resource that resourceLocator names ("/Assembly;component/Path.xaml") into
        /// component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>
        /// Runs the app's code for the phone; an exception out of it goes to UnhandledException and
        /// on, unless a handler marks it handled.
        /// </summary>
        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
                var args = new ApplicationUnhandledExceptionEventArgs();
                Current.UnhandledException?.Invoke(Current, args);
                if (!args.Handled)
                {
                    throw;
                }
            }
        }

        internal void Close()
        {
            if (!IsClosed)
            {
                IsClosed = true;
                Dispatcher.UI.Clear();
                Exit?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum TextWrapping
    {
        Wrap,
        NoWrap
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel
    }

    public static class MessageBox
    {
        /// <summary>
        /// Shows the dialog on the phone's screen and gives the user's answer (OK unless the host
        /// set another).
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var answer = Handset.MessageBoxAnswer;
            Handset.Notice(string.Format("dialog: {0}: {1} [{2}]", caption, messageBoxText, answer));
            return answer;
        }
    }
}
