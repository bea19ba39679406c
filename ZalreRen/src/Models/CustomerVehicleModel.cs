using System.IO;
using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    /// <summary>
    /// A customer's vehicle. It is also the base of VehicleDetailViewModel and
    /// CustomerVehicleViewModel, which edit the bound instance, so the fields a page shows and
    /// code changes afterwards (Name, ModelName, Plate, Vin, PhotoSrc, IsSelected) raise
    /// PropertyChanged when they really change.
    /// </summary>
    public class CustomerVehicleModel : BaseViewModel
    {
        private string _modelName;
        private string _name;
        private string _plate;
        private string _vin;
        private string _photoSrc;
        private bool _isSelected;

        public string Id { get; set; }

        public string ModelCode { get; set; }

        public string ModelName
        {
            get { return _modelName; }
            set
            {
                if (_modelName != value)
                {
                    _modelName = value;
                    OnPropertyChanged(nameof(ModelName));
                }
            }
        }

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

        public string Plate
        {
            get { return _plate; }
            set
            {
                if (_plate != value)
                {
                    _plate = value;
                    OnPropertyChanged(nameof(Plate));
                }
            }
        }

        public string Vin
        {
            get { return _vin; }
            set
            {
                if (_vin != value)
                {
                    _vin = value;
                    OnPropertyChanged(nameof(Vin));
                }
            }
        }

        /// <summary>
        /// A URL, a local file path or an image name; ImageSourceConverter turns any of them into
        /// an image.
        /// </summary>
        public string PhotoSrc
        {
            get { return _photoSrc; }
            set
            {
                if (_photoSrc != value)
                {
                    _photoSrc = value;
                    OnPropertyChanged(nameof(PhotoSrc));
                }
            }
        }

        /// <summary>
        /// A newly picked photo waiting to be uploaded; null when there is nothing to send.
        /// </summary>
        public Stream PhotoSrcStream { get; set; }

        /// <summary>
        /// True when PhotoSrc is the customer's own photo, false for the model's stock image.
        /// </summary>
        public bool PhotoCustom { get; set; }

        public bool IsFavorite { get; set; }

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
