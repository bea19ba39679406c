using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    /// <summary>
    /// One answer of a preference poll (waiting time, channel, favourite drink). The poll pages
    /// show the image "ic_{IconName}" or "ic_{IconName}_selected" beside Label. Only IsSelected
    /// notifies, and only when it really changes.
    /// </summary>
    public class TasteModel : BaseViewModel
    {
        private bool _isSelected;

        public string IconName { get; set; }

        public string Label { get; set; }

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
