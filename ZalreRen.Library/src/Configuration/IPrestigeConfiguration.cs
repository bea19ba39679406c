/*
 * Configuration contract for the library's HTTP use: media type, platform channel, request user
 * name and pass, Newtonsoft serializer settings, URLs and a long list of endpoint strings.
 * PrestigeMiddlewareAnalytics reads six of its members: ApiDefaultMediaType, ApiPlatformChannel,
 * DefaultJsonSerializerSettings, PrestigeBaseUrl, PrestigeAnalyticsEndpoint and
 * PrestigeMiddlewareAnalyticsEnabled. PrestigeBaseUrl and PostCancelAssistanceRequestEndpoint are
 * the only members with setters, so unlike the rest they can change after the object is built.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Configuration
{
    public interface IPrestigeConfiguration
    {
        /// <summary>
        /// Copied, together with ApiPlatformChannel, into every analytics request.
        /// </summary>
        string ApiDefaultMediaType { get; }
        string ApiPlatformChannel { get; }
        string ApiRequestUserName { get; }
        string ApiRequestPass { get; }

        string AuthEndpointUrl { get; }
        /// <summary>
        /// The analytics code reads this each time it builds a request, so a value set later
        /// applies to posts started afterwards but not to requests already built.
        /// </summary>
        string PrestigeBaseUrl { get; set; }

        string GetValviviaCamDataEndpoint { get; }
        string PostAccountLoginEndpoint { get; }
        string GetAssistanceLocationEndpoint { get; }
        string GetAssistanceMihsapsEndpoint { get; }

        string PostAssistanceRequestEndpoint { get; }
        string GetAssistanceRequestCustomerVehicleStatusEndpoint { get; }
        string PostBookingEndpoint { get; }
        string PostBookingCancelAppointmentEndpoint { get; }
        string GetBookingAppointment { get; }
        string PostBookingConfirmAppointmentEndpoint { get; }

        string DeleteMetricsBookingCancelAppointmentEndpoint { get; }
        string PostMetricsBookingConfirmAppointmentEndpoint { get; }

        string GetBookingAvailability { get; }
        string GetAvailableDealerBookingOperations { get; }
        string GetDealerAppointmentInformation { get; }

        string GetAssessorSlotAvailability { get;  }

        string GetDmsBetweenDatesAvailability { get; }
        string PostDmsAppointment { get; }
        string DeleteDmsAppointment { get; }
        string GetDmsAppointment { get; }

        string GetChatRoomActivitiesEndpoint { get; }
        string PostChatFileUploadEndpoint { get; }
        string GetChatFileDownloadEndpoint { get; }

        string GetContentCardEndpoint { get; }

        string GetCustomerEndpoint { get; }
        string PutCustomerEndpoint { get; }
        string GetCustomerDeviceEndpoint { get; }
        string PutCustomerDeviceEndpoint { get; }
        string GetCustomerDevicesEndpoint { get; }
        string GetCustomerNotificationsEndpoint { get; }
        string DeleteCustomerNotificationsEndpoint { get; }
        string PutCustomerNotificationsReadEndpoint { get; }
        string PostCustomerVehicleEndpoint { get; }
        string DeleteCustomerVehicleEndpoint { get; }
        string GetCustomerVehicleEndpoint { get; }
        string PutCustomerVehicleEndpoint { get; }
        string GetCustomerVehiclesEndpoint { get; }
        string PutCustomerRgpdEndpoint { get; }

        string GetDealersEndpoint { get; }
        string GetDealerEndpoint { get; }
        string GetDealerAccesoriesEndpoint { get; }
        string GetDealerCustomerManagerEndpoint { get; }
        string GetDealerPromosEndpoint { get; }
        string GetDealerPublicationsEndpoint { get; }
        string GetDealerServicesEndpoint { get; }
        string GetDealerSettingsEndpoint { get; }

        string PostEchoPingEndpoint { get; }
        string PostFileUploadEndpoint { get; }
        string PostGeofencingStepInEndpoint { get; }
        string PostGeofencingStepOutEndpoint { get; }

        string GetMasterDeviceOSEndpoint { get; }
        string GetMasterGendersEndpoint { get; }
        string GetMasterLanguagesEndpoint { get; }
        string GetMasterPublicationTypesEndpoint { get; }
        string GetMasterScheduleDaysOfWeekEndpoint { get; }
        string GetMasterServiceTypesEndpoint { get; }
        string GetMasterVehicleModelsEndpoint { get; }

        string PostCustomerProfileFavoriteDealerEndpoint { get; }
        string PostCustomerProfileFavoriteVehicleEndpoint { get; }
        string GetCustomerProfileEndpoint { get; }
        string PostCustomerProfileEndpoint { get; }
        string PostCustomerProfilePhotoEndpoint { get; }

        string GetRegistrationActiveAccountEndpoint { get; }
        string PostRegistrationCredentialsRecoveringEndpoint { get; }        
        string PostRegistrationCredentialsRestoringEndpoint { get; }
        string PostRegistrationOnBoardingEndpoint { get; }
        string PostRegistrationQuickSignInEndpoint { get; }

        string GetTagCategoriesEndpoint { get; }
        string GetTagCategory { get; }

        string ForceUpdateiOSEndpoint { get; }

        string PostValviviaCamEndpoint { get; }

        /// <summary>
        /// Handed to each analytics request as the serializer settings for its body.
        /// </summary>
        JsonSerializerSettings DefaultJsonSerializerSettings { get; }

        string GoogleMapsAddressUrl { get; }

        string ChatMediaPath { get; }

        string MediaAppImageEndpoint { get; }
        string SocketUrl { get; }

        string GetChatUserActivityEndpoint { get; }
        string UpdateChatUserActivityEndpoint { get; }

        string ResendConfirmationEmail { get; }

        string GetUserChatRoomActivitiesEndpoint { get; }

        string GetVinByPlateFormatEndpoint { get; }

        string GetCompleteCustomerFormatEndpoint { get; }
        string GetCompleteDealerFormatEndpoint { get; }

        string PostCustomerVehiclePhotoEndpoint { get; }
        string ImageContentEndpoint { get; }

        /// <summary>
        /// In the analytics class only Init reads this, so a later change has no effect until Init
        /// runs again.
        /// </summary>
        bool PrestigeMiddlewareAnalyticsEnabled { get; }
        /// <summary>
        /// Appended directly after PrestigeBaseUrl and followed by '/viewlogs', '/errorlogs' or
        /// '/eventlogs'. No separator is added, so it needs its own leading slash if the base URL
        /// has no trailing one.
        /// </summary>
        string PrestigeAnalyticsEndpoint { get; }

        string SendEmailChangeRequestConfirmation { get; }
        string CheckEmailForChangeRequest { get; }

        string GetAlertsEndpoint { get; }

        string PostCancelAssistanceRequestEndpoint { get; set; }
    }
}
