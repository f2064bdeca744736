/*
 * Request contract exposing nested requests as a list plus a put action.
 */
namespace GalviNia.action
{
	using System.Collections.Generic;

	public interface IRequest
	{
		IList<IRequest> ListRequests { get; }

		void putRequest();
	}
}
