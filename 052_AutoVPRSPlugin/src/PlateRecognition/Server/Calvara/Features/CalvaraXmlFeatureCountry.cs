using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AutoVPRSPlugin;

// A country of the engine's templates configuration (PluginCmnTemplatesCfg.xml), missing from the repository and
// written from its callers: the country, its head country, the engine feature and module that read its plates,
// and its plate templates.
namespace PlateRecognition.Server.Calvara.Features.FeatureXml
{
    public class CalvaraXmlFeatureCountry
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("number")]
        public int Number { get; set; }

        [XmlAttribute("head")]
        public string HeadName { get; set; }

        [XmlAttribute("headNumber")]
        public int HeadNumber { get; set; } = -1;

        [XmlAttribute("feature")]
        public int FeatureId { get; set; }

        [XmlAttribute("dll")]
        public string DllName { get; set; }

        [XmlElement("template")]
        public List<int> Templates { get; set; } = new List<int>();

        public CalvaraCountry ToCountry() => new CalvaraCountry
        {
            CountryName = Name,
            CountryNumber = Number,
            CountryHeadName = HeadName,
            CountryHeadNumber = HeadNumber,
            FeatureId = FeatureId,
            DllName = DllName,
            Templates = Templates.Select(t => new CalvaraAutoTemplate { TemplateNumber = t }).ToList(),
        };
    }
}
