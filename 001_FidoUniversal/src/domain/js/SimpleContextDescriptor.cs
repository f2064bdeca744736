/*
 * Pairs a context ID with a list of action IDs; the list is null until set.
 */
using System.Collections.Generic;

namespace FidoUniversal.domain.js
{
    public class SimpleContextDescriptor
    {
        public int ContextID { get; set; }
        public List<int> ListActions { get; set; }

    }
}
