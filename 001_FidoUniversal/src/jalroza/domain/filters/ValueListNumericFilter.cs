/*
 * Specializes the value filter for lists of nullable ints, keeping the list in its own listValues
 * field while the inherited value stays null. Its methods hide the base ones rather than override
 * them, so they run only through a ValueListNumericFilter reference. Through a ValueFilter
 * reference, the base versions read the inherited value instead. setValue changes the list, and
 * setValueX also marks the filter set.
 */
using System;
using System.Text;
using TorneLor.utility;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace FidoUniversal.jalroza.domain.filters
{
    /*
    * 3 types of filter on item:
    *      => list numeric
    */
    public class ValueListNumericFilter : ValueFilter
    {
        protected List<int?> listValues      { get; set; }

        public ValueListNumericFilter()
        {
            // Starts with an empty list but unset, so asList returns null until setValueX runs.
            this.listValues = new List<int?>();
        }

        public ValueListNumericFilter(List<int?> listValues)
        {
            this.valueSet       = true;
            this.listValues = listValues;
        }

        public SortedSet<int?> asOrderSet() 
        {
            SortedSet<int?> result = null;
            if (valueSet)
            {
                // A new SortedSet is built on each call; it sorts and drops duplicates, so [3, 1,
                // 3] gives {1, 3}. A null list stored by a constructor or setValueX makes this
                // throw.
                result = new SortedSet<int?>(listValues);
            } 
            return result;

        }

        public List<int?> asList() 
        {
            List<int?> result = null;
            if (valueSet)
            {
                result = listValues;
            } 
            return result;
        }
        
        public Collection<int?> asCollection()
        {
            Collection<int?> result = null;
            if (valueSet)
            {
                result = new ObservableCollection<int?>(listValues);
            }              
            return result;
        }

        public void setValueX(List<int?> listValues) 
        {
            this.listValues = listValues;
            this.valueSet = true;
        }

        /// <summary>
        /// Only an exact Collection&lt;int?&gt; is copied. Any other value, including a
        /// List&lt;int?&gt; or null, leaves an empty list.
        /// </summary>
        public void setValue(object value)         
        {
            var listValues = new List<int?>();
            if (value != null && value.GetType() == typeof(Collection<int?>))
            {
                listValues.AddRange((Collection<int?>)value);
            }
            
            this.setValue(listValues);
        }

        public void setValue(List<int?> listValues)
        {       
            this.listValues = listValues;
        }

        public object getValue()
        {
            return this.listValues;
        }

        public void toString(StringBuilder output, String property)
        {
            if (valueSet)
            {
                output.Append(property);
                output.Append("IN( ").Append(this.listValues).Append(" )");
                output.Append("\r\n");
            }
        }
    }
}
