/*
 * Bridges the untyped BaseFormat contract to typed decoders and encoders. Each untyped override
 * casts or forwards to its typed abstract counterpart and catches any exception. With the
 * exception flag clear, a failure quietly yields default(T) or null. With the flag set, the error
 * is logged and passed to LoggingException.throwException along with the text or value, the format
 * type, the property and the class. It also offers helpers that map a property's DeviceType to a
 * fixed-width binary integer layout.
 */
using GalviNia.logger;
using System;

namespace GalviNia.encode.format{
	public abstract class BaseFormat<T> : BaseFormat
	{
		/// <summary>
		/// Set once at construction; the parameterless constructor leaves it false, so failures are
		/// swallowed.
		/// </summary>
		readonly bool exception;
		
		protected BaseFormat()
			: this(false)
		{
		}

		protected BaseFormat(bool exception)
		{
			this.exception = exception;
		}

		public abstract T decodeText(string text);

		public abstract string encodeValue(T value);
		
		public abstract T decodeBytes(byte[] text, Property property);

		public abstract byte[] encodeBytes(T value, Property property);

		/// <summary>
		/// Here property and clazz only feed the error message; decoding itself uses the text
		/// alone.
		/// </summary>
		public override object decode(string text, Property property, Type clazz)
		{
			try
			{
				return decodeText(text);
			}
			catch (Exception ex)
			{
	            if (exception) {
					LoggingException.exception(ex);
					LoggingException.throwException("UNABLE TO DECODE \"{0}\" TEXT USING DECODER {1}"+" FOR PROPERTY \"{2}\" IN CLASS {3}", text, GetType().FullName, property.ToString(), clazz.FullName);
				}
				// For a nullable T such as bool? this is null, the same result a format may give
				// for empty input.
				return default(T);
			}
		}

		public override string encode(object value, Property property, Type clazz)
		{
			try
			{
				// A value of the wrong runtime type makes this cast throw, and the catch below
				// treats that like any encoding failure.
				return encodeValue((T) value);
			}
			catch (Exception ex)
			{
                if (exception) {
					LoggingException.exception(ex);
					LoggingException.throwException("UNABLE TO ENCODE \"{0}\" TEXT USING ENCODER {1}"+" FOR PROPERTY \"{2}\" IN CLASS {3}", value, GetType().FullName, property.ToString(), clazz.FullName);
				}
				return null;
			}
		}
		
		public override object decodeBytes(byte[] text, Property property, Type clazz)
		{
			try
			{
				// The two-argument call binds to the typed abstract overload, not back to this
				// method, so there is no recursion.
				return decodeBytes(text, property);
			}
			catch (Exception ex)
			{
	            if (exception) {
					LoggingException.exception(ex);
					LoggingException.throwException("UNABLE TO DECODE \"{0}\" BYTES USING DECODER {1}"+" FOR PROPERTY \"{2}\" IN CLASS {3}", text, GetType().FullName, property.ToString(), clazz.FullName);
				}
				return default(T);
			}
		}

		public override byte[] encodeBytes(object value, Property property, Type clazz)
		{
			try
			{
				return encodeBytes((T)value, property);
			}
			catch (Exception ex)
			{
                if (exception) {
					LoggingException.exception(ex);
					LoggingException.throwException("UNABLE TO ENCODE \"{0}\" BYTES USING ENCODER {1}"+" FOR PROPERTY \"{2}\" IN CLASS {3}", value, GetType().FullName, property.ToString(), clazz.FullName);
				}
				return null;
			}
		}
		
