/*
 * Selectable vehicle entry with an id and a model name; IsSelected raises a notification only when
 * its value changes, so a list can show the current choice.
 */
using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    public class VehicleModel : BaseViewModel
    {
        private bool _isSelected;

        public string Id { get; set; }

        public string ModelName { get; set; }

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
