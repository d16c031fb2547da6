using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Phone.Controls;

namespace ThreeDeeCam
{
    /// <summary>
    /// The half of MainPage that the phone build writes from MainPage.xaml.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        private bool _contentLoaded;

        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/ThreeDeeCam;component/MainPage.xaml", UriKind.Relative));
        }
    }
}
