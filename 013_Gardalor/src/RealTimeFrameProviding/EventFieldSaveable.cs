/*
 * Marks an event field for saving and carries an order number and an indexable flag. Both values
 * are set in the constructor and can still be changed afterwards through the properties.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// At most one of these may be placed on a field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field,
       AllowMultiple = false,
       Inherited = true)]
    public class EventFieldSaveable : Attribute
    {
        int order;
        bool isIndexable;
        public bool IsIndexable 
        {
            get 
            { 
                return isIndexable; 
            }
            set 
            { 
                isIndexable = value; 
            } 
        }
        public int Order 
        {
            get 
            {
                return order; 
            }
            set 
            { 
                order = value; 
            } 
        }
        
        public EventFieldSaveable(int orderNum, bool indexable )
        {
            order = orderNum;
            isIndexable = indexable;
        }
    }
}
