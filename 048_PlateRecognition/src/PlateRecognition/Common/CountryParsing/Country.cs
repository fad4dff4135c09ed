using System;
using Localization;


namespace PlateRecognition.Common.CountryParsing 
{
    /// <summary>
    /// Страна
    /// </summary>    
    [Serializable]
    public class Country
    {
        /// <summary>
        /// Номер страны (без учета головной)
        /// </summary>
        public int CountryHeadNumber;

        /// <summary>
        /// Конструктор класса <see cref="Country"/>
        /// </summary>
        /// <param name="id">Идентификатор страны</param>
        /// <param name="name">Страны</param>
        public Country(string id, string name)
        {
            // Id and Name are fixed at construction; the head name, country name, number and path
            // are settable and stay at their defaults until assigned.
            _id = id;
            _name = name;
        }

        /// <summary>
        /// Идентификатор страны
        /// </summary>
        private readonly string _id;

        /// <summary>
        /// Идентификатор страны
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// Имя страны
        /// </summary>
        private readonly string _name;
        /// <summary>
        /// Имя страны
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Имя головной страны
        /// </summary>
        public string CountryHeadName { get; set; }

        /// <summary>
        /// Имя страны
        /// </summary>
        public string CountryName { get; set; }

        /// <summary>
        /// Номер страны (с учетом головной)
        /// </summary>
        public int CountryNumber { get; set; }

        /// <summary>
        /// Has no description of its own; nothing in this class sets it.
        /// </summary>
        public string FullPath { get; set; }        
    }
   
}
