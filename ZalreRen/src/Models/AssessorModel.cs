using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    /// <summary>
    /// A workshop advisor the customer can pick for an appointment. Only IsSelected notifies, and
    /// only when it really changes.
    /// </summary>
    public class AssessorModel : BaseViewModel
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
