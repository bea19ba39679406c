/*
 * Checks the plate, dealer e-mail, Unix-time, location and configuration rules of the libraries
 * through their static entry points. The location test swaps the shared Phone.Gps value and puts
 * it back afterwards. The "Phone" collection keeps xUnit from running these tests in parallel with
 * other tests that share that state.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DeviceStandIn;
using Essentials.Location.Models;
using Essentials.Location.Services;
using Kernel.Configuration;
using Xamarin.Essentials;
using Xunit;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Utils;
using ZalreRen.Library.Validators;

namespace ZalreRen.Tests.Library
{
    /// <summary>
    /// The rules of the three libraries that the jobs rest on.
    /// </summary>
    [Collection("Phone")]
    public class LibraryRulesTests
    {
        /// <summary>
        /// Format accepts four digits then three letters, one letter then four digits then two
        /// letters, or two letters then four digits. Six-character and five-digit forms fail, and
        /// null gives false instead of throwing.
        /// </summary>
        [Theory]
        [InlineData("1234BCD", true)]
        [InlineData("M1234AB", true)]
        [InlineData("AB1234", true)]
        [InlineData("1234BC", false)]
        [InlineData("12345AB", false)]
        [InlineData(null, false)]
        public void PlateValidator_accepts_spanish_and_european_plates_only(string plate, bool valid)
        {
            Assert.Equal(valid, PlateValidator.IsValidFormat(plate));
        }

        [Fact]
        public void PlateValidator_length_is_seven_characters()
        {
            // Length is checked apart from format: "AB1234" passes the format rule but fails here,
            // because only exactly seven characters count.
            Assert.True(PlateValidator.IsValidLength("1234BCD"));
            Assert.False(PlateValidator.IsValidLength("AB1234"));
            Assert.False(PlateValidator.IsValidLength(null));
        }

        [Fact]
        public void Workshop_email_is_found_by_exact_dealer_code_only()
        {
            // The lookup is case-sensitive: "0320Y" is found but "0320y" is not, and both a miss
            // and null give an empty string rather than an exception.
            Assert.Equal("service001@dealer001.example", DalvorixAppointmentUtils.getSOAEmail("31159"));
            Assert.Equal("service010@dealer010.example", DalvorixAppointmentUtils.getSOAEmail("0320Y"));
            Assert.Equal("", DalvorixAppointmentUtils.getSOAEmail("0320y"));
            Assert.Equal("", DalvorixAppointmentUtils.getSOAEmail(null));
        }

        [Fact]
        public void Unix_milliseconds_convert_both_ways()
        {
            // 86400000 ms is 24 × 3600 × 1000, exactly one day, so the result is 1970-01-02 UTC.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), 86400000L.FromUnixTime());
            // A value too large for DateTime yields default(DateTime) instead of an overflow
            // exception.
            Assert.Equal(default(DateTime), long.MaxValue.FromUnixTime());
            // The test expects an unspecified-kind date to convert as if it were UTC.
            Assert.Equal(86400000L, new DateTime(1970, 1, 2).ToUnixTime());
        }

        [Fact]
        public async Task Location_comes_from_the_gps_then_the_fallback_address_else_none()
        {
            var service = new LocationService();
            // The original fix is saved so the finally block can restore it for later tests.
            var gps = Phone.Gps;
            try
            {
                // With a GPS fix present, the result is marked Real and carries that position,
                // compared to four decimal places.
                Phone.Gps = new Position(41.3874, 2.1686);
                var real = await service.TryGetCurrentLocation(0, GeolocationAccuracy.Best, "");
                Assert.Equal(LocationResponseType.Real, real.ResponseType);
                Assert.Equal(41.3874, real.Location.Latitude, 4);

                // With no fix, the service falls back to the given address.
                Phone.Gps = null;
                var fallback = await service.TryGetCurrentLocation(0, GeolocationAccuracy.Lowest, TestPhone.KnownAddress);
                Assert.Equal(LocationResponseType.Fallback, fallback.ResponseType);
                Assert.NotNull(fallback.Location);

                // An address that cannot be resolved gives Error and no location rather than
                // throwing.
                var none = await service.TryGetCurrentLocation(0, GeolocationAccuracy.Lowest, "Calle que no existe 1, Nada");
                Assert.Equal(LocationResponseType.Error, none.ResponseType);
                Assert.Null(none.Location);
            }
            finally
            {
                Phone.Gps = gps;
            }
        }

        [Fact]
        public void Configuration_is_read_from_the_library_resource_of_its_environment()
        {
            var configuration = ConfigurationLoader.LoadConfiguration<PrestigeConfiguration>("Dev");
            Assert.StartsWith("http://127.0.0.1:", configuration.PrestigeBaseUrl);

            // The test expects loading "Pro" to fail with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => ConfigurationLoader.LoadConfiguration<PrestigeConfiguration>("Pro"));
        }
    }
}
