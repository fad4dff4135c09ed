using System.Collections.Concurrent;
using System.Collections.Generic;
using PlateRecognition.Common;

namespace PlateRecognition.Server.Common
{	
	internal class Indexer //класс описывающий индексатор
	{		
		private readonly List<CarGroup> groups; //список групп
		private readonly List<CarRecord> records; //список записей
		/// <summary>
		/// Returns the held list itself, so callers can change its contents.
		/// </summary>
		public List<CarGroup> Groups { get { return this.groups; } } //доступ к списку групп
        public List<CarRecord> Records { get { return this.records; } } //доступ к списку записей

        /// <summary>
        /// Keeps the caller's list objects rather than copies, so changes made through either side
        /// are seen by both; null arguments are stored without checks.
        /// </summary>
        public Indexer(List<CarGroup> groups, List<CarRecord> records) //конструктор (список групп, список записей)
        {
            this.groups = groups; //инициализировать список
            this.records = records; //инициализировать список
        }
	}
}
