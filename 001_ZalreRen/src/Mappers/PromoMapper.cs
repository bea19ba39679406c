using System;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using ZalreRen.Resources;

namespace ZalreRen.Mappers
{
    public class PromoMapper
    {
        
		/// <summary>
		/// Dates are written as DateTime.Ticks. IconSrc, DealerId, PhoneDealer and IsSelected are
		/// not carried over.
		/// </summary>
		public static Promo MapPromoModelToPromoDto(PromoModel promoModel) => new Promo
		{
            Id = promoModel.Id,
            Discount = promoModel.Discount,
            StartDate = promoModel.StartDate.Ticks,
            EndDate = promoModel.EndDate.Ticks,
            Price = promoModel.Price,
            Text = promoModel.Text,
            Title = promoModel.Title,
            Type = promoModel.Type,
		};
	}
}
