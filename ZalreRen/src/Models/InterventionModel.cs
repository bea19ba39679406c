/*
 * Code and name pair that DealerMapper fills from an Intervention DTO.
 */
namespace ZalreRen.Models
{
    public class InterventionModel
    {
        public string Code
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }
	}
}
