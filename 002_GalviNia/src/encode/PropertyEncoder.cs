/*
 * Encodes a single scalar property with exactly one context call. A checksum attribute wins, then
 * a data-size attribute, and a property with neither goes to useProperty as an ordinary value.
 */
using GalviNia.encode.annotation;
using IPropertyEncoder = GalviNia.encode.annotation.IPropertyEncoder;

namespace GalviNia.encode
{
	public class PropertyEncoder : Encoder
	{
		public virtual IPropertyEncoder GetPropertyEncoder()
		{
			return Property.PropertyEncoder;
		}

		protected internal override void executeProcess(EncodingFactory factory, BaseContext context)
		{

			Property property = Property;
			IChecksumEncoder checksumEncoder = property.ChecksumEncoder;
			IDataSizeEncoder dataSizeEncoder = property.DataSizeEncoder;
			if (checksumEncoder == null && dataSizeEncoder == null)
			{
				context.useProperty(property);
			}
			else if (checksumEncoder != null)
			{
				context.useChecksum(property);
			}
			else
			{
				context.useDataSize(property);
			}

		}
	}
}
