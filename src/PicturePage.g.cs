using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Phone.Controls;

namespace ThreeDeeCam
{
    /// <summary>
    /// The half of PicturePage that the phone build writes from PicturePage.xaml.
    /// </summary>
    public partial class PicturePage : PhoneApplicationPage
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
            Application.LoadComponent(this, new Uri("/ThreeDeeCam;component/PicturePage.xaml", UriKind.Relative));
        }
    }
}
