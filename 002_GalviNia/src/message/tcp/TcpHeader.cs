/*
 * Frames a TcpMessage with version, operation, request, account, type, size and checksum fields,
 * and picks the message class through TcpMessageFactory keyed by operationID. Assigning Message
 * keeps header and message tied: the header takes the message's operation id, and the message gets
 * a reference back to the header. Device and MAC identity are not carried by this header.
 */
using System;
using GalviNia.account;
using GalviNia.encode.annotation;
using GalviNia.crc;
using GalviNia.message.factory;

namespace GalviNia.message.tcp
{
		[IVariableEncoder(Name = "tcpHeader")]
		public class TcpHeader : Header<TcpMessage, TcpHeader>
		{
			private const int DEFAULT_VERSION = 1;
			
			[IEncoder(Order = 5)]
			private int? accountID;

			/// <summary>
			/// Marked with IChecksumEncoder using CRC32 and given the last Order, 9.
			/// </summary>
			[IEncoder(Order = 9)]
			[IChecksumEncoder(Algorithm = typeof(CRC32))]
			private int? crc;

			[IEncoder(Order = 8)]
			private int? dataSize;
					
			/// <summary>
			/// The factory key operationID has Order 2, so it comes before this field at Order 7.
			/// </summary>
			[IEncoder(Order = 7)]
			[IClassEncoder(FactoryKey = "operationID", Factory = typeof(TcpMessageFactory))]
			private TcpMessage message;
					
			[IEncoder(Order = 6)]
			private int? messageType;
			
			[IEncoder(Order = 2)]
			private int? operationID;

			[IEncoder(Order = 4)]
			private int? requestID;
			
			[IEncoder(Order = 1)]
			private int? version;
			
			public TcpHeader(){
				this.version = DEFAULT_VERSION;
			}
			
			public override TcpMessage GenericMessage {
				// Each read builds a new message object, and the same holds for ExitMessage.
				get{ return new TcpGenericMessage(); }
			}
			
			public override TcpMessage ExitMessage {
				get{ return new TcpExitMessage(); }
			}
			
			public override int? OperationID {
				get{ return operationID; }
				
				set{
					this.operationID = value;
				}
			}
			
			public override int? RequestID {
				get{ return requestID; }
				
				set{
					this.requestID = value;
				}
			}
			
			public virtual int? AccountID {
				get{ return accountID; }
				
				set{
					this.accountID = value;
				}
			}
			
			public override int? MessageType {
				get{ return messageType; }
				
				set{
					this.messageType = value;
				}
			}

			public virtual int? Crc {
				get{
					return this.crc;
				}
				
				set{
					this.crc = value;
				}
			}
			
			public override TcpMessage Message {
				get{
					return this.message;
				}
				
				set{
					this.message = value;
					
					// A null message clears the field but leaves operationID as it was.
					if(value != null){
						this.operationID = value.OperationID;
						value.header = this;
					}
				}
			}

			public virtual int? DataSize {
				get{ return dataSize; }
				
				set{
					this.dataSize = value;
				}
			}
			
			public override string HeaderType {
				get{ return "Elrarex-TcpHeader"; }
			}
					
			public override int? DeviceID {
				// Always null, and set does nothing, as with MacAddress.
				get{ return null; }
				
				set{
				}
			}

			public override int? MacAddress {
				get{ return null; }
				
				set{
				}
			}

			public virtual int? Version {
				get{ return version; }
				
				set{
					this.version = value;
				}
			}
		}
	
}
