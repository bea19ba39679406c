/*
 * Selectable reason option with a code and an explanation; IsSelected and IsEntry each notify only
 * when their value actually changes, so setting the same value again stays silent.
 */
using ZalreRen.ViewModels;
namespace ZalreRen.Models
{
	public class ReasonModel : BaseViewModel
	{
		private bool _isSelected;
		private bool _isEntry;

		public string Reason { get; set; }

		public string Explanation { get; set; }

		public string Code { get; set; }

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

		public bool IsEntry
		{
			get { return _isEntry; }
			set
			{
				if (_isEntry != value)
				{
					_isEntry = value;
					OnPropertyChanged(nameof(IsEntry));
				}
			}
		}
	}
}
