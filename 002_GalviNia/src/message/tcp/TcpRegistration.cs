/*
 * Registers an account over TCP with a state id, the account type id and the account itself, which
 * is decoded through AccountFactory using that type id. getCoreResponse passes the owning header
 * to CoreRegistration.
 */
using System;
using GalviNia.account;
using GalviNia.encode.annotation;
using GalviNia.logger;
using GalviNia.action;
using GalviNia.action.core;
using GalviNia.core;
using GalviNia.message.status;
using GalviNia.message.factory;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		public class TcpRegistration : TcpMessage
		{

			/// <summary>
			/// accountTypeID has Order 2 and this field has Order 3, so the key comes ahead of the
			/// account it selects.
			/// </summary>
			[IEncoder(Order = 3)]
			[IClassEncoder(FactoryKey = "accountTypeID", Factory = typeof(AccountFactory))]
			private Account account;
			
			[IEncoder(Order = 2)]
			private int? accountTypeID;

			[IEncoder(Order = 1)]
			private int? stateID;
			
			public virtual int? StateID {
				get{ return stateID; }
				
				set{
					this.stateID = value;
				}
			}
					
			public override int? OperationID 
			{
				get{ return REGISTRATION; }
			}
			
			public virtual Account Account {
				get{ return account; }
				
				set{
					this.account = value;
					
					// Keeps accountTypeID in step with the account; a null account leaves the old
					// type id, and a later AccountTypeID set can make the two differ.
					if(value != null){
						this.accountTypeID = value.AccountType;
					}
				}
			}
			
			public virtual int? AccountTypeID {
				get{ return accountTypeID; }
				
				set{
					this.accountTypeID = value;
				}
			}
			
			/// <summary>
			/// Gets the core response to this message.
			/// </summary>
			/// <returns>The core response.</returns>
			/// <param name="instance">Gateway instance.</param>
			public override IResponse getCoreResponse(CoreInstance instance){
				return new CoreRegistration(instance, header);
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
