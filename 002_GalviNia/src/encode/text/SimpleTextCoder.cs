/*
 * Frames messages as "deviceID;operationID;fields...;crc" and dispatches on the operation ID: 0
 * goes to the contact-server coder and 1 to the synchronize-SIM coder. decode checks the frame and
 * its checksum before decoding the middle fields into container.Element. encode builds the frame
 * from container.Element, DeviceID and OperationID and appends a CRC16 over everything before it.
 * Detected problems are logged and end the call early, but decode sets DeviceID and OperationID
 * before the checksum test.
 */
using TorneLor.util;
using TorneLor.utility;
using GalviNia.crc;
using GalviNia.message.common;
using GalviNia.message.status;
using System;

namespace GalviNia.encode.text{
	public class SimpleTextCoder 
	{
		public const int MESSAGE_CONTACT_SERVER = 0;
		public const int MESSAGE_SYNCHRONIZE_SIM = 1;
    
		/// <summary>
		/// Both coders are created once in the constructor and reused for every message.
		/// </summary>
		readonly ContactServerCoder _coderCSC;
		readonly SynchronizeSimCoder _coderSSC;
		readonly logger.Logger logger;
		
		public SimpleTextCoder(logger.Logger logger)
		{
			_coderCSC = new ContactServerCoder();
			_coderSSC = new SynchronizeSimCoder();
			this.logger = logger;
		}
		
		public virtual void decode(CoderContainer<object> container)
		{
			var text = container.Text;
			logger.debug("DECODING TEXT {0} USING CLASS {1}", text, container.ContainerClass.Name);
			var tokens = StringUtility.splitText(text, ';');
			// Four tokens is the smallest valid frame: device ID, operation ID, one field and the
			// CRC.
			if (tokens == null || tokens.Length < 4)
			{
				logger.error("OBTAINED LESS THAN 4 VALUES. SKIPPING");
				return;
			}
			var deviceID = MathUtil.parseInteger(tokens[0]);
			var operationID = MathUtil.parseInteger(tokens[1]);
			if (!deviceID.HasValue || !operationID.HasValue)
			{
				logger.error("OBTAINED INVALID DEVICE ID OR OPERATION ID. SKIPPING");
				return;
			}
			container.DeviceID = deviceID;
			container.OperationID = operationID;
			var crcFromText = tokens[tokens.Length - 1];
			var crc = MathUtil.parseInteger(crcFromText);
			if (!crc.HasValue)
			{
				logger.error("OBTAINED INVALID CRC. SKIPPING");
				return;
			}
			// Drops only the CRC digits and keeps the separator before them, which matches the
			// text the encoder checksums; for "7;1;X;123" the checked text is "7;1;X;".
			var valueWithoutCRC = text.Substring(0, text.Length - crcFromText.Length);
			var calculatedCrc = calculateCrc(valueWithoutCRC);
			if (!calculatedCrc.Equals(crc))
			{
				logger.error("RECEIVED CRC {0} DOESN'T MATCH WITH CALCULATED CRC {1}. SKIPPING", crc, calculatedCrc);
				return;
			}
			// Nullable Equals is true only when operationID has a value equal to the constant, so
			// an ID other than 0 or 1 falls through both branches without setting Element or
			// logging.
			if (operationID.Equals(MESSAGE_CONTACT_SERVER))
			{
				var coder = _coderCSC;
				if (coder == null)
				{
					logger.error("NO CODER DEFINED FOR OPERATION ID {0}. SKIPPING", operationID);
					return;
				}
				// Strips the two ID tokens and the CRC token, leaving tokens.Length - 3 fields;
				// for "7;1;X;123" that is just ["X"].
				var textValues = new string[tokens.Length-3];
				Array.Copy(tokens, 2, textValues, 0, textValues.Length);
				object element = null;
				try
				{
					element = coder.decode(this.logger, textValues);
				}
				catch (Exception ex)
				{
					logger.error("EXCEPTION WHILE DECODING ELEMENT");
					logger.exception(ex);
				}
				// A null result from the coder, or a caught exception, leaves container.Element as
				// it was.
				if (element != null)
				{
					container.Element = element;
				}
				else
				{
					logger.error("DECODED ELEMENT IS NULL");
				}
			}
			if (operationID.Equals(MESSAGE_SYNCHRONIZE_SIM))
			{
				var coder = _coderSSC;
				if (coder == null)
				{
					logger.error("NO CODER DEFINED FOR OPERATION ID {0}. SKIPPING", operationID);
					return;
				}
				var textValues = new string[tokens.Length-3];
				Array.Copy(tokens, 2, textValues, 0, textValues.Length);
				object element = null;
				try
				{
					element = coder.decode(this.logger, textValues);
				}
				catch (Exception ex)
				{
					logger.error("EXCEPTION WHILE DECODING ELEMENT");
					logger.exception(ex);
				}
				if (element != null)
				{
					container.Element = element;
				}
				else
				{
					logger.error("DECODED ELEMENT IS NULL");
				}
			}
		}
		
