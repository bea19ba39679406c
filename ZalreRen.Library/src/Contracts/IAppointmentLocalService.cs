/*
 * Two calls that remove locally kept Dms and booking appointment info.
 */
namespace ZalreRen.Library.Contracts
{
    public interface IAppointmentLocalService
    {
        void RemoveAppointmentDmsLocalInfo();
        void RemoveAppointmentBookingLocalInfo();
    }
}
