/*
 * Keeps a file-storage index of measure calendar events for a device. The nested converter turns a
 * text row into an event through a HeaderConverter over BinHeader, and turns an event back into
 * text by wrapping it in a BinMeasureCalendar inside a BinHeader. The converter is handed to the
 * base together with the device, logger and name. getEvent searches the indexed entries for the
 * event whose measure key matches.
 */
using TorneLor.io;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;

namespace GalviNia.measure
{
    public class MeasureCalendarEventIndex : FileStorageIndex<BinMeasureCalendarEvent>
    {
        private class BinMeasureCalendarEventConverter : IFileConverter<BinHeader, BinMeasureCalendarEvent>
        {
            internal readonly HeaderConverter<BinMessage, BinHeader> CONVERTER = new HeaderConverter<BinMessage, BinHeader>(typeof(BinHeader));
            /// <summary>
            /// Any exception raised while parsing the row is swallowed, and the row then yields
            /// null.
            /// </summary>
            public virtual BinMeasureCalendarEvent convert(string text, int row)
            {
                BinMeasureCalendarEvent toReturn = null;
                try
                {
                    toReturn = CONVERTER.convert(text, row).getContent<BinMeasureCalendar>().Event;
                }
                catch (System.Exception)
                {
                }
                return toReturn;
            }
            public virtual string text(BinMeasureCalendarEvent @event)
            {
                BinMeasureCalendar block = new BinMeasureCalendar();
                block.Event = @event;
                BinHeader header = new BinHeader();
                header.Message = block;
                return CONVERTER.text(header);
            }
        }
        public MeasureCalendarEventIndex(int deviceID, Logger logger) : base(deviceID, logger, "Calendar", new BinMeasureCalendarEventConverter())
        {
        }
        /// <summary>
        /// deviceID must have a value, because .Value on a null int? throws
        /// InvalidOperationException.
        /// </summary>
        public override AFile getFileIndex(int? deviceID, string name)
        {
            return FileSystem.getTrackMeasureIndex(deviceID.Value, name);
        }
        /// <summary>
        /// Scans Keys in a linear pass and returns the first event whose key equals the given one
        /// on begin, end, page type and measure type. Entries with no event or no key are skipped,
        /// and a null key or no match returns null.
        /// </summary>
        public virtual BinMeasureCalendarEvent getEvent(BinMeasureKey key)
        {
            if (key == null)
            {
                return null;
            }
            BinMeasureCalendarEvent toReturn = null;
            foreach (BinMeasureCalendarEvent @event in Keys)
            {
                if (@event == null || @event.Key == null)
                {
                    continue;
                }
                BinMeasureKey mkey = @event.Key;
                if (mkey.BeginDateTime.Equals(key.BeginDateTime))
                {
                    if (mkey.EndDateTime.Equals(key.EndDateTime))
                    {
                        if (mkey.PageType.Equals(key.PageType))
                        {
                            if (mkey.MeasureType.Equals(key.MeasureType))
                            {
                                toReturn = @event;
                                break;
                            }
                        }
                    }
                }
            }
            return toReturn;
        }
    }

}
