// Stand-in for Silverlight's element tree on Windows Phone 7.1 (System.Windows, .Controls, .Shapes,
// .Input): the elements the app's XAML and code use, with the properties they set and read. Layout
// and styling are left out: there is no renderer.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyObject
    {
        /// <summary>Values of attached properties (such as cal:Message.Attach), by name.</summary>
        internal readonly Dictionary<string, object> AttachedValues = new Dictionary<string, object>();

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.UI; }
        }
    }

    public class UIElement : DependencyObject
    {
        public event EventHandler<System.Windows.Input.GestureEventArgs> Tap;

        internal void OnTap()
        {
            Tap?.Invoke(this, new System.Windows.Input.GestureEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>The x:Name scope of the XAML this element is the root of.</summary>
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        /// <summary>Every element the XAML made, in document order.</summary>
        internal readonly List<FrameworkElement> Elements = new List<FrameworkElement>();

        /// <summary>The {Binding Path} of each property that the XAML binds.</summary>
        internal readonly Dictionary<PropertyInfo, string> Bindings = new Dictionary<PropertyInfo, string>();

        public string Name { get; set; }

        public object DataContext { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public object FindName(string name)
        {
            object value;
            return Names.TryGetValue(name, out value) ? value : null;
        }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;

        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = string.Empty;

        public TextWrapping TextWrapping { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();

        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Rectangle : Shape
    {
    }

    public class Line : Shape
    {
    }
}
