/*
 * Bindable insurance option with a name, a color and a selection flag; IsSelected raises a
 * notification only when its value actually changes.
 */
using ZalreRen.ViewModels;
using Xamarin.Forms;

namespace ZalreRen.Models
{
	public partial class InsuranceModel : BaseViewModel
	{
		private bool _isSelected;
		#region Public Properties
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
		#endregion


		public InsuranceModel(string name, Color color, bool selected)
		{
			Name = name;
			Color = color;
			// Writing the field directly sets the starting state without raising a notification.
			_isSelected = selected;
		}

	}
}
