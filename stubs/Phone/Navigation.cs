// Stand-in for Silverlight's System.Windows.Navigation and Microsoft.Phone's page, frame and
// application bar on Windows Phone 7.1.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode navigationMode)
        {
            Content = content;
            Uri = uri;
            NavigationMode = navigationMode;
        }

        public object Content { get; private set; }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    /// <summary>
    /// Unlike Silverlight's, these arguments carry no Cancel or Uri, so a page here cannot stop a
    /// navigation.
    /// </summary>
    public class NavigatingCancelEventArgs : EventArgs
    {
        public NavigatingCancelEventArgs(NavigationMode navigationMode)
        {
            NavigationMode = navigationMode;
        }

        public NavigationMode NavigationMode { get; private set; }
    }
}

namespace Microsoft.Phone.Controls
{
    using Microsoft.Phone.Shell;

    public class PhoneApplicationPage : ContentControl
    {
        public ApplicationBar ApplicationBar { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<KeyValuePair<PhoneApplicationPage, Uri>> backStack = new Stack<KeyValuePair<PhoneApplicationPage, Uri>>();
        private Uri currentSource;

        public event NavigatedEventHandler Navigated;

        /// <summary>
        /// Makes a new page of the x:Class of the app's XAML at source ("/X.xaml?query") and keeps
        /// the page shown so far on the back stack.
        /// </summary>
        public bool Navigate(Uri source)
        {
            // The page is made and shown before Navigate returns, and true is returned each time,
            // whereas on the phone navigation finishes asynchronously.
            var assembly = Application.Current.GetType().Assembly;
            var pageType = assembly.GetType(XamlLoader.ClassOf(assembly, source.OriginalString.Split('?')[0].TrimStart('/')));
            PhoneApplicationPage page;
            try
            {
                page = (PhoneApplicationPage)Activator.CreateInstance(pageType);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(ex.InnerException);
                throw;
            }

            var old = Content as PhoneApplicationPage;
            if (old != null)
            {
                backStack.Push(new KeyValuePair<PhoneApplicationPage, Uri>(old, currentSource));
            }
            Show(page, source, NavigationMode.New, old);
            return true;
        }

        /// <summary>
        /// Returns to the page kept on the back stack; on the first page it closes the app.
        /// </summary>
        public void GoBack()
        {
            if (backStack.Count == 0)
            {
                Application.Current.Close();
                return;
            }

            var back = backStack.Pop();
            Show(back.Key, back.Value, NavigationMode.Back, (PhoneApplicationPage)Content);
        }

        private void Show(PhoneApplicationPage page, Uri source, NavigationMode mode, PhoneApplicationPage old)
        {
            Content = page;
            currentSource = source;
            var args = new NavigationEventArgs(page, source, mode);
            Navigated?.Invoke(this, args);
            // The old page gets OnNavigatingFrom only after the new page is shown and Navigated
            // has fired, whereas the phone calls it before leaving the page.
            old?.OnNavigatingFrom(new NavigatingCancelEventArgs(mode));
            page.OnNavigatedTo(args);
        }
    }

    /// <summary>The toolkit's progress bar.</summary>
    public class PerformanceProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();

        public IList MenuItems { get; } = new List<object>();
    }
}
