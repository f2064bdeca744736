/*
 * Maps a contact-server record to and from seven text fields in fixed order: date and time,
 * private address, public address, server phone, APN hostname, username and password. Fields past
 * the seventh are ignored on decode, and a missing date encodes as null.
 */
using GalviNia.message.common;
namespace GalviNia.encode.text{
	public class ContactServerCoder : BaseCoder<ContactServer>
	{
	
		public override ContactServer decode(logger.Logger logger, params string[] texts)
		{
			if (texts == null || texts.Length < 7)
			{
				logger.error("INVALID TEXT DECODING CONTACT SERVER");
				return null;
			}
			var cal = format.decodeText(texts[0]);
			return new ContactServer
			{
				ContactDateTime = cal.Value,
				PrivateAddress = texts[1],
				PublicAddress = texts[2],
				ServerPhone = texts[3],
				ApnHostname = texts[4],
				ApnUsername = texts[5],
				ApnPassword = texts[6],
			};
		}
	
		public override string encode(logger.Logger logger, ContactServer element)
		{
			if (element == null)
			{
				logger.error("ENCODING NULL CONTACT SERVER. SKIPPING");
				return null;
            }
			return encodeToText
			(
				element.ContactDateTime.HasValue ? format.encodeValue(element.ContactDateTime) : null,
				element.PrivateAddress,
				element.PublicAddress,
				element.ServerPhone,
				element.ApnHostname,
				element.ApnUsername,
				element.ApnPassword
			);
		}
	}
}
