/*
 * Pairs a point in time with a measure value item; the constructor sets both, and the read-write
 * properties can replace either later.
 */
using System;

namespace FidoUniversal.jalroza.domain
{
    public class DateMeasureValueItem
    {
        private DateTime itemDateTime;
        private IMeasureValueItem itemValue;

        public DateMeasureValueItem(DateTime dateTime, IMeasureValueItem value)
        {
            this.itemDateTime = dateTime;
            this.itemValue = value;
        }

        public DateTime ItemDateTime
        {
            get { return itemDateTime; }
            set { itemDateTime = value; }
        }

        public IMeasureValueItem ItemValue
        {
            get { return itemValue; }
            set { itemValue = value; }
        }
    }
}
