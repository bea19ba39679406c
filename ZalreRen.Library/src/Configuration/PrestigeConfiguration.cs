/*
 * Holds the settings used to talk to the backend: media type and channel values, a user name and
 * password pair, an auth URL and a base URL, one string per API endpoint, a few other URLs and
 * paths, one analytics switch and a set of JSON serializer settings. Apart from the serializer
 * settings every member is a plain auto-property with no default and no checking, so strings start
 * as null and the flag as false until the object is filled in.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZalreRen.Library.Configuration
{
    /// <summary>
    /// Implements IPrestigeConfiguration as a plain settable object, so it can be filled by hand or
    /// by anything that writes public setters. No value here is tied to another; for instance an
    /// endpoint string and PrestigeBaseUrl are stored apart, and this class never combines them.
    /// </summary>
    public class PrestigeConfiguration : IPrestigeConfiguration
    {
        public string ApiDefaultMediaType { get; set; }

        public string ApiPlatformChannel { get; set; }

        public string ApiRequestUserName { get; set; }

        public string ApiRequestPass { get; set; }

        public string AuthEndpointUrl { get; set; }

        public string PrestigeBaseUrl { get; set; }

        /// <summary>
        /// Members from here on are mostly endpoint strings whose names begin with a verb such as
        /// Get, Post, Put or Delete; the class only stores them and checks none of them for format.
        /// </summary>
        public string GetValviviaCamDataEndpoint { get; set; }

        public string PostAccountLoginEndpoint { get; set; }

        public string GetAssistanceLocationEndpoint { get; set; }

        public string GetAssistanceMihsapsEndpoint { get; set; }

        public string PostAssistanceRequestEndpoint { get; set; }

        public string GetAssistanceRequestCustomerVehicleStatusEndpoint { get; set; }

        public string PostBookingEndpoint { get; set; }

        public string GetBookingAppointment { get; set; }

        public string PostBookingCancelAppointmentEndpoint { get; set; }

        public string PostBookingConfirmAppointmentEndpoint { get; set; }

        public string DeleteMetricsBookingCancelAppointmentEndpoint { get; set; }

        public string PostMetricsBookingConfirmAppointmentEndpoint { get; set; }

        /// <summary>
        /// Some endpoint members, such as this one, lack the Endpoint suffix but are the same kind
        /// of plain string as their neighbours.
        /// </summary>
        public string GetBookingAvailability { get; set; }

        public string GetAvailableDealerBookingOperations { get; set; }

        public string GetDealerAppointmentInformation { get; set; }

        public string GetAssessorSlotAvailability { get; set; }

        public string GetDmsBetweenDatesAvailability { get; set; }

        public string PostDmsAppointment { get; set; }

        public string DeleteDmsAppointment { get; set; }

        public string GetDmsAppointment { get; set; }

        public string GetChatRoomActivitiesEndpoint { get; set; }

        public string PostChatFileUploadEndpoint { get; set; }

        public string GetChatFileDownloadEndpoint { get; set; }

        public string GetContentCardEndpoint { get; set; }

        public string GetCustomerEndpoint { get; set; }

        public string PutCustomerEndpoint { get; set; }

        public string GetCustomerDeviceEndpoint { get; set; }

        public string PutCustomerDeviceEndpoint { get; set; }

        public string GetCustomerDevicesEndpoint { get; set; }

        public string GetCustomerNotificationsEndpoint { get; set; }

        public string DeleteCustomerNotificationsEndpoint { get; set; }

        public string PutCustomerNotificationsReadEndpoint { get; set; }

        public string PostCustomerVehicleEndpoint { get; set; }

        public string DeleteCustomerVehicleEndpoint { get; set; }

        public string GetCustomerVehicleEndpoint { get; set; }

        public string PutCustomerVehicleEndpoint { get; set; }

        public string GetCustomerVehiclesEndpoint { get; set; }

        public string PutCustomerRgpdEndpoint { get; set; }

        public string GetDealersEndpoint { get; set; }

        public string GetDealerEndpoint { get; set; }

        public string GetDealerAccesoriesEndpoint { get; set; }

        public string GetDealerCustomerManagerEndpoint { get; set; }

        public string GetDealerPromosEndpoint { get; set; }

        public string GetDealerPublicationsEndpoint { get; set; }

        public string GetDealerServicesEndpoint { get; set; }

        public string GetDealerSettingsEndpoint { get; set; }

        public string PostEchoPingEndpoint { get; set; }

        public string PostFileUploadEndpoint { get; set; }

        public string PostGeofencingStepInEndpoint { get; set; }

        public string PostGeofencingStepOutEndpoint { get; set; }

        public string GetMasterDeviceOSEndpoint { get; set; }

        public string GetMasterGendersEndpoint { get; set; }

        public string GetMasterLanguagesEndpoint { get; set; }

        public string GetMasterPublicationTypesEndpoint { get; set; }

        public string GetMasterScheduleDaysOfWeekEndpoint { get; set; }

        public string GetMasterServiceTypesEndpoint { get; set; }

        public string GetMasterVehicleModelsEndpoint { get; set; }

        public string PostCustomerProfileFavoriteDealerEndpoint { get; set; }

        public string PostCustomerProfileFavoriteVehicleEndpoint { get; set; }

        public string GetCustomerProfileEndpoint { get; set; }

        public string PostCustomerProfileEndpoint { get; set; }

        public string PostCustomerProfilePhotoEndpoint { get; set; }

        public string GetRegistrationActiveAccountEndpoint { get; set; }

        public string PostRegistrationCredentialsRecoveringEndpoint { get; set; }

        public string PostRegistrationCredentialsRestoringEndpoint { get; set; }

        public string PostRegistrationOnBoardingEndpoint { get; set; }

        public string PostRegistrationQuickSignInEndpoint { get; set; }

        public string GetTagCategoriesEndpoint { get; set; }

        public string GetTagCategory { get; set; }

        public string ForceUpdateiOSEndpoint { get; set; }

        public string PostValviviaCamEndpoint { get; set; }

        /// <summary>
        /// Builds fresh serializer settings on every read rather than caching one instance, so a
        /// caller that changes the returned object affects only its own copy and two reads never
        /// share state.
        /// </summary>
        public JsonSerializerSettings DefaultJsonSerializerSettings
        {
            get
            {
                // Null-valued members are left out when serializing, and member names are
                // camel-cased except where a JsonProperty attribute gives an explicit name, which
                // Newtonsoft uses as written; for example a property DealerId with no attribute
                // becomes dealerId.
                return new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,

                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                };
            }
        }

        /// <summary>
        /// GoogleMapsAddressUrl, ChatMediaPath, MediaAppImageEndpoint and SocketUrl break from the
        /// verb-prefixed naming but are stored the same way, as given.
        /// </summary>
        public string GoogleMapsAddressUrl { get; set; }

        public string ChatMediaPath { get; set; }

        public string MediaAppImageEndpoint { get; set; }

        public string SocketUrl { get; set; }

        public string GetChatUserActivityEndpoint { get; set; }

        public string UpdateChatUserActivityEndpoint { get; set; }

        /// <summary>
        /// ResendConfirmationEmail, SendEmailChangeRequestConfirmation and
        /// CheckEmailForChangeRequest also lack the Endpoint suffix yet are stored like the
        /// endpoint strings.
        /// </summary>
        public string ResendConfirmationEmail { get; set; }

        public string GetUserChatRoomActivitiesEndpoint { get; set; }

        public string GetVinByPlateFormatEndpoint { get; set; }

        public string GetCompleteCustomerFormatEndpoint { get; set; }

        public string GetCompleteDealerFormatEndpoint { get; set; }

        public string PostCustomerVehiclePhotoEndpoint { get; set; }

        public string ImageContentEndpoint { get; set; }

        /// <summary>
        /// The only bool among the settings; left unset it is false.
        /// </summary>
        public bool PrestigeMiddlewareAnalyticsEnabled { get; set; }

        public string PrestigeAnalyticsEndpoint { get; set; }

        public string SendEmailChangeRequestConfirmation { get; set; }

        public string CheckEmailForChangeRequest { get; set; }

        public string GetAlertsEndpoint { get; set; }

        public string PostCancelAssistanceRequestEndpoint { get; set; }
    }
}
