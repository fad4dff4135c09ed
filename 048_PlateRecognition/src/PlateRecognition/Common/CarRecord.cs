/*
 * A serializable car entry holding plate, model, colour, owner name parts, groups and free text,
 * with plate comparison that ignores whitespace and case; the export code finds records by
 * recognised plate text through Like.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlateRecognition.Common
{
    [Serializable]
    public class CarRecord : IEquatable<CarRecord>
    {
        public Guid Id { get; set; }
        public string LicensePlateNumber { get; set; }
        public string CarModel { get; set; }
        public string CarColor { get; set; }
        public string CarOwnerFirstName { get; set; }
        public string CarOwnerSecondName { get; set; }
        public string CarOwnerThirdName { get; set; }

        /// <summary>
        /// Группы, в которые входит машина
        /// </summary>
        public List<CarGroup> Groups { get; set; }

        /// <summary>
        /// Дополнительная информация
        /// </summary>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Each string starts empty and Groups starts as an empty list, so Like, the normaliser and
        /// group joining work on a fresh record; each instance gets a new random Id.
        /// </summary>
        public CarRecord()
        {
            Id = Guid.NewGuid();
            CarColor = String.Empty;
            CarOwnerSecondName = String.Empty;
            CarOwnerThirdName = String.Empty;
            LicensePlateNumber = String.Empty;
            CarModel = String.Empty;
            CarOwnerFirstName = String.Empty;
            Groups = new List<CarGroup>();
            AdditionalInfo = String.Empty;
        }

        /// <summary>
        /// Equality goes by plate through Like, not by Id as in CarGroup, so records with plates "A
        /// 123 BC" and "a123bc" are equal.
        /// </summary>
        public bool Equals(CarRecord other)
        {
            return other != null && Like(other.LicensePlateNumber);
        }

        /// <summary>
        /// Both sides drop whitespace and upper-case each char, then compare as sequences; the
        /// argument must not be null.
        /// </summary>
        public bool Like(string licensePlateNumber)
        {
            return LicensePlateNumber.Where(c => !Char.IsWhiteSpace(c)).Select(Char.ToUpperInvariant)
                .SequenceEqual(licensePlateNumber.Where(c => !Char.IsWhiteSpace(c)).Select(Char.ToUpperInvariant));
        }

        /// <summary>
        /// The normal form Like compares, e.g. " a12 3bc" gives "A123BC".
        /// </summary>
        public string GetLicensePlateNumberWithOutWhitespace()
        {
            return new string(LicensePlateNumber.ToCharArray().Where(c => !Char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
        }
    }
}
