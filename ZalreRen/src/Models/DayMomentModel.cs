using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    /// <summary>
    /// A part of the day (for example morning or afternoon) the customer can pick for an
    /// appointment. Only IsSelected notifies, and only when it really changes.
    /// </summary>
    public class DayMomentModel : BaseViewModel
    {
        private bool _isSelected;

        public string Code { get; set; }

        public string Name { get; set; }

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
