// Stand-in for Caliburn.Micro's Windows Phone parts (the bootstrapper, PhoneContainer, the
// navigation service, the view model binder with its conventions, Message.Attach and the
// application bar items). The core (SimpleContainer, IoC, PropertyChangedBase) is the real
// Caliburn.Micro.Core package.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Made by App.xaml as a resource: it makes the root frame, configures the container and binds
    /// each newly navigated page to its view model.
    /// </summary>
    public abstract class PhoneBootstrapper
    {
        public PhoneBootstrapper()
        {
            RootFrame = new PhoneApplicationFrame();
            Application.Current.RootVisual = RootFrame;
            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
            RootFrame.Navigated += RootFrame_Navigated;
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        protected abstract void Configure();

        protected abstract object GetInstance(Type service, string key);

        protected abstract IEnumerable<object> GetAllInstances(Type service);

        protected abstract void BuildUp(object instance);

        /// <summary>
        /// The view model of page type X is XViewModel; the query string's values go into its
        /// properties of the same names.
        /// </summary>
        private void RootFrame_Navigated(object sender, NavigationEventArgs e)
        {
            var page = e.Content as PhoneApplicationPage;
            if (e.NavigationMode != NavigationMode.New || page == null)
            {
                return;
            }

            var viewModelType = page.GetType().Assembly.GetType(page.GetType().FullName + "ViewModel");
            var viewModel = IoC.GetInstance(viewModelType, null);
            ViewModelBinder.Bind(viewModel, page);

            var query = e.Uri.OriginalString.Split(new[] { '?' }, 2);
            foreach (var pair in query.Length < 2 ? new string[0] : query[1].Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                var property = viewModelType.GetProperty(parts[0]);
                if (property != null && property.CanWrite && parts.Length == 2)
                {
                    property.SetValue(viewModel, Convert.ChangeType(Uri.UnescapeDataString(parts[1]), property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
        }
    }

    public interface INavigationService
    {
        event NavigatedEventHandler Navigated;

        bool Navigate(Uri source);

        void GoBack();
    }

    public class FrameAdapter : INavigationService
    {
        private readonly PhoneApplicationFrame frame;

        public FrameAdapter(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public event NavigatedEventHandler Navigated
        {
            add { frame.Navigated += value; }
            remove { frame.Navigated -= value; }
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }

    public class PhoneContainer : SimpleContainer
    {
        private readonly PhoneApplicationFrame rootFrame;

        public PhoneContainer(PhoneApplicationFrame rootFrame)
        {
            this.rootFrame = rootFrame;
        }

        public void RegisterPhoneServices()
        {
            RegisterInstance(typeof(INavigationService), null, new FrameAdapter(rootFrame));
        }
    }

    /// <summary>
    /// Binds a page to its view model: the XAML's {Binding}s, cal:Message.Attach, the application
    /// bar's messages and the conventions by name.
    /// </summary>
    public static class ViewModelBinder
    {
        private static readonly Regex EventAction = new Regex(@"^\[Event (\w+)\]\s*=\s*\[Action (\w+)(?:\(\))?\]$");

        public static void Bind(object viewModel, PhoneApplicationPage page)
        {
            page.DataContext = viewModel;
            var type = viewModel.GetType();
            foreach (var element in page.Elements)
            {
                foreach (var binding in element.Bindings)
                {
                    BindProperty(element, binding.Key, viewModel, type.GetProperty(binding.Value));
                }

                var attach = Message.GetAttach(element);
                if (attach != null)
                {
                    var match = EventAction.Match(attach);
                    Hook(element, match.Success ? match.Groups[1].Value : DefaultEvent(element), viewModel, match.Success ? match.Groups[2].Value : attach.Trim());
                    continue;
                }

                if (string.IsNullOrEmpty(element.Name))
                {
                    continue;
                }

                // A method of the element's name is called by its default event; Can<Name> sets
                // whether it is enabled.
                if (type.GetMethod(element.Name, Type.EmptyTypes) != null)
                {
                    Hook(element, DefaultEvent(element), viewModel, element.Name);
                    if (element is Control)
                    {
                        BindProperty(element, typeof(Control).GetProperty("IsEnabled"), viewModel, type.GetProperty("Can" + element.Name));
                    }
                    continue;
                }

                // Otherwise a property of the element's name (any case) is shown by it.
                var source = type.GetProperty(element.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                var target = element.GetType().GetProperty(element is TextBlock ? "Text" : element is Image ? "Source" : element is CheckBox ? "IsChecked" : "-");
                if (source != null && target != null && !element.Bindings.ContainsKey(target))
                {
                    BindProperty(element, target, viewModel, source);
                    if (element is CheckBox checkBox && source.CanWrite)
                    {
                        checkBox.Click += (s, e) => source.SetValue(viewModel, checkBox.IsChecked == true);
                    }
                }
            }

            if (page.ApplicationBar != null)
            {
                foreach (var item in page.ApplicationBar.Buttons.Cast<object>().Concat(page.ApplicationBar.MenuItems.Cast<object>()))
                {
                    var message = (item as AppBarMenuItem)?.Message;
                    if (message != null)
                    {
                        Hook(item, "Click", viewModel, message);
                    }
                }
            }
        }

        private static string DefaultEvent(FrameworkElement element)
        {
            return element is ButtonBase ? "Click" : "Tap";
        }

        /// <summary>Makes the target's event call the view model's method.</summary>
        private static void Hook(object target, string eventName, object viewModel, string methodName)
        {
            var action = (Action)Delegate.CreateDelegate(typeof(Action), viewModel, methodName);
            var eventInfo = target.GetType().GetEvent(eventName);
            var parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            eventInfo.AddEventHandler(target, Expression.Lambda(eventInfo.EventHandlerType, Expression.Invoke(Expression.Constant(action)), parameters).Compile());
        }

        /// <summary>A one-way binding: the target follows the view model's property.</summary>
        private static void BindProperty(object target, PropertyInfo property, object viewModel, PropertyInfo source)
        {
            if (source == null)
            {
                return;
            }

            property.SetValue(target, source.GetValue(viewModel));
            var notifier = viewModel as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged += (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == source.Name)
                    {
                        property.SetValue(target, source.GetValue(viewModel));
                    }
                };
            }
        }
    }

    public static class Message
    {
        public static void SetAttach(DependencyObject d, string attachText)
        {
            d.AttachedValues["Message.Attach"] = attachText;
        }

        public static string GetAttach(DependencyObject d)
        {
            object text;
            return d.AttachedValues.TryGetValue("Message.Attach", out text) ? (string)text : null;
        }
    }

    /// <summary>An application bar menu item whose Message names the view model method it calls.</summary>
    public class AppBarMenuItem
    {
        public string Text { get; set; }

        public string Message { get; set; }

        public event EventHandler Click;

        internal void OnClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>An application bar button: a menu item with an icon.</summary>
    public class AppBarButton : AppBarMenuItem
    {
        public Uri IconUri { get; set; }
    }
}
