using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Phone.Controls;

namespace ThreeDeeCam
{
    /// <summary>
    /// The half of SettingsPage that the phone build writes from SettingsPage.xaml.
    /// </summary>
    public partial class SettingsPage : PhoneApplicationPage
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
            Application.LoadComponent(this, new Uri("/ThreeDeeCam;component/SettingsPage.xaml", UriKind.Relative));
        }
    }
}
