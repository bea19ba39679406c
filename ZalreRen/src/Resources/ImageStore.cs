using System.Collections.Generic;
using System.Text.RegularExpressions;
using CommonServiceLocator;
using ZalreRen.Library.Configuration;

namespace ZalreRen.Resources
{
    /// <summary>
    /// Names of the app's images, as the platform projects store them (lowercase, no extension),
    /// for code and for XAML through x:Static. Every member but the media address is a const, like in Literals.
    /// </summary>
    public static class ImageStore
    {
        /// <summary>
        /// Prefix for the relative media paths the backend returns (card service icons,
        /// publication and profile photos), on the backend's address from the settings.
        /// </summary>
        public static string ProfileMediaBaseUrl => ServiceLocator.Current.GetInstance<IPrestigeConfiguration>().PrestigeBaseUrl + "/media/";

        #region Camera file names
        /// <summary>
        /// File names under which photos taken with the camera are saved.
        /// </summary>
        public const string ValviviaProfile = "valvivia_profile.jpg";
        public const string ValviviaVehicle = "valvivia_vehicle.jpg";
        public const string VehicleStopped = "vehicle_stopped.jpg";
        #endregion

        #region Welcome and home
        public const string CitaPrevia = "ic_cita_previa";
        public const string CitaPreviaRed = "ic_cita_previa_red";
        public const string CitaPreviaWhite = "ic_cita_previa_white";
        public const string LocateYourValvivia = "ic_locate_your_valvivia";
        public const string PersonalAttention = "ic_personal_attention";
        public const string HomeImagePrincipalPreviewLarge = "home_image_principal_preview_large";
        public const string AssistanceWhite = "ic_assistance_white";
        public const string PhoneValviviaBlack = "ic_phone_valvivia_black";
        public const string PointValviviaRed = "ic_point_valvivia_red";
        public const string PointValviviaWhite = "ic_point_valvivia_white";
        public const string IconArrowAssistanceHome = "ic_arrow_assistance_home";
        public const string ValviviaHoops = "valvivia_hoops";
        public const string ValviviaBlackHoops = "valvivia_black_hoops";
        public const string CameraPhoto = "ic_camera_photo";
        #endregion

        #region Onboarding and steps
        public const string OnBoardingArrowLeft = "ic_onboarding_arrow_left";
        public const string OnBoardingArrowLeftBlack = "ic_onboarding_arrow_left_black";
        public const string OnBoardingArrowRight = "ic_onboarding_arrow_right";
        public const string OnBoardingMap = "ic_onboarding_map";
        public const string OnBoardingVinBlack = "ic_onboarding_vin_black";
        public const string DeleteOnBoarding = "ic_delete_onboarding";
        /// <summary>
        /// The same step images the welcome and vehicle carousels name directly.
        /// </summary>
        public const string StepsBar = "ic_barra_pasos";
        public const string StepsBarSelected = "ic_barra_pasos_selected";
        public const string IconStepsBarGray = "ic_steps_bar_gray";
        public const string IconStepsSelectedRed = "ic_steps_selected_red";
        #endregion

        #region Vehicles
        public const string CameraNewValvivia = "ic_camera_new_valvivia";
        public const string CarModel = "ic_car_model";
        public const string CarPlate = "ic_car_plate";
        public const string DeleteCarBlack = "ic_delete_car_black";
        public const string DeletePhoto = "ic_delete_photo";
        public const string EditCar = "ic_edit_car";
        public const string IconFavCar = "ic_fav_car";
        #endregion

        #region Dealer
        public const string DealerPin = "ic_dealer_pin";
        public const string SearchIcon = "ic_search";
        public const string SearchMyServiceValvivia = "ic_search_my_service_valvivia";
        public const string MyServiceValviviaChat = "ic_my_service_valvivia_chat";
        public const string MyServiceValviviaPhone = "ic_my_service_valvivia_phone";
        public const string MyServiceValviviaPhoneRed = "ic_my_service_valvivia_phone_red";
        /// <summary>
        /// Default promo picture, also used when no picture matches a promo title.
        /// </summary>
        public const string HappyServicePromo = "dealer_promo_happyservice";
        #endregion

        #region Appointment and profile
        public const string AllRiskInsurance = "ic_all_risk_insurance";
        public const string ThirdPartyInsurance = "ic_third_party_insurance";
        public const string PrestigeIcon = "ic_prestige";
        public const string IconLess = "ic_less";
        public const string IconMore = "ic_more";
        public const string FamilyGray = "ic_family_gray";
        #endregion

        /// <summary>
        /// Promo titles that have their own picture, compared in lowercase.
        /// </summary>
        private static readonly Dictionary<string, string> PromoImages = new Dictionary<string, string>
        {
            { "happy service", HappyServicePromo },
            { "oferta happy service", HappyServicePromo }
        };

        /// <summary>
        /// Picture for a promo by its title, ignoring case and surrounding spaces; null when the
        /// title has no picture of its own, so the caller can fall back to a default.
        /// </summary>
        public static string GetPromoImage(string promoTitle)
        {
            if (string.IsNullOrWhiteSpace(promoTitle))
                return null;

            return PromoImages.TryGetValue(promoTitle.Trim().ToLowerInvariant(), out var image) ? image : null;
        }

        /// <summary>
        /// Stock picture of a vehicle model: "model_" plus the name in lowercase with every run of
        /// other characters turned into "_", e.g. "Valvivia X3 Sport" gives "model_valvivia_x3_sport".
        /// Null for an empty name.
        /// </summary>
        public static string GetModelImage(string modelName)
        {
            if (string.IsNullOrWhiteSpace(modelName))
                return null;

            return "model_" + Regex.Replace(modelName.Trim().ToLowerInvariant(), "[^a-z0-9]+", "_").Trim('_');
        }
    }
}
