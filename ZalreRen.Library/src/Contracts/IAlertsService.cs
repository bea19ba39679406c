/*
 * Keeps a settable list of alerts beside an async call that fetches alerts.
 */
using ZalreRen.Library.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalreRen.Library.Contracts
{
    public interface IAlertsService
    {
        List<Alert> Alerts { get; set; }
        Task<List<Alert>> GetAlertsAsync();
    }
}
