/*
 * Bridges an application link that speaks bin messages with a gateway link that speaks TCP
 * messages, supplying the four take and put hooks that HeaderMediator queues and routes through.
 * Bin headers from the application go to the gateway wrapped in a TCP transport envelope. On the
 * way back, only TCP messages with operation ID 302 are unwrapped to their bin header.
 */
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.tcp;

namespace GalviNia.mediator
{
	public class ApplicationGatewayMediator : HeaderMediator<BinHeader, BinMessage>
	{
		/// <summary>
		/// Mediates application and gateway with message streaming.
		/// </summary>
		public ApplicationGatewayMediator(EthernetBridge application, EthernetBridge gateway, Logger logger) : base(application, gateway, logger)
		{
		}

		protected internal override BinHeader takeSourceMessage(EthernetBridge application)
		{
			return application.takeBinMessage<BinMessage>(null);
		}


		protected internal override BinHeader takeDestinationMessage(EthernetBridge gateway)
		{
			TcpHeader tcpHeader = gateway.takeTcpMessage<TcpMessage>(null);
			BinHeader header = null;
			if (tcpHeader != null)
			{
				// Any other operation leaves header null, which the mediator's reader loop skips
				// instead of queuing.
				if (tcpHeader.hasOperationID(302))
				{
					header = tcpHeader.getContent<TcpTransportMessage>().getContent<BinHeader>();
				}
			}
			return header;
		}

		protected internal override bool putSourceMessage(EthernetBridge application, BinHeader response)
		{
			return application.putBinMessage(response);
		}

		protected internal override bool putDestinationMessage(EthernetBridge gateway, BinHeader response)
		{
			TcpTransportMessage tcpTransportMessage = new TcpTransportMessage();
			tcpTransportMessage.FormatID = 1;
			tcpTransportMessage.Message = response;

			TcpHeader tcpHeader = gateway.newTcpRequest(response.MessageType, tcpTransportMessage);
			return gateway.putTcpMessage(tcpHeader);
		}
	}

}
