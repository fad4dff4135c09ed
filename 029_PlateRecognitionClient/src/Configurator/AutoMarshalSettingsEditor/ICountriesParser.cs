using System.Collections.Generic;
using PlateRecognition.Common.CountryParsing;

namespace PlateRecognition.Client.Configurator.AutoMarshalSettingsEditor
{
    /// <summary>The countries and plate templates that the server's engine reads (written from its implementer and caller).</summary>
    public interface ICountriesParser
    {
        List<Country> GetAllCountries { get; }

        byte[] GetTemplateBytes(string countryCode, string templateCode);

        List<Stencil> GetTemplatesForCountry(Country country);
    }
}
