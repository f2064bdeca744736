/*
 * Holds named filter parameters in one dictionary. Values and lists are stored under string keys,
 * replacing any earlier entry, and are read back typed; a missing or null entry gives the type's
 * default or a null list.
 */
using System;
using System.Collections.Generic;
namespace FidoUniversal.domain.Filters
{
    public class Filter
    {
        private Dictionary<string, Object> PARAMETERS = new Dictionary<string, Object>();
        public Filter()
        {
        }

        public void pushValue<V>(string key, V value)
        {
            PARAMETERS[key] = value;
        }

        public void pushCollection<V>(string key, List<V> colllection)
        {
            PARAMETERS[key] = colllection;
        }

        /// <summary>
        /// Nullable targets are converted to their underlying type, so a stored int 5 read as long?
        /// goes through Convert.ChangeType(5, typeof(long)) and comes back as 5L.
        /// </summary>
        public V getValue<V>(string key)
        {
            V value = default(V);
            if (PARAMETERS.ContainsKey(key) && PARAMETERS[key] != null)
                value = (V)Convert.ChangeType(PARAMETERS[key], Nullable.GetUnderlyingType(typeof(V)) ?? typeof( V));
            return value;
        }

        /// <summary>
        /// A stored List&lt;V&gt; of exactly that type passes through ChangeType as the same
        /// instance.
        /// </summary>
        public List<V> getCollection<V>(string key)
        {
            List<V> col = null;
            if (PARAMETERS.ContainsKey(key) && PARAMETERS[key] != null)
                col = (List<V>)Convert.ChangeType(PARAMETERS[key], typeof(List<V>));
            return col;
        }
    }
}
