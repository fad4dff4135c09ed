/*
 * Maps an XML query name to a processor object and formats query outcomes as an XML string.
 * GetXmlQueryProcessor picks a processor class by exact name, and the base ProcessXmlQuery returns
 * a fixed success result. Subclasses may override it and NeedAuth. XmlQueryResult collects a name,
 * a status, a message and optional extra fields, and records its creation time in UTC. ToString
 * renders all of this as one result element behind an XML declaration.
 */
using Gardalor.NewArchive;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Gardalor.Config;
using Gardalor.Authentication;
using Gardalor.Archiving;
using Gardalor.NewConfig.Sync;
using Gardalor.Statistics;
using Gardalor.ClientServer.Watchdog;

namespace Gardalor.ClientServer.XmlProcessors
{
    [Serializable]
    public class XmlQueryProcessor
    {

        protected string queryName;

		#region Конструктор

        public XmlQueryProcessor(string queryName)
        {
            this.queryName = queryName;
        }

		#endregion


		#region Методы класса

		#region Статические методы

		/// <summary>
		/// Возвращает подходящий обработчик запроса указанного типа.
		/// </summary>
		/// <param name="queryName">Название запроса.</param>
		public static XmlQueryProcessor GetXmlQueryProcessor(IArchiveEventsReader archiveEventsReader, string queryName)
		{
			// Names are compared case-sensitively, and only the people counter processor receives
			// the archive events reader. An unknown name returns null, which callers have to
			// handle.
			if(queryName == "stub")
			{
				return new XmlQueryProcessor(queryName);
			}
			else if (queryName == "get_people_counters")
			{
				return new PeopleCountersQueryProcessor(archiveEventsReader, queryName);
			}
			else if (queryName == "check_client_version")
			{
				return new CheckClientVersionQueryProcessor(queryName);
			}
			else if (queryName == "check_is_update_available")
			{
				return new CheckIsUpdateAvailableQueryProcessor(queryName);
			}
			return null;
		}

		#endregion
	

		/// <summary>
		/// Включена ли проверка авторизации для выполнения запроса.
		/// </summary>
		public virtual bool NeedAuth
		{
			get
			{
				// The base class asks for no authorization check; subclasses may return true
				// instead.
				return false;
			}
		}

		/// <summary>
		/// Сделать запрос выборки из БД.
		/// </summary>
        public virtual XmlQueryResult ProcessXmlQuery(Object queryParams)
        {
    		// Ignores queryParams and always reports success, with the processor's query name and
    		// no extra fields.
    		XmlQueryResult result = new XmlQueryResult(queryName,
                                                        true,
                                                        "Request successfully done",
                                                        null);

	        return result;
        }


		#endregion

    }


    [Serializable]
    public class XmlQueryResult
    {

        #region Свойства класса

        private string queryName;
        public string QueryName
        {
            get { return queryName; }
            set { queryName = value; }
        }

        private bool isOk;
        public bool IsOk
        {
            get { return isOk; }
            set { isOk = value; }
        }

        private string msg;
        public string Msg
        {
            get { return msg; }
            set { msg = value; }
        }

        private Dictionary<string, string> additionalFields;
        public Dictionary<String, String> AdditionalFields
        {
            get { return additionalFields; }
            set { additionalFields = value; }
        }

        #endregion

        #region Данные класса

        /// <summary>
        /// Set in UTC when the result object is created, not when ToString runs.
        /// </summary>
        private DateTime queryTime = DateTime.UtcNow;

        #endregion

        #region Методы класса

        public XmlQueryResult(string queryName, 
                                bool isOk, 
                                string msg,
                                Dictionary<string, string> additionalFields)
        {
            this.queryName = queryName;
            this.isOk = isOk;
            this.msg = msg;
            this.additionalFields = additionalFields;
        }
        public void AddField(string key, string value)
        {
            // The dictionary is created on first use. Dictionary.Add throws ArgumentException on a
            // duplicate key, so each key can be added only once.
            if (additionalFields == null)
            {
                additionalFields = new Dictionary<string, string>();
            }

            additionalFields.Add(key, value);
        }

        public override string ToString()
        {
            XElement element = new XElement("result");
            // Times use day.month.year order, and query_time_local converts the stored UTC time to
            // the server's local zone. A null message yields an empty query_msg element.
            element.Add(new XElement("query_name", queryName),
                        new XElement("query_result", isOk ? "Ok" : "Error"),
                        new XElement("query_msg", msg),
                        new XElement("query_time", queryTime.ToString("dd.MM.yyyy HH:mm:ss")),
                        new XElement("query_time_local", queryTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss")));

            if (additionalFields != null)
            {
                foreach (KeyValuePair<string, string> kvPair in additionalFields)
                {
                    // Each key becomes an element name, so it must be a valid XML name, since
                    // XElement rejects other names with an exception.
                    element.Add(new XElement(kvPair.Key.ToString(), kvPair.Value.ToString()));
                }
            }

            // The declaration is prepended by hand because XElement.ToString does not emit one.
            string response = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + element.ToString();

            return response;
        }
        #endregion

    }
}
