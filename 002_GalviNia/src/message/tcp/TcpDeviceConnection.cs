/*
 * Models the TCP device connection message: connection details, scope and reply limits, state, and
 * nested gateway and device accounts, each marked with an Order number. DeviceBusy reads the
 * nested device's status. getCoreResponse hands the header that owns this message to a
 * CoreDeviceConnection.
 */
using System;
using GalviNia.account;
using GalviNia.message.common;
using GalviNia.action;
using GalviNia.action.core;
using GalviNia.core;
using GalviNia.encode.annotation;
using GalviNia.message.status;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		public class TcpDeviceConnection : TcpMessage
		{

			/// <summary>
			/// Connection, gateway and device are nested objects marked IClassEncoder; their Order
			/// values 1, 6 and 5 interleave with the plain fields at 2 to 4.
			/// </summary>
			[IClassEncoder]
			[IEncoder(Order = 1)]
			private DeviceConnection connection;
			
			[IEncoder(Order = 4)]
			private int? connectionState;
			
			[IClassEncoder]
			[IEncoder(Order = 6)]
			private DeviceAccount device;

			[IClassEncoder]
			[IEncoder(Order = 5)]
			private GatewayAccount gateway;
			
			[IEncoder(Order = 3)]
			private int? maxReplies;

			[IEncoder(Order = 2)]
			private int? scopeMask;
			
			public virtual bool DeviceBusy{
				get{
					// False unless a device is present and its Status has a value; then true if
					// either hasStatus(2) or hasStatus(4) holds, so a null device reads as not
					// busy.
					bool result = false;
					
					if(this.device != null){
						if(this.device.Status.HasValue){
							result =  this.device.hasStatus(2) ||
								this.device.hasStatus(4);
						}
					}
					
					return result;
				}
			}
			
			public override int? OperationID {
				get {
					return DEVICE_CONNECTION;	
				}
			}
			
			public virtual DeviceConnection Connection {
				get{ return connection; }
				
				set{
					this.connection = value;
				}
			}

			public virtual GatewayAccount Gateway {
				get{
					return this.gateway;
				}
				
				set{
					this.gateway = value;
				}
			}

			public virtual DeviceAccount Device {
				get{
					return this.device;
				}
				
				set{
					this.device = value;
				}
			}
			
			public virtual int? ConnectionState {
				get{ return connectionState; }
				
				set{
					this.connectionState = value;
				}
			}

			public virtual int? MaxReplies {
				get{ return maxReplies; }
				
				set{
					this.maxReplies = value;
				}
			}

			public virtual int? ScopeMask {
				get{ return scopeMask; }
				
				set{
					this.scopeMask = value;
				}
			}
					
			
			/// <summary>
			/// Gets the core response to this message.
			/// </summary>
			/// <returns>The core response.</returns>
			/// <param name="instance">Gateway instance.</param>
			public override IResponse getCoreResponse(CoreInstance instance){
				// header is the back-reference that TcpHeader.Message assigns when this message is
				// attached to a header.
				return new CoreDeviceConnection(instance, header);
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
