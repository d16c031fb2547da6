/*
 * Code-behind for the settings page; it only loads its XAML.
 */
using System.Windows.Controls;
using Caliburn.Micro;
using ThreeDeeCam.Data;

namespace ThreeDeeCam
{
    public partial class SettingsPage 
    {
        // Constructor
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
