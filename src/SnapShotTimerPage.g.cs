using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace ThreeDeeCam
{
    /// <summary>
    /// The half of SnapShotTimerPage that the phone build writes from SnapShotTimerPage.xaml, with
    /// the named elements that the code behind uses.
    /// </summary>
    public partial class SnapShotTimerPage : PhoneApplicationPage
    {
        internal VideoBrush viewfinderBrush;
        internal TextBlock InfoTextBlock;

        private bool _contentLoaded;

        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/ThreeDeeCam;component/SnapShotTimerPage.xaml", UriKind.Relative));
            viewfinderBrush = (VideoBrush)FindName("viewfinderBrush");
            InfoTextBlock = (TextBlock)FindName("InfoTextBlock");
        }
    }
}
