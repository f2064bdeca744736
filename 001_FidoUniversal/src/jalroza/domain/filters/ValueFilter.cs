/*
 * Wraps one optional filter value of any type plus a flag telling whether the filter was set. The
 * typed accessors return the stored value only when the flag is set and the runtime type matches
 * exactly, else null; asOrderSet falls back to copying asList. setValue replaces the value without
 * touching the flag, while the object constructor and setValueX also mark it set. toString writes
 * one line for a set filter, in an IN( ) form when the value reads as a collection.
 */
using TorneLor.util;
using TorneLor.utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace FidoUniversal.jalroza.domain.filters
{
    /*
    * 3 types of filter on item:
    *      => string
    *      => number
    *      => date
    */
    public class ValueFilter
    {
        /// <summary>
        /// Held as object; the accessors compare its exact runtime type, so a subclass such as
        /// ObservableCollection&lt;int?&gt; is not returned by asCollection.
        /// </summary>
        protected object                	value           { get; set; }
        /// <summary>
        /// False after the parameterless constructor; isFilterSet reports it and every typed
        /// accessor checks it first.
        /// </summary>
        protected bool                      valueSet        { get; set; }

                
        public ValueFilter()
        {
            this.valueSet = false;
            this.value    = null;            
        }

        /// <summary>
        /// Marks the filter set even for null, so isFilterSet is true while every typed accessor
        /// returns null.
        /// </summary>
        public ValueFilter(Object value) 
        {
            this.valueSet   = true;
            this.value      = value;
        }

        public string asString()
        {
            String result = null;
            // A filter set to null yields null here; the same holds for the other typed
            // accessors.
            if (valueSet && value?.GetType() == typeof(String))
            {
                result = (String)value;
            }
            return result;
        }

        public OrderSet<int?> asOrderSet()
        {
            OrderSet<int?> result = null;
            // An exact OrderSet<int?> is returned as the same instance. Otherwise a stored
            // List<int?> is copied into a new OrderSet through addAll, and any other type gives
            // null.
            if (valueSet && value?.GetType() == typeof(OrderSet<int?>))
            {
                result = (OrderSet<int?>)value;
            }
            else
            {
                var list = asList();
                if(list != null)
                {
                    result = new OrderSet<int?>();
                    result.addAll(list);              
                }
            }
            return result;
        }

        public List<int?> asList()
        {
            List<int?> result = null;
            if (valueSet && value?.GetType() == typeof(List<int?>))
            {
                result = (List<int?>)value;
            }
            return result;

        }

        public DateTime? asDate()
        {
            DateTime? result = null;
            if (valueSet && value?.GetType() == typeof(DateTime))
            {
                result = (DateTime)value;
            }
            return result;

        }        

        public Collection<int?> asCollection()
        {
            Collection<int?> result = null;
            if (valueSet && value?.GetType() == typeof(Collection<int?>))
            {
                result = (Collection<int?>)value;
            }
            return result;
        }

        public int? asInteger() 
        {
            int? result = null;
            if (valueSet) 
            {
                if (value?.GetType() == typeof(double?))            
                {
                    result = (int?)value;
                }
                else if (value?.GetType() == typeof(int))
                { 
                    result = (int?)value;
                }
            }
            return result;
        }

        public double? asDouble() 
        {
            double? result = null;
            if (valueSet) 
            {
                if (value?.GetType() == typeof(double))            
                {
                    result = (double?)value;
                }
                else if (value?.GetType() == typeof(int))
                { 
                    // An int is widened, so a stored 5 reads as 5.0.
                    result = ((int?)value == null) ? null : (double?)(int?)value;
                }
            }
            return result;
        }

        /// <summary>
        /// Use this rather than setValue when the filter must also count as set afterwards.
        /// </summary>
        public void setValueX(object value) 
        {
            setValue(value);
            this.valueSet = true;
        }

        /// <summary>
        /// Leaves valueSet unchanged, so on an unset filter the new value stays invisible to the
        /// typed accessors.
        /// </summary>
        public void setValue(object value)
        {
            if (value?.GetType() == typeof(Collection<>) && value.GetType() != typeof(List<>))
            {
                List<int?> temp = new List<int?>();
                temp.AddRange((Collection<int?>)value);
                value = temp;
            }

            this.value = value;
        }

        /// <summary>
        /// A double goes through MathUtil.toNull before being returned; any other value comes back
        /// as stored, whatever valueSet is.
        /// </summary>
        public object getValue()
        {
            var result = this.value;         
            if (result != null && result.GetType() == typeof(double))            
                result = MathUtil.toNull((double?)result);
            
            return result;
        }

        public string toString()
        {
            StringBuilder output = new StringBuilder();            
            this.toString(output, "THIS");
            return output.ToString();
        }

        /// <summary>
        /// Writes nothing when the filter is unset. For property THIS and a stored string, the line
        /// is THIS= followed by StringUtil.ToString of the value and CRLF.
        /// </summary>
        public void toString(StringBuilder output, String property)
        {
            if (valueSet)
            {
                output.Append(property);

                if (asCollection() == null)
                {
                    output.Append("=").Append(StringUtil.ToString(value));
                }
                else 
                {
                    output.Append("IN( ").Append(value).Append(" )");
                }

                output.Append("\r\n");
            }
        }

        public bool isFilterSet()
        {
            return this.valueSet;
        }        
    }
}
