/*
 * Holds default country and language codes; Clone returns a new instance with both strings copied
 * over.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
	public class LanguageSettings
	{
		public string DefaultCountryCode { get; set; }

		public string DefaultLanguageCode { get; set; }

		public LanguageSettings Clone()
		{
			var clone = new LanguageSettings
			{
				DefaultCountryCode = DefaultCountryCode,
				DefaultLanguageCode = DefaultLanguageCode
			};

			return clone;
		}
	}
}
