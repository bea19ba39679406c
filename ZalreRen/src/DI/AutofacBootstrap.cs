using System;
using System.Threading.Tasks;
using Autofac;
using CommonServiceLocator;
using Essentials.Location.Services;
using Kernel.Configuration;
using Xamarin.Forms;
using ZalreRen.DependencyServices;
using ZalreRen.Library.Analytics;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Factories;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Services;
using ZalreRen.Library.Utils;
using ZalreRen.ViewModels;

namespace ZalreRen.DI
{
    /// <summary>
    /// Builds the Autofac container and points ServiceLocator.Current at it. Services hold the
    /// session's state, so each is one instance; the view models that several pages share are one
    /// instance too, the others are new on each resolve.
    /// </summary>
    public static class AutofacBootstrap
    {
        /// <summary>
        /// Names the embedded settings file Configuration/appsettings.Dev.json of the library.
        /// </summary>
        private const string EnvironmentName = "Dev";

        /// <summary>
        /// Must run before any ServiceLocator lookup; App calls it right after InitializeComponent.
        /// </summary>
        public static void Initialize()
        {
            var builder = new ContainerBuilder();

            builder.AddConfiguration<PrestigeConfiguration, IPrestigeConfiguration>(EnvironmentName);

            RegisterServices(builder);
            RegisterPlatformServices(builder);
            RegisterViewModels(builder);

            var serviceLocator = new AutofacServiceLocator(builder.Build());
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        private static void RegisterServices(ContainerBuilder builder)
        {
            builder.RegisterType<JsonSerializer>().As<ISerializer>().SingleInstance();
            // One factory only: each construction adds another certificate check to the process.
            builder.RegisterType<HttpClientFactory>().As<IHttpClientFactory>().SingleInstance();
            builder.RegisterType<ApiManagerService>().As<IApiManagerService>().SingleInstance();
            builder.RegisterType<AuthProvider>().As<IAuthProvider>().SingleInstance();
            builder.RegisterType<LoginService>().As<ILoginService>().SingleInstance();
            builder.RegisterType<AuthenticationService>().As<IAuthenticationService>().SingleInstance();
            builder.RegisterType<CustomerService>().As<ICustomerService>().SingleInstance();
            builder.RegisterType<DealerService>().As<IDealerService>().SingleInstance();
            builder.RegisterType<DealerAppointmentService>().As<IDealerAppointmentService>().SingleInstance();
            builder.RegisterType<AppointmentLocalService>().As<IAppointmentLocalService>().SingleInstance();
            builder.RegisterType<AlertService>().As<IAlertsService>().SingleInstance();
            builder.RegisterType<AssistanceService>().As<IAssistanceService>().SingleInstance();
            builder.RegisterType<ChatService>().As<IChatService>().SingleInstance();
            builder.RegisterType<VehicleModelsService>().As<IVehicleModelsService>().SingleInstance();
            builder.RegisterType<ValviviaCamService>().As<IValviviaCamService>().SingleInstance();
            // One socket per chat room.
            builder.RegisterType<SocketService>().As<ISocketService>().InstancePerDependency();
            // Single, so the instance that App.Init enables is the one that logs.
            builder.RegisterType<PrestigeMiddlewareAnalytics>().As<IAnalytics>().SingleInstance();
            builder.RegisterType<LocationService>().As<ILocationService>().SingleInstance();
        }

        /// <summary>
        /// The platform head registers these with Xamarin.Forms' DependencyService.
        /// </summary>
        private static void RegisterPlatformServices(ContainerBuilder builder)
        {
            builder.Register(c => DependencyService.Get<IDeviceInfo>()).As<IDeviceInfo>();
            builder.Register(c => DependencyService.Get<ISettingsManager>()).As<ISettingsManager>();
            builder.Register(c => DependencyService.Get<IKeyboardHelper>()).As<IKeyboardHelper>();
            builder.Register(c => DependencyService.Get<IAppointmentService>()).As<IAppointmentService>();
        }

        private static void RegisterViewModels(ContainerBuilder builder)
        {
            // State shared across pages: every resolve returns the same instance.
            builder.RegisterType<HomeViewModel>().SingleInstance();
            builder.RegisterType<VehicleViewModel>().SingleInstance();
            builder.RegisterType<ChatRoomViewModel>().SingleInstance();
            builder.RegisterType<CustomerViewModel>().SingleInstance();
            builder.RegisterType<TabMenuViewModel>().SingleInstance();
            builder.RegisterType<OnBoardViewModel>().SingleInstance();
            builder.RegisterType<AssistanceViewModel>().SingleInstance();
            builder.RegisterType<ViewModels.Appointment.AppointmentViewModel>().SingleInstance();

            // These read the session's data in their constructors, so each page gets a fresh one.
            builder.RegisterType<ModelSelectionViewModel>().InstancePerDependency();
            builder.RegisterType<NotificationsViewModel>().InstancePerDependency();

            // Each DealerPage (the tab, or another dealer's page pushed from the map) and each
            // DealersMapPage keeps its own dealer, selection and map state.
            builder.RegisterType<DealerViewModel>().InstancePerDependency();
            builder.RegisterType<LoginViewModel>().InstancePerDependency();
            builder.RegisterType<RegisterViewModel>().InstancePerDependency();
            builder.RegisterType<ChangePasswordViewModel>().InstancePerDependency();
            builder.RegisterType<LegalWarningViewModel>().InstancePerDependency();
            builder.RegisterType<WelcomeViewModel>().InstancePerDependency();
            builder.RegisterType<AboutViewModel>().InstancePerDependency();
            builder.RegisterType<LocalizationViewModel>().InstancePerDependency();
            builder.RegisterType<NewVehicleViewModel>().InstancePerDependency();
            builder.RegisterType<VehicleDetailViewModel>().InstancePerDependency();
            builder.RegisterType<StatementCarImageViewModel>().InstancePerDependency();
            builder.RegisterType<PromoViewModel>().InstancePerDependency();
            builder.RegisterType<NewsViewModel>().InstancePerDependency();
            builder.RegisterType<EventsViewModel>().InstancePerDependency();
            builder.RegisterType<CardServiceViewModel>().InstancePerDependency();
            builder.RegisterType<ValviviaCamDetailViewModel>().InstancePerDependency();
            // The videos are the ones the shared VehicleViewModel gathered.
            builder.Register(c => new ValviviaCamViewModel(c.Resolve<VehicleViewModel>().ValviviaCamList)).InstancePerDependency();
            // Built per room with its ChatSwitchRoom and favourite flag, e.g. through an injected
            // Func<ChatSwitchRoom, bool, ChatViewModel>.
            builder.RegisterType<ChatViewModel>().InstancePerDependency();
        }

        /// <summary>
        /// First loads of the session's data, run right after the customer has been (re)loaded and
        /// before the tabs open: the chat user, then the home and the chat rooms, which no page
        /// starts itself. The loads are not awaited; a failure is logged.
        /// </summary>
        public static void InitializeServicesData()
        {
            var customer = ServiceLocator.Current.GetInstance<ICustomerService>().Customer;
            App.UserId = customer.Id;
            App.User = customer.Name;

            LoadAndLog(ServiceLocator.Current.GetInstance<HomeViewModel>().Load, "Error loading the home data.");
            LoadAndLog(ServiceLocator.Current.GetInstance<ChatRoomViewModel>().Load, "Error loading the chat rooms.");
        }

        private static async void LoadAndLog(Func<Task> load, string errorMessage)
        {
            try
            {
                await load();
            }
            catch (Exception ex)
            {
                Log.Error(nameof(AutofacBootstrap), errorMessage, ex, false);
            }
        }
    }
}
