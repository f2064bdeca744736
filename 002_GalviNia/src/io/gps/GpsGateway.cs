/*
 * Holds a GPS device shell whose Open, open and close all report false, and whose listener list
 * keeps each listener at most once, plus a message type with optional coordinates.
 */
namespace GalviNia.io.gps
{
	using System.Collections.Generic;

	public class GpsDevice
	{
		private readonly IList<IGpsListener> listeners;

		public GpsDevice(string portname)
		{
			listeners = new List<IGpsListener>();
		}

		public virtual bool Open
		{
			get
			{
				return false;
			}
		}

		public virtual void addGpsListener(IGpsListener listener)
		{
			// Removing first keeps each listener at most once, so adding it again moves it to the
			// end.
			removeGpsListener(listener);
			listeners.Add(listener);
		}

		public virtual void removeGpsListener(IGpsListener listener)
		{
			listeners.Remove(listener);
		}

		public virtual bool open()
		{
			return false;
		}

		public virtual bool close()
		{
			return false;
		}
	}


	public class GpsMessage
	{
		public virtual double? Latitude { get; set; }

		public virtual double? Longitude { get; set; }
	}
}
