using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    /// <summary>
    /// The dealer's customer manager. Only Name is shown, and it is overwritten in place when
    /// another dealer loads, so only Name raises PropertyChanged.
    /// </summary>
    public class CustomerManagerModel : BaseViewModel
    {
        private string _name;

        public string Id { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string Email { get; set; }

        /// <summary>
        /// Path relative to ImageStore.ProfileMediaBaseUrl.
        /// </summary>
        public string SrcPhoto { get; set; }
    }
}
