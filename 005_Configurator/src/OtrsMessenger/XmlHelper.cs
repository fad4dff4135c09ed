/*
 * Parses OTRS ticket XML. TicketDescription.Load reads the ticket's ID and number, then builds a
 * TicketArticle for every Article element and keeps them sorted by ArticleId.
 */
namespace Configurator.OtrsMessenger
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class TicketArticle
    {
        public int ArticleId;
        public long Age;

        public string Body;

        public string From; // Кто отправил

        public string CustomerUserId; //от кого

        public string Changed { get; private set; } //когда

        public TicketArticle(XmlNode node)
        {
            // Each field needs its child element: a missing one makes SelectSingleNode return null
            // and the constructor throw. Non-numeric ArticleID or Age text fails in Parse.
            ArticleId = int.Parse(node.SelectSingleNode("ArticleID").InnerText);

            Age = long.Parse(node.SelectSingleNode("Age").InnerText);

            Body = node.SelectSingleNode("Body").InnerText;
            From = node.SelectSingleNode("From").InnerText;
            CustomerUserId = node.SelectSingleNode("CustomerUserID").InnerText;

            Changed = node.SelectSingleNode("Changed").InnerText;
        }
    }

    public class TicketDescription
    {
        public readonly List<TicketArticle> Articles = new List<TicketArticle>();
        public int TicketId;

        public long TicketNumber; //заявка

        public void Load(XmlDocument document)
        {
            TicketId = Int32.Parse(XmlHelper.GetUniqueValueFromXml(document, "TicketID"));
            TicketNumber = Int64.Parse(XmlHelper.GetUniqueValueFromXml(document, "TicketNumber"));

            ReadArticles(document);
        }

        private void ReadArticles(XmlDocument document)
        {
            // Matches Article elements anywhere in the document; Articles is not cleared, so a
            // second Load appends to the existing list.
            foreach (XmlNode node in document.GetElementsByTagName("Article"))
            {
                var article = new TicketArticle(node);
                Articles.Add(article);
            }

            // Sorts ascending by ID; for example 12, 7, 9 becomes 7, 9, 12.
            Articles.Sort((t1, t2) => t1.ArticleId.CompareTo(t2.ArticleId));
        }
    }

    public static class XmlHelper
    {
        /// <summary>
        /// Returns the text of the first element with this tag anywhere in the document; later
        /// matches are ignored.
        /// </summary>
        public static string GetUniqueValueFromXml(XmlDocument document, string tagName)
        {
            var nodeList = document.GetElementsByTagName(tagName);
            return nodeList[0].InnerText;
        }
    }
}
