/*
 * Poll answer data with a selection flag that notifies only on real changes, plus three lists that
 * are each exposed as one comma-joined string for display.
 */
using System;
using System.Collections.Generic;
using ZalreRen.ViewModels;
namespace ZalreRen.Models
{
	public class PollModel : BaseViewModel
	{

		public string Response { get; set; }
		public string PhotoSrc { get; set; }
		bool _isSelected;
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

		public List<string> WaitingTime { get; set; }
		public List<string> PreferredChannel { get; set; }
		public List<string> FavoriteDrink { get; set; }

		public string WaitingTimeItems
		{
			get
			{
				string items = "";
				// Joins the items with ", ", e.g. ["5 min", "10 min"] gives "5 min, 10 min". An
				// empty list gives "" and a null list throws. An empty first element leaves items
				// blank, so ["", "a"] gives "a" with no separator.
				foreach (var item in WaitingTime)
				{
					if (items.Equals(""))
					{
						items = item;
					}
					else
					{
						items = items + ", " + item;
					}
				}
				return items;
			}
		}

		public string PreferredChannelItems
		{
			get
			{
				string items = "";
				// Joined the same way as WaitingTimeItems, with the same empty and null cases.
				foreach (var item in PreferredChannel)
				{
					if (items.Equals(""))
					{
						items = item;
					}
					else
					{
						items = items + ", " + item;
					}
				}
				return items;
			}
		}

		public string FavoriteDrinkItems
		{
			get
			{
				string items = "";
				// Joined the same way as WaitingTimeItems, with the same empty and null cases.
				foreach (var item in FavoriteDrink)
				{
					if (items.Equals(""))
					{
						items = item;
					}
					else
					{
						items = items + ", " + item;
					}
				}
				return items;
			}
		}
	}
}
