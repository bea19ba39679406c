/*
 * Exposes one property per view model so that pages can bind to instances the dependency container
 * builds. Each property asks CommonServiceLocator's current locator for its type on every read.
 * Whether a read returns a fresh or a shared instance depends on how the container registered that
 * type. The locator must be set before any property is read.
 */
using ZalreRen.ViewModels.Appointment;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// No state is held here, so two reads of the same property can give different objects if the
    /// container registers the type as transient.
    /// </summary>
    public class ViewModelLocator
    {
        public LoginViewModel LoginViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<LoginViewModel>();
        /// <summary>
        /// WelcomeViewModel has a parameterless constructor, so resolving it needs no dependencies.
        /// </summary>
        public WelcomeViewModel WelcomeViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<WelcomeViewModel>();
        public HomeViewModel HomeViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<HomeViewModel>();
        /// <summary>
        /// VehicleViewModel's constructor takes five services, so the container must be able to
        /// supply each of them.
        /// </summary>
        public VehicleViewModel VehicleViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<VehicleViewModel>();
        /// <summary>
        /// VehicleViewModel also creates VehicleDetailViewModel instances directly with new, so not
        /// every instance of that type passes through here.
        /// </summary>
        public VehicleDetailViewModel VehicleDetailViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<VehicleDetailViewModel>();
        public CustomerViewModel CustomerViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<CustomerViewModel>();
        public ChatViewModel ChatViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<ChatViewModel>();
        public LegalWarningViewModel LegalWarningViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<LegalWarningViewModel>();
        public AssistanceViewModel AssistanceViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AssistanceViewModel>();
        public LocalizationViewModel LocalizationViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<LocalizationViewModel>();
        public RegisterViewModel RegisterViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<RegisterViewModel>();
        public ChangePasswordViewModel ChangePasswordViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<ChangePasswordViewModel>();
        public ModelSelectionViewModel ModelSelectionViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<ModelSelectionViewModel>();
        public ChatRoomViewModel ChatRoomViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<ChatRoomViewModel>();
        public DealerViewModel DealerViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<DealerViewModel>();
        public PromoViewModel PromoViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<PromoViewModel>();
        public CardServiceViewModel CardServiceViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<CardServiceViewModel>();
        public NewsViewModel NewsViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<NewsViewModel>();
        public EventsViewModel EventsViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<EventsViewModel>();
        public AppointmentViewModel AppointmentViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AppointmentViewModel>();
        public NewVehicleViewModel NewVehicleViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<NewVehicleViewModel>();
        public OnBoardViewModel OnBoardViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<OnBoardViewModel>();
        public NotificationsViewModel NotificationsViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<NotificationsViewModel>();
        /// <summary>
        /// VehicleViewModel builds ValviviaCamViewModel itself from its collected list; this
        /// property is the path through the container.
        /// </summary>
        public ValviviaCamViewModel ValviviaCamViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<ValviviaCamViewModel>();
        public ValviviaCamDetailViewModel ValviviaCamDetailViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<ValviviaCamDetailViewModel>();
        public AboutViewModel AboutViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AboutViewModel>();
        public TabMenuViewModel TabMenuViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<TabMenuViewModel>();
        public StatementCarImageViewModel StatementCarImageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<StatementCarImageViewModel>();
    }
}
