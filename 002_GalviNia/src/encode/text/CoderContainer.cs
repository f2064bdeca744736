/*
 * A plain holder for an element, its container type, device and operation IDs, and its text.
 */
using System;

namespace GalviNia.encode.text
{

	public class CoderContainer<O>
	{


		public virtual O Element {get; set;}

		public virtual Type ContainerClass {get; set;}

		public virtual int? DeviceID {get; set;}

		public virtual int? OperationID {get; set;}

		public virtual string Text {get; set;}
	}

}
