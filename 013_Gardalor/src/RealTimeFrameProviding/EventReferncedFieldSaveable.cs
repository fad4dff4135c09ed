/*
 * Field attribute, allowed at most once per field, carrying a table name that is given at
 * construction and can be reassigned later.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class EventReferncedFieldSaveable : Attribute
	{
        private string tableName;
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
	
		public EventReferncedFieldSaveable(string tableName)
        {
            this.tableName = tableName;
        }
	}
}