		/// <summary>
		/// Reads the leading bytes as the type named by property.DeviceType using BitConverter in
		/// the machine's byte order; the array must hold at least that type's width, and a type
		/// with no case returns null.
		/// </summary>
		public Object ConvertFromBytes(byte[] text, Property property)
		{
			Object result = null;
			switch(property.DeviceType){
			case IDeviceType.CHAR_TYPE:
			case IDeviceType.UCHAR_TYPE:
			case IDeviceType.INT8_TYPE:
			case IDeviceType.UINT8_TYPE:
			case IDeviceType.BYTE_TYPE:
				// All one-byte types return the raw byte boxed as byte, whatever their signedness.
				result = text[0];
				break;
			case IDeviceType.INT_TYPE:
				result = BitConverter.ToInt16(text, 0);
				break;
			case IDeviceType.UINT_TYPE:
				result = BitConverter.ToUInt16(text, 0);
				break;
			case IDeviceType.LONG24_TYPE:
				byte[] ui1 = new byte[4];
				// Sign-extends the 24-bit value by presetting the fourth byte to 0xFF when bit 7
				// of the third byte is set: {0x00,0x00,0x80} becomes {0x00,0x00,0x80,0xFF}, which
				// reads as -8388608 on a little-endian machine.
				if((text[2] & 0x80) != 0){
					ui1[0] = 0xFF;
					ui1[1] = 0xFF;
					ui1[2] = 0xFF;
					ui1[3] = 0xFF;
				}
				Array.Copy(text, 0, ui1, 0, 3);
				result = BitConverter.ToInt32(ui1, 0);
				break;
			case IDeviceType.LONG_TYPE:
				result = BitConverter.ToInt32(text, 0);
				break;
			case IDeviceType.ULONG_TYPE:
				result = BitConverter.ToUInt32(text, 0);
				break;
			case IDeviceType.LONGLONG_TYPE:
				result = BitConverter.ToInt64(text, 0);
				break;
			case IDeviceType.ULONGLONG_TYPE:
				result = BitConverter.ToUInt64(text, 0);
				break;
			case IDeviceType.DOUBLE_TYPE:
				result = BitConverter.ToDouble(text, 0);
				break;
			case IDeviceType.FLOAT_TYPE:
				// Reads the four bytes as a float.
				result = BitConverter.ToSingle(text, 0);
				break;
			}
			return (result);
		}
		
		/// <summary>
		/// Writes number in the width of property.DeviceType and returns the bytes little-endian on
		/// any machine, because big-endian output is reversed at the end; DOUBLE and FLOAT have no
		/// case here.
		/// </summary>
		public byte[] ConvertToBytes(long? number, Property property)
		{
			byte[] result = null;
			switch(property.DeviceType){
			case IDeviceType.CHAR_TYPE:
			case IDeviceType.UCHAR_TYPE:
			case IDeviceType.INT8_TYPE:
			case IDeviceType.UINT8_TYPE:
			case IDeviceType.BYTE_TYPE:
				result = new byte [1];
				// Convert.ToByte throws OverflowException for values outside 0..255.
				result[0] = Convert.ToByte(number);
				break;
			case IDeviceType.INT_TYPE:
				// The cast to short keeps only the low 16 bits, so 70000 becomes 4464;
				// number.Value throws if number is null.
				result = BitConverter.GetBytes(Convert.ToInt16((short)number.Value));
				break;
			case IDeviceType.UINT_TYPE:
				result = BitConverter.GetBytes(Convert.ToUInt16((ushort)number.Value));
				break;
			case IDeviceType.LONG24_TYPE:
				// Keeps the three low-order bytes of the 32-bit value, so 0x123456 gives
				// {0x56,0x34,0x12} on little-endian; values outside the int range make
				// Convert.ToInt32 throw.
				result = BitConverter.GetBytes(Convert.ToInt32(number));
				var ui1 = new byte[3];
				if(BitConverter.IsLittleEndian==false){
					Array.Copy(result, 1, ui1, 0, 3);
				}else{
					Array.Copy(result, 0, ui1, 0, 3);
				}
				result = ui1;
				break;
			case IDeviceType.LONG_TYPE:
				result = BitConverter.GetBytes(Convert.ToInt32(number));
				break;
			case IDeviceType.ULONG_TYPE:
				result = BitConverter.GetBytes(Convert.ToUInt32(number));
				break;
			case IDeviceType.LONGLONG_TYPE:
				result = BitConverter.GetBytes(number.Value);
				break;
			case IDeviceType.ULONGLONG_TYPE:
				result = BitConverter.GetBytes(number.Value);
				break;
			}
			if(BitConverter.IsLittleEndian==false){
				Array.Reverse(result);
			}
			return (result);
		}
	}
}
