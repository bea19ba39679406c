using System.Text.RegularExpressions;

namespace ZalreRen.Library.Validators
{
    ///<summary>VALIDA PLATE</summary>
	public class PlateValidator
	{
		/// <summary>
		/// Valida la longitud de la plate del coche
		/// </summary>
		/// <param name="plate">La plate.</param>
		/// <returns></returns>
		public static bool IsValidLength(string plate) 
			{ if (plate == null)return false;
			// Only the length is checked, so any seven characters pass here; the pattern is
			// checked separately by IsValidFormat.
			return plate.Length == 7;
		}
		
		/// <summary>
		/// Valida el formado de la plate del coche
		/// </summary>
		/// <param name="plate">The plate.</param>
		/// <returns></returns>
		public static bool IsValidFormat(string plate)
		{
			if (plate == null)return false;
			// A plate is accepted if it matches either pattern; null returns false instead of
			// letting Regex throw.
			return Regex.IsMatch(plate, _plateInputPattern) || Regex.IsMatch(plate, _plateInputPatternEU);
		}
		
		/// <summary>
		/// One or two letters, four digits, then up to two letters, e.g. "M1234AB" or "AB1234".
		/// </summary>
		static string _plateInputPattern = @"^(([a-zA-Z]{1,2})(\d{4})([a-zA-Z]{0,2}))$";
		///<summary>
		///FORMATO PLATE EUROPEA
		///</summary>
		static string _plateInputPatternEU = @"^(\d{4})([a-zA-Z]{3})$";
	}
}
