/*
 * Base for actions that send a request: subclasses implement the two-argument putRequest, and the
 * public putRequest calls it with the instance's Ethernet bridge and logger.
 */
namespace GalviNia.action
{
	using System.Collections.Generic;

	using Logger = GalviNia.logger.Logger;
	using ServiceBridge = GalviNia.service.ServiceBridge;

	public abstract class ActionRequest<I, T, H> : Action<I, T, H>, IRequest where I : GalviNia.service.ClientInstance<T, H, I> where T : GalviNia.service.ServiceCommunication<H, I, T> where H : GalviNia.service.ServiceContext
	{
		protected ActionRequest(I instance) : base(instance)
		{
		}

		protected internal abstract void putRequest(ServiceBridge io, Logger logger);

		public virtual void putRequest()
		{
			putRequest(Ethernet, Logger);
		}

		/// <summary>
		/// Returns null unless a subclass overrides it.
		/// </summary>
		public virtual IList<IRequest> ListRequests
		{
			get
			{
				return null;
			}
		}
	}
}
