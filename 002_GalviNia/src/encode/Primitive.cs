/*
 * A Property for a bare value with no backing field. Its name and type both come from the wrapped
 * class, and its base order is -1.
 */
using System;
using TorneLor.utility;

namespace GalviNia.encode
{

	public class Primitive : Property
	{
		public Primitive(Type clazz) : base(clazz, null, -1)
		{
		}

		public override string PropertyName
		{
			get
			{
				return ClassType.Name;
			}
		}

		public override Type Type
		{
			get
			{
				// Returns the wrapped value type, ClassType.
				return ClassType;
			}
		}

		public override bool PrimitiveType
		{
			get
			{
				return true;
			}
		}


	}

}
