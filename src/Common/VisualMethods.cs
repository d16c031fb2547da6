/*
 * Adapts application bar icons to the phone theme. IsDarkTheme reads the platform's
 * PhoneDarkThemeVisibility resource. SetThemedApplicationBar passes each AppBarButton of a page's
 * bar to SetThemedIconUri, which rewrites the icon path only under the light theme.
 */
using System.Windows;
using Caliburn.Micro;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace ThreeDeeCam.Common
{
    public class VisualMethods
    {
        public static bool IsDarkTheme()
        {
            return Visibility.Visible == (Visibility)Application.Current.Resources["PhoneDarkThemeVisibility"];
        }

        public static void SetThemedApplicationBar(PhoneApplicationPage page)
        {
            foreach (var button in page.ApplicationBar.Buttons)
            {
                if (button is AppBarButton)
                {
                    SetThemedIconUri(button as AppBarButton);
                }
            }
        }

        private static void SetThemedIconUri(AppBarButton button)
        {
            if (!IsDarkTheme())
            {
                // Example: "/Icons/dark/add.png" becomes "/Icons/light/add.png". Calling it again
                // finds no "/dark/" and leaves the path alone.
                button.IconUri = new System.Uri(
                    button.IconUri.ToString().Replace("/dark/", "/light/"),
                    System.UriKind.RelativeOrAbsolute);
            }
        }
    }
}
