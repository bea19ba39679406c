using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    /// <summary>
    /// Postal address with its coordinates. Address, City and ZipCode are shown on screen and are
    /// overwritten in place when a dealer or customer is reloaded, so they raise PropertyChanged
    /// when they really change; the other fields stay silent.
    /// </summary>
    public class AddressModel : BaseViewModel
    {
        private string _address;
        private string _city;
        private string _zipCode;

        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged(nameof(Address));
                }
            }
        }

        public string City
        {
            get { return _city; }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged(nameof(City));
                }
            }
        }

        public string ZipCode
        {
            get { return _zipCode; }
            set
            {
                if (_zipCode != value)
                {
                    _zipCode = value;
                    OnPropertyChanged(nameof(ZipCode));
                }
            }
        }

        public string Country { get; set; }

        public string Province { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
