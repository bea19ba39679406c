/*
 * Reads version, platform and build strings once from the injected IDeviceInfo into bindable
 * properties, and offers a command that pops the current page.
 */
using ZalreRen.DependencyServices;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        private readonly IDeviceInfo _deviceInfo;

        public string Version { get; set; }
        public string Platform { get; set; }
        public string Build { get; set; }


        public AboutViewModel(IDeviceInfo deviceInfo) {

            _deviceInfo = deviceInfo;
            Version = _deviceInfo.GetVersionNumber();
            Platform = _deviceInfo.GetPlatform();
            Build = _deviceInfo.GetBuildNumber();

        }

        /// <summary>
        /// Each read builds a new Command, which pops one page off the main page's navigation
        /// stack.
        /// </summary>
        public ICommand PreviousCommand
        {
            get
            {
                return new Command(async () => await Application.Current.MainPage.Navigation.PopAsync());
            }
        }

    }
}
