/*
 * Assistance contract: a settable current Assistance, posting one for a BasicResponse, listing
 * Mihsaps, looking up an assigned assistance by customer and vehicle or by assistance id, and
 * cancelling through a request object.
 */
using ZalreRen.Library.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalreRen.Library.Contracts
{
    public interface IAssistanceService
    {
        ZalreRen.Library.Dtos.Assistance Assistance { get; set; }

        Task<BasicResponse> PostAssistanceAsync(ZalreRen.Library.Dtos.Assistance assistance);

        Task<List<Mihsaps>> GetMihsaps();

        Task<AssignedAssistance> GetAssignedAssistanceAsync(string CustomerId, string VehicleId);

        Task<AssignedAssistance> GetAssistanceLocationAsync(string AssistanceId);

        Task<BasicResponse> CancelAssistance(AssistanceCancellationRequestTO assistanceCancellationRequestTO);
    }
}
