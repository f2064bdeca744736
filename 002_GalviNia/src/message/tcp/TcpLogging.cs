/*
 * Carries one remote log entry: device and MAC identity, file date, request id, source and
 * category masks, the text and a name. LogAsText renders these into a single readable line, and
 * getCoreResponse passes the owning header to CoreLogging.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.action;
using GalviNia.action.core;
using GalviNia.action.gateway;
using GalviNia.core;
using GalviNia.gateway;
using GalviNia.logger;
using TorneLor.utility;
using GalviNia.message.status;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		public class TcpLogging : TcpMessage
		{
						
			[IEncoder(Order = 6)]
			private int? categoryMask;

			[IEncoder(Order = 7)]
			private string data;
			
			/// <summary>
			/// Order runs deviceID 1, macAddress 2, fileDate 3, requestID 4, sourceMask 5,
			/// categoryMask 6, data 7, name 8, unlike the alphabetical declaration order.
			/// </summary>
			[IEncoder(Order = 1)]
			private int? deviceID;

			[IEncoder(Order = 3)]
			private DateTime? fileDate;
			
			[IEncoder(Order = 2)]
			private int? macAddress;

			[IEncoder(Order = 8)]
			private string name;
			
			[IEncoder(Order = 4)]
			private int? requestID;
			
			[IEncoder(Order = 5)]
			private int? sourceMask;
			
			public virtual string LogAsText {
				get{
					AStringBuilder logBuilder = new AStringBuilder();
					
					// With no categoryMask, the line is labelled ERROR by default.
					int category = (int) GalviNia.logger.LogCategory.ERROR;
					
					if(categoryMask != null){
						category = (int) categoryMask;
					}
					
					// The date is formatted by DateUtility and written only when present; a
					// missing name or data is shown as ?.
					if(fileDate != null){
						logBuilder.Append(DateUtility.formatDateTime((DateTime) fileDate)).Append(" ");
					}
					
					logBuilder.Append("(");
					
					if(name == null){
						logBuilder.Append("?");
					}else{
						logBuilder.Append(name);
					}
					
					logBuilder.Append(") ");
					
					// categoryMask is compared as a whole value, so a number equal to none of the
					// four cases adds no label and leaves two spaces between the parts.
					switch(category){
						case (int) GalviNia.logger.LogCategory.DEBUG:
							logBuilder.Append("DEBUG");
							break;
						case (int) GalviNia.logger.LogCategory.INFO:
							// INFO gets a trailing space so every label is five characters wide.
							logBuilder.Append("INFO ");
							break;
						case (int) GalviNia.logger.LogCategory.ERROR:
							logBuilder.Append("ERROR");
							break;
						case (int) GalviNia.logger.LogCategory.DUMMY:
							logBuilder.Append("DUMMY");
							break;
					}
					
					logBuilder.Append(" ");
					
					if(data == null){
						logBuilder.Append("?");
					}else{
						logBuilder.Append(data);
					}
					
					// Example: no date, name x, no categoryMask and no data give (x) ERROR ?.
					return logBuilder.ToString();
				}
			}
			
			public virtual int? DeviceID {
				get{ return deviceID; }
				
				set{
					this.deviceID = value;
				}
			}
			
			public virtual DateTime? FileDate {
				get{ return fileDate; }
				
				set{
					this.fileDate = value;
				}
			}
			
			public virtual int? RequestID {
				get{ return requestID; }
				
				set{
					this.requestID = value;
				}
			}
			
			public virtual int? SourceMask {
				get{ return sourceMask; }
				
				set{
					this.sourceMask = value;
				}
			}
			
			public virtual int? CategoryMask {
				get{ return categoryMask; }
				
				set{
					this.categoryMask = value;
				}
			}
			
			public virtual string Data {
				get{ return data; }
				
				set{
					this.data = value;
				}
			}
					
			public override int? OperationID 
			{
				get{ return LOGGING; }
			}
			
			public virtual string Name {
				get{ return name; }
				
				set{
					this.name = value;
				}
			}

			public virtual int? MacAddress {
				get{ return macAddress; }
				
				set{
					this.macAddress = value;
				}
			}

			/// <summary>
			/// Gets the core response to this message.
			/// </summary>
			/// <returns>The core response.</returns>
			/// <param name="instance">Gateway instance.</param>
			public override IResponse getCoreResponse(CoreInstance instance){
				// header is the back-reference that TcpHeader.Message assigns when this message is
				// placed in a header.
				return new CoreLogging(instance, header);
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
