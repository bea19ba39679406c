using ZalreRen.Library.Dtos;
using ZalreRen.Library.Internal;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalreRen.Library.Contracts
{
    public interface IDealerAppointmentService
    {
        /// <summary>
        /// Obtiene los tiempos disponibles del dealer
        /// </summary>
        /// <param name="availabilityRequest">Objeto con la solicitud de disponibilidad de cita.</param>
        /// <returns>Horario obtenido</returns>
        Task<List<DateTime>> GetDealerAvailabilitiesBookingModeAsync(AvailabilityRequest availabilityRequest);

        /// <summary>
        /// This is the DMS counterpart of GetDealerAvailabilitiesBookingModeAsync. It takes the
        /// same request type but returns DmsDealerAvailability entries instead of bare DateTime
        /// values.
        /// </summary>
        Task<List<DmsDealerAvailability>> GetDealerBetweenDatesAvailabilitiesDmsAsync(AvailabilityRequest availabilityRequest);

        /// <summary>
        /// Obtiene la información de disponibilidad de un dealer para cita
        /// </summary>
        /// <param name="dealerId">Identificador del dealer seleccionado</param>
        /// <returns>Información del dealer seleccionado</returns>
        Task<DealerAppointmentInformation> GetDealerAppointmentInformationAsync(string dealerId);

        /// <summary>
        /// Consulta la alocación horaria del Taller
        /// </summary>
        /// <param name="availabilityRequest">Objeto con la solicitud de disponibilidad de cita.</param>
        /// <returns>Listado de franjas horarias.</returns>
        Task<List<AssessorSlot>> GetAssessorSlots(AssessorSlotAvailabilityRequest availabilityRequest);

        Task<DmsAppointment> CreateDmsAppointment(DmsAppointment dmsAppointment);

        /// <summary>
        /// Delete and image upload identify a DMS appointment by pin code, while lookup goes by
        /// username.
        /// </summary>
        Task<ApiResponse<DmsAppointment>> DeleteDmsAppointment(string pinCode);

        Task<ApiResponse<List<AppointmentResponse>>> GetDmsAppointment(string username);

        /// <summary>
        /// This returns a plain Task, so the caller gets no response data from the upload; a failed
        /// upload is thrown.
        /// </summary>
        Task UploadDmsAppointmentImage(byte[] file, string appointmentPinCode);
    }
}