		public virtual void encode(CoderContainer<object> container)
		{
			if (container.Element == null)
			{
				logger.error("TRYING TO ENCODE NULL ELEMENT. SKIPPING");
				return;
			}
			var element = container.Element;
			var deviceID = container.DeviceID;
			var operationID = container.OperationID;
			logger.debug("ENCODING OBJECT WITH CLASS {0} "+"WITH DEVICE ID {1} AND OPERATION ID {2}", element.GetType().Name, deviceID, operationID);
			if (operationID.Equals(MESSAGE_CONTACT_SERVER))
			{
				var coder = _coderCSC;
				if (coder != null)
				{
					string text = null;
					try
					{
						// An element of the wrong type fails this cast inside the try, so it is
						// logged and the method returns with Text unchanged.
						text = coder.encode(this.logger, (ContactServer)element);
					}
					catch (Exception ex)
					{
						logger.error("EXCEPTION WHILE ENCODING ELEMENT");
						logger.exception(ex);
					}
					if (text == null)
					{
						logger.error("OBTAINED NULL TEXT ENCODING ELEMENT. SKIPPING");
						return;
					}
					var sb = new AStringBuilder();
					sb.Append(deviceID).Append(";").Append(operationID).Append(";")
						.Append(text).Append(";");
					// Checksums exactly the text built so far, trailing separator included, which
					// is what decode recomputes after stripping the CRC digits.
					sb.Append(calculateCrcText(sb.ToString()));
					container.Text = sb.ToString();
				}
				else
				{
					logger.error("NO CODER DEFINED FOR OPERATION ID {0}", operationID);
				}
			}
			if (operationID.Equals(MESSAGE_SYNCHRONIZE_SIM))
			{
				var coder = _coderSSC;
				if (coder != null)
				{
					string text = null;
					try
					{
						text = coder.encode(this.logger, (StatusReport)element);
					}
					catch (Exception ex)
					{
						logger.error("EXCEPTION WHILE ENCODING ELEMENT");
						logger.exception(ex);
					}
					if (text == null)
					{
						logger.error("OBTAINED NULL TEXT ENCODING ELEMENT. SKIPPING");
						return;
					}
					var sb = new AStringBuilder();
					sb.Append(deviceID).Append(";").Append(operationID).Append(";")
						.Append(text).Append(";");
					sb.Append(calculateCrcText(sb.ToString()));
					container.Text = sb.ToString();
				}
				else
				{
					logger.error("NO CODER DEFINED FOR OPERATION ID {0}", operationID);
				}
			}
		}
		
		/// <summary>
		/// Keeps only the low 16 bits and writes them as decimal digits, which decode parses back
		/// with parseInteger.
		/// </summary>
		string calculateCrcText(string text)
		{
			var crc = calculateCrc(text);
			return (crc & 0xFFFF).ToString();
		}
		
		int? calculateCrc(string text)
		{
			var data = new CRC16();
			return data.calculate(text);
		}
	}
}
