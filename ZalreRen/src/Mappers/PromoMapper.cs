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
		/// Dates are written as Unix time, as they are read. IconSrc, DealerId, PhoneDealer and
		/// IsSelected are not carried over.
		/// </summary>
		public static Promo MapPromoModelToPromoDto(PromoModel promoModel) => new Promo
		{
            Id = promoModel.Id,
            Discount = promoModel.Discount,
            StartDate = promoModel.StartDate.ToUnixTime(),
            EndDate = promoModel.EndDate.ToUnixTime(),
            Price = promoModel.Price,
            Text = promoModel.Text,
            Title = promoModel.Title,
            Type = promoModel.Type,
		};
	}
}
