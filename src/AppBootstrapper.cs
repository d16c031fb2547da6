/*
 * A Caliburn.Micro bootstrapper that builds a phone container on the root frame and registers the
 * phone services and the four page view models. It then passes every instance, collection and
 * build-up request on to that container.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;

namespace ThreeDeeCam
{
    public class AppBootstrapper : PhoneBootstrapper
    {
        private PhoneContainer container;

        protected override void Configure()
        {
            container = new PhoneContainer(RootFrame);
            container.RegisterPhoneServices();
            // PerRequest gives a fresh view model on each resolve, so page state is not shared
            // between navigations.
            container.PerRequest<MainPageViewModel>();
            container.PerRequest<PicturePageViewModel>();
            container.PerRequest<SettingsPageViewModel>();
            container.PerRequest<SnapShotTimerPageViewModel>();

            AddCustomConventions();
        }

        protected override object GetInstance(System.Type service, string key)
        {
            return container.GetInstance(service, key);
        }

        protected override IEnumerable<object> GetAllInstances(System.Type service)
        {
            return container.GetAllInstances(service);
        }

        protected override void BuildUp(object instance)
        {
            container.BuildUp(instance);
        }

        static void AddCustomConventions()
        {
        }
    }
}
