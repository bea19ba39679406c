using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    /// <summary>
    /// A service from the dealer's card (Type "MOBILITY" or "PRESTIGE"). Base of
    /// CardServiceViewModel. Only IsSelected changes while shown, so only it raises
    /// PropertyChanged.
    /// </summary>
    public class CardServiceModel : BaseViewModel
    {
        private bool _isSelected;

        public string CardId { get; set; }

        public string ServiceId { get; set; }

        public string DealerId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string IconSrc { get; set; }

        public string Price { get; set; }

        public string Type { get; set; }

        public string PhoneDealer { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
    }
}
