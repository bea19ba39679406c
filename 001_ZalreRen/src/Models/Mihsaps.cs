using ZalreRen.ViewModels;
namespace ZalreRen.Models
{
	/// <summary>
	/// Code and description pair with no change notification.
	/// </summary>
	public class Mihsaps
    {
        public string Code
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
	}
}
