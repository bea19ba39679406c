/*
 * Bindable promotion, mapped from the Promo DTO by DealerMapper and back by PromoMapper. Three
 * computed strings phrase the discount or the price at different lengths, and TitleToTitleCase
 * gives a heading in title case.
 */
using System;
using ZalreRen.ViewModels;
using ZalreRen.Helpers;
using ZalreRen.Resources;

namespace ZalreRen.Models
{
    public class PromoModel : BaseViewModel
    {
		public string Discount { get; set; }
		public DateTime EndDate { get; set; }
		public string DealerId { get; set; }
		public string Id { get; set; }
		public string Price { get; set; }
		public DateTime StartDate { get; set; }
		public string Text { get; set; }
		public string Title { get; set; }
		public string Type { get; set; }
		public string IconSrc { get; set; }
		public string PhoneDealer { get; set; }
		bool _isSelected;
		public bool IsSelected { 
			get { return _isSelected;}
			set
			{
				// Unlike the other selection flags, this one notifies on every set, even when the
				// value is unchanged.
				_isSelected = value;
				OnPropertyChanged(nameof(IsSelected));
			}
		}


		public string PriceOrDiscountSimple
		{
			get
			{
				// Discount wins over Price whenever it is non-empty, and with neither the result
				// is empty; the two longer variants use the same order.
				if (!String.IsNullOrEmpty(Discount))
				{
					return Discount;
				}
				else if (!String.IsNullOrEmpty(Price))
				{
					return Price;
				}

				return String.Empty;
			}
		}

		public string PriceOrDiscountMedium
		{
			get
			{
				if (!String.IsNullOrEmpty(Discount))
				{
					return "Descuento: " + Discount;
				}
				else if (!String.IsNullOrEmpty(Price))
				{
					return "Oferta: " + Price;
				}

				return String.Empty;
			}
		}

		public string PriceOrDiscountMax
		{
			get
			{
				if (!String.IsNullOrEmpty(Discount))
				{
					return "Disfrute de un " + Discount + " de descuento";
				}
				else if (!String.IsNullOrEmpty(Price))
				{
					return "Disfrute de la oferta: " + Price;
				}

				return String.Empty;
			}
		}

		public string TitleToTitleCase
		{
			get
			{
				try
				{
					// Any exception, such as a null Title failing in ToLower, falls back to the
					// raw Title.
					return Title.ToTitleCase(ZalreRen.Helpers.TitleCase.All);
				}
				catch (Exception)
				{
					return Title;
				}
			}
		}
	}
}
