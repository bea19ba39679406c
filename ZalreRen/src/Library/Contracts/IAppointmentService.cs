/*
 * Contract for creating an app calendar and adding an alarm, with a default of 30 minutes.
 */
using System.Threading.Tasks;

namespace ZalreRen.Library.Contracts
{
    public interface IAppointmentService
    {
        Task<bool> CreateCalendarForAppAlarmsAsync();

        Task<string> CreateAlarmAsync(string title, string description, System.DateTime timeInit, System.DateTime timeEnd, int alarmMinutes = 30);
    }
}
