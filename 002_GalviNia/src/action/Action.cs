/*
 * Base for client-side actions. It wraps one client instance and reaches that instance's logger,
 * Ethernet bridge, service and service context through it. The typed service and context getters
 * cast the instance's service, or that service's context, to the type asked for. putRegistration
 * connects to the core host and sends a registration request carrying an account and a state. When
 * the reply holds an account ID, it copies the assigned ID, host and port back into the account.
 * The leaveOpen flag decides whether the connection is ended there or left open for the caller.
 */
namespace GalviNia.action
{
	using System;

	using Account = GalviNia.account.Account;
	using ApplicationContext = GalviNia.application.ApplicationContext;
	using ApplicationInstance = GalviNia.application.ApplicationInstance;
	using ApplicationService = GalviNia.application.ApplicationService;
	using CoreContext = GalviNia.core.CoreContext;
	using CoreInstance = GalviNia.core.CoreInstance;
	using CoreService = GalviNia.core.CoreService;
	using GatewayContext = GalviNia.gateway.GatewayContext;
	using GatewayInstance = GalviNia.gateway.GatewayInstance<GalviNia.io.DeviceConnector, GalviNia.gateway.GatewayContext>;
	using GatewayService = GalviNia.gateway.GatewayService<GalviNia.io.DeviceConnector, GalviNia.gateway.GatewayContext>;
	using EthernetBridge = GalviNia.io.ethernet.EthernetBridge;
	using Logger = GalviNia.logger.Logger;
	using TcpHeader = GalviNia.message.tcp.TcpHeader;
	using TcpRegistration = GalviNia.message.tcp.TcpRegistration;
	using ServiceBridge = GalviNia.service.ServiceBridge;
	using ServiceContext = GalviNia.service.ServiceContext;

	public abstract class Action<I, T, H> where I : GalviNia.service.ClientInstance<T, H, I> where T : GalviNia.service.ServiceCommunication<H, I, T> where H : GalviNia.service.ServiceContext
	{
		/// <summary>
		/// The client instance that every getter reads from; when it is null, the service and
		/// context getters return null.
		/// </summary>
		private readonly I instance;
		public Action(I instance)
		{
			this.instance = instance;
		}
		protected internal virtual Logger Logger
		{
			get
			{
				return instance.Logger;
			}
		}
		protected internal virtual ServiceContext Context
		{
			get
			{
				return getContext<ServiceContext>(typeof(ServiceContext));
			}
		}
		protected internal virtual ApplicationContext ApplicationContext
		{
			get
			{
				return getContext<ApplicationContext>(typeof(ApplicationContext));
			}
		}
		protected internal virtual CoreContext CoreContext
		{
			get
			{
				return getContext<CoreContext>(typeof(CoreContext));
			}
		}
		protected internal virtual GatewayContext GatewayContext
		{
			get
			{
				return getContext<GatewayContext>(typeof(GatewayContext));
			}
		}
		protected internal virtual ApplicationService ApplicationService
		{
			get
			{
				return getService<ApplicationService, ApplicationContext, ApplicationInstance>(typeof(ApplicationService));
			}
		}
		protected internal virtual CoreService CoreService
		{
			get
			{
				return getService<CoreService, CoreContext, CoreInstance>(typeof(CoreService));
			}
		}
		protected internal virtual GatewayService GatewayService
		{
			get
			{
				return getService<GatewayService, GatewayContext, GatewayInstance>(typeof(GalviNia.gateway.GatewayService<,>));
			}
		}
		public virtual I Instance
		{
			get
			{
				return instance;
			}
		}
		public virtual ServiceBridge Ethernet
		{
			get
			{
				return instance.Ethernet;
			}
		}

		/// <summary>
		/// Casts the instance's service with as, so a service of another type, or a missing
		/// instance, yields null rather than an exception.
		/// </summary>
		protected internal virtual S getService<S, C, N>(Type serviceClass) where S : GalviNia.service.ServiceCommunication<C, N, S> where C : ServiceContext where N : GalviNia.service.ClientInstance<S, C, N>
		{
			S result;
			result = default(S);
			if (instance != null)
			{
				result = (object)instance.Service as S;
			}
			return result;
		}
		/// <summary>
		/// Follows the same pattern for the service's context: a context that is not of type C
		/// gives null.
		/// </summary>
		protected internal virtual C getContext<C>(Type contextClass) where C : ServiceContext
		{
			C result;
			result = default(C);
			if (instance != null)
			{
				result = (object)instance.Service.Context as C;
			}
			return result;
		}

		protected internal virtual bool putExitRequest()
		{
			Logger logger = Logger;
			var result = Ethernet.putExitRequest();
			if (!result)
			{
				logger.error("UNABLE TO PUT \"EXIT\" REQUEST..");
			}
			return result;

		}

		/// <summary>
		/// Registers and then ends the session, because leaveOpen is false.
		/// </summary>
		protected internal virtual bool putRegistration(Account account, int? state)
		{
			return putRegistration(account, state, false);
		}

		/// <summary>
		/// Connects to the core at ServiceContext.CoreHostname and CorePort and sends the
		/// registration as request type 1. The result is true only if the reply succeeded, carried
		/// a registration and that registration held an account ID. With leaveOpen false, the exit
		/// request is sent (only after a successful connect) and the bridge is closed even if
		/// connect failed. With leaveOpen true both steps are skipped, so the caller owns the open
		/// connection.
		/// </summary>
		protected internal virtual bool putRegistration(Account account, int? state, bool leaveOpen)
		{
			EthernetBridge io = Ethernet;
			var result = io.connect(ServiceContext.CoreHostname, ServiceContext.CorePort);
			if (result)
			{
				result = false;
				var body = new TcpRegistration {StateID = state, Account = account};

				var tcpreq = io.newTcpRequest(1, body);

				TcpHeader tcpresp = io.putTcpRequest<TcpRegistration>(tcpreq, typeof(TcpRegistration));
				if (tcpresp != null && tcpresp.ResponseSuccess)
				{
					var reg = tcpresp.getContent<TcpRegistration>();
					if (reg != null)
					{
						int? accountoid = reg.Account.AccountID;
						// A reply with no account ID leaves the account untouched and returns false.
						if (accountoid != null)
						{
							account.AccountID = accountoid.Value;
							account.Hostname = reg.Account.Hostname;
							account.Port = reg.Account.Port;
						}
						result = accountoid != null;
					}
				}

				if (!leaveOpen)
				{
					putExitRequest();
				}
			}
			if (!leaveOpen)
			{
				io.close();
			}
			return result;
		}
	}
}
