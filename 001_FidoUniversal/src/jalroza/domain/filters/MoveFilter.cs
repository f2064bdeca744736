/*
 * Holds the criteria for a move: source items as a numeric list filter or as a single value
 * filter, an optional destination ID, two dates and last-modifier filters. Each constructor leaves
 * listSourceID and sourceID non-null, so callers can query them without null checks. Only the
 * source form a constructor receives is marked as set. ToString writes the destination and both
 * source filters on CRLF-ended lines.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FidoUniversal.jalroza.domain.filters
{
    public class MoveFilter
    {                
        public ValueListNumericFilter listSourceID { get; set; }
        public ValueFilter          sourceID { get; set; }        
        public int?                 destinationID { get; set; }
        
        
        /// <summary>
        /// No constructor sets these, so both dates hold DateTime.MinValue unless assigned.
        /// </summary>
        public DateTime oldDate { get; set; }        
        public DateTime newDate { get; set; }                
        
        public ValueFilter lastModifierUsername       { get; set;}
        public ValueFilter lastModifiedDateTime       { get; set;}

        public MoveFilter() 
        {
            this.listSourceID = new ValueListNumericFilter();
            this.sourceID    = new ValueFilter();
        }

        /// <summary>
        /// sourceID stays an unset filter here, so isFilterSet on it is false.
        /// </summary>
        public MoveFilter(List<int?> listSourceID, int? destinationID) 
        {
            this.listSourceID = new ValueListNumericFilter(listSourceID);
            this.sourceID = new ValueFilter();
            this.destinationID = destinationID;
        }

        /// <summary>
        /// sourceID is marked set even when null is passed; for 7, the boxed int makes
        /// getItemID().asInteger() return 7.
        /// </summary>
        public MoveFilter(int? sourceID, int? destinationID)
        {
            this.listSourceID = new ValueListNumericFilter();
            this.sourceID    = new ValueFilter(sourceID);
            this.destinationID = destinationID;
        }                    
                
        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            
            output.Append("DestinationID=").Append(this.destinationID).Append("\r\n");            
            output.Append("ListSourceID"   ).Append(this.listSourceID.ToString()).Append("\r\n");            
            output.Append("SourceID"   ).Append(this.sourceID).Append("\r\n");            
            return output.ToString();
        }


        public ValueFilter getItemID() 
        {
            return this.sourceID;
        }

        public ValueFilter getListItemID() 
        { 
            return null;
        }

    }


}
