/*
 * Static converters from library DTOs to the app's models. The simple code/name DTOs become
 * assessor, intervention and day-moment models. The appointment-information mapper reuses those
 * converters on its lists. The dealer, promo and card-service mappers copy fields, turn Unix times
 * into DateTime and build icon paths.
 */
using System;
using System.Linq;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using ZalreRen.Resources;

namespace ZalreRen.Mappers
{
    public class DealerMapper
    {
        public static AssessorModel MapAssessorDto(Assessor dto) => new AssessorModel
        {
            Code = dto.Code,
            Name = dto.Name
        };

        public static InterventionModel MapInterventionDto(Intervention dto) => new InterventionModel
        {
            Code = dto.Code,
            Name = dto.Name
        };

        public static DayMomentModel MapDayMomentDto(DayMoment dto) => new DayMomentModel
        {
            Code = dto.Code,
            Name = dto.Name
        };

        public static DealerAppointmentInformationModel MapDealerAppointmentInformationDto(DealerAppointmentInformation dto) => new DealerAppointmentInformationModel
        {
            Assessors = dto.Assesors.Select(MapAssessorDto).ToList(),
            DmsAvailable = dto.DmsAvailable,
			Interventions = dto.Interventions.Select(MapInterventionDto).ToList(),
            DayMoments = dto.DayMoments?.Select(MapDayMomentDto).ToList()
        };

        public static DealerModel MapDealerModel(Dealer dealer) => new DealerModel
        {
            Address = new AddressModel()
            {
                Address = dealer.Address.TheAddress,
                City = dealer.Address.City,
                Country = dealer.Address.Country,
                Latitude = dealer.Address.Latitude,
                Longitude = dealer.Address.Longitude,
                Province = dealer.Address.Province,
                ZipCode = dealer.Address.ZipCode
            },
            Code = dealer.Code,
            Id = dealer.Id,
            Kvps = dealer.Kvps,
            Name = dealer.Name,
            Phone = dealer.Phone,
            DmsRecommended = dealer.DmsRecommended
		};

		public static PromoModel MapDealerPromosModel(Promo p) => new PromoModel
		{
			Discount = p.Discount,
			EndDate = DateTimeUtils.FromUnixTime(p.EndDate),
			Id = p.Id,
			Price = p.Price,
			StartDate = DateTimeUtils.FromUnixTime(p.StartDate),
			Text = p.Text,
			Title = p.Title,
			Type = p.Type,
			IconSrc = "dealer_promo_happyservice",
            IsSelected = p.Title.ToLower() == "happy service" || p.Title.ToLower() == "oferta happy service",
		};

		public static CardServiceModel MapDealerCardServicesModel(CardService cs) => new CardServiceModel
        {
            CardId = cs.CardId,
            Description = cs.Description,
            IconSrc = ImageStore.ProfileMediaBaseUrl + cs.IconSrc,
            Name = cs.Name,
            Price = cs.Price,
            ServiceId = cs.ServiceId,
            Type = cs.Type,
        };
    }
}
