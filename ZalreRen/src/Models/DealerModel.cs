using System.Text;
using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    /// <summary>
    /// A dealer as the screens show it. DealerViewModel copies new values into the bound
    /// instance, so the shown fields (Name, Phone, DistanceToDealer, IsFavorite, IsSelected) raise
    /// PropertyChanged when they really change.
    /// </summary>
    public class DealerModel : BaseViewModel
    {
        private string _name;
        private string _phone;
        private double _distance;
        private string _distanceToDealer;
        private bool _isFavorite;
        private bool _isSelected;

        public string Id { get; set; }

        public string Code { get; set; }

        public string Kvps { get; set; }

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

        public string Phone
        {
            get { return _phone; }
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    OnPropertyChanged(nameof(Phone));
                    OnPropertyChanged(nameof(PhoneWithSpaces));
                }
            }
        }

        /// <summary>
        /// Phone without its own spaces, regrouped in threes, e.g. "912345678" gives
        /// "912 345 678". Null or empty stays as it is.
        /// </summary>
        public string PhoneWithSpaces
        {
            get
            {
                if (string.IsNullOrEmpty(_phone))
                    return _phone;

                var digits = _phone.Replace(" ", string.Empty);
                var grouped = new StringBuilder();
                for (var i = 0; i < digits.Length; i++)
                {
                    if (i > 0 && i % 3 == 0)
                        grouped.Append(' ');
                    grouped.Append(digits[i]);
                }
                return grouped.ToString();
            }
        }

        public AddressModel Address { get; set; }

        public bool DmsRecommended { get; set; }

        /// <summary>
        /// Kilometres from the user, used to sort. Setting it also writes DistanceToDealer, the
        /// text the dealer lists bind, in the form DealerViewModel uses ("a 12.35 km").
        /// </summary>
        public double Distance
        {
            get { return _distance; }
            set
            {
                _distance = value;
                DistanceToDealer = $"a {value} km";
            }
        }

        public string DistanceToDealer
        {
            get { return _distanceToDealer; }
            set
            {
                if (_distanceToDealer != value)
                {
                    _distanceToDealer = value;
                    OnPropertyChanged(nameof(DistanceToDealer));
                }
            }
        }

        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                if (_isFavorite != value)
                {
                    _isFavorite = value;
                    OnPropertyChanged(nameof(IsFavorite));
                }
            }
        }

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

        public DealerScheduleModel Schedule { get; set; }

        public CustomerManagerModel CustomerManager { get; set; }
    }
}
