/*
 * Bundles retrieved messages of three kinds, TCP, binary and SMS headers, each as a list with its
 * own count, plus an active mask and a file name. Counts and lists are linked by name through
 * SizeOf and Loop, and the Order numbers place each count directly before its list. hasBinMessages
 * reports whether any binary headers are present.
 */
using System;
using System.Collections.Generic;
using GalviNia.encode.annotation;
using GalviNia.action;
using GalviNia.core;
using GalviNia.message.bin;
using GalviNia.message.factory;
using GalviNia.message.sms;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		public class TcpRetrieveMessage : TcpMessage
		{
			
			[IEncoder(Order = 1)]
			private int? activeMask;

			/// <summary>
			/// SizeOf names listBinMessages, and that list's Loop names this field back; the same
			/// pairing holds for the TCP and SMS counts.
			/// </summary>
			[IEncoder(Order = 5, SizeOf = "listBinMessages")]
			private int? binMessageCount;
			
			[IEncoder(Order = 2)]
			private string fileName;
					
			[IEncoder(Order = 6)]
			[ICollectionEncoder(Loop="binMessageCount", Value = typeof(BinHeader))]
			private List<BinHeader> listBinMessages;

			[ICollectionEncoder(Loop="smsMessageCount", Value = typeof(SmsHeader))]
			[IEncoder(Order = 8)]
			private List<SmsHeader> listSmsMessages;
			
			/// <summary>
			/// Orders 3 and 4 make tcpMessageCount and this list the first pair, followed by binary
			/// at 5 and 6 and SMS at 7 and 8.
			/// </summary>
			[IEncoder(Order = 4)]
			[ICollectionEncoder(Loop="tcpMessageCount", Value = typeof(TcpHeader))]
			private List<TcpHeader> listTcpMessages;

			[IEncoder(Order = 7, SizeOf = "listSmsMessages")]
			private int? smsMessageCount;
			
			[IEncoder(Order = 3, SizeOf = "listTcpMessages")]
			private int? tcpMessageCount;
			
			public virtual int? ActiveMask {
				get{ return activeMask; }
				
				set{
					this.activeMask = value;
				}
			}
			
			public virtual string FileName {
				get{ return fileName; }
				
				set{
					this.fileName = value;
				}
			}
					
			public override int? OperationID 
			{
				get{ return RETRIEVE_MESSAGE; }
			}

			public virtual List<TcpHeader> ListTcpMessages {
				get{ return listTcpMessages; }

				set{
					this.listTcpMessages = value;
				}
			}

			public virtual List<BinHeader> ListBinMessages {
				get{ return listBinMessages; }

				set{
					this.listBinMessages = value;
				}
			}

			/// <summary>
			/// The count setters and list setters are independent, so assigning a list does not
			/// change its count.
			/// </summary>
			public virtual int? TcpMessageCount {
				get{ return tcpMessageCount; }

				set{
					this.tcpMessageCount = value;
				}
			}
			
			
			public virtual int? BinMessageCount {
				get{ return binMessageCount; }
				
				set{
					this.binMessageCount = value;
				}
			}
			
			
			public virtual int? SmsMessageCount {
				get{ return smsMessageCount; }
				
				set{
					this.smsMessageCount = value;
				}
			}
			
			public virtual List<SmsHeader> ListSmsMessages {
				get{ return listSmsMessages; }
				
				set{
					this.listSmsMessages = value;
				}
			}
			
			public virtual bool hasBinMessages(){
				// False for both a null list and an empty one; binMessageCount is not consulted.
				return (listBinMessages != null && listBinMessages.Count > 0);
			}
						
			/// <summary>
			/// Gets the core response to this message.
			/// </summary>
			/// <returns>The core response.</returns>
			/// <param name="instance">Gateway instance.</param>
			public override IResponse getCoreResponse(CoreInstance instance){
				throw new NotSupportedException("Not supported yet.");
			}
			
			/// <summary>
			/// Gets the application response to this message.
			/// </summary>
			/// <returns>The application response.</returns>
			/// <param name="instance">Application instance.</param>
			public override IResponse getApplicationResponse(ApplicationInstance instance){
				throw new NotSupportedException("Not supported yet.");
			}
		}
	
}
