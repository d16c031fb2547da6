/*
 * Code-behind for the picture page that loads its XAML and then applies a themed application bar.
 */
using System.Windows;
using ThreeDeeCam.Common;

namespace ThreeDeeCam
{
    public partial class PicturePage 
    {
        // Constructor
        public PicturePage()
        {
            InitializeComponent();
            VisualMethods.SetThemedApplicationBar(this);
        }
    }
}
