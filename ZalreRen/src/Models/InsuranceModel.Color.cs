using ZalreRen.ViewModels;
using Xamarin.Forms;

namespace ZalreRen.Models
{
    public partial class InsuranceModel : BaseViewModel
    {
        private Color _color;

        /// <summary>
        /// Background of the insurance tile; the selection commands switch it between the red
        /// highlight and Transparent, so it raises PropertyChanged when it really changes.
        /// </summary>
        public Color Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    OnPropertyChanged(nameof(Color));
                }
            }
        }

        /// <summary>
        /// Starts unselected.
        /// </summary>
        public InsuranceModel(string name, Color color) : this(name, color, false)
        {
        }
    }
}
