/*
 * Answers country and template queries from a dictionary of countries, each mapping template codes
 * to stencils.
 */
using System.Collections.Generic;
using System.Linq;
using PlateRecognition.Common.CountryParsing;

namespace PlateRecognition.Client.Configurator.AutoMarshalSettingsEditor
{
    public class ClientCountryParser : ICountriesParser
    {
        public ClientCountryParser(
            Dictionary<Country, Dictionary<string, Stencil>> availiableCountries)
        {
            _availableCountries = availiableCountries;
        }

        /// <summary>
        /// Each call returns a new list of the dictionary keys.
        /// </summary>
        public List<Country> GetAllCountries => _availableCountries.Keys.ToList();

        public byte[] GetTemplateBytes(string countryCode, string templateCode)
        {
            return null;
        }

        public List<Stencil> GetTemplatesForCountry(Country country)
        {
            // An unknown country yields an empty list rather than null.
            if (_availableCountries.TryGetValue(country, out var templates))
            {
                return templates.Values.ToList();
            }

            return new List<Stencil>();
        }

        private readonly Dictionary<Country, Dictionary<string, Stencil>> _availableCountries;
    }
}
