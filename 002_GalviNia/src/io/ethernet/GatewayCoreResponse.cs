/*
 * Pairs the TCP response returned by EthernetBridge.putCoreRequest with its optional statistics
 * message. It also unwraps a binary header carried in a TcpTransportMessage.
 */
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.tcp;


namespace GalviNia.io.ethernet {
	public class GatewayCoreResponse {
		private readonly TcpHeader response;

		private readonly TcpHeader statistics;




		protected internal GatewayCoreResponse(TcpHeader response, TcpHeader statistics) {
			this.response = response;
			this.statistics = statistics;


		}


		public virtual BinHeader BinHeader {


			get {
				BinHeader result = null;

				TcpMessage message = Message;

				if (message != null && (message is TcpTransportMessage)) {

					TcpTransportMessage msg = (TcpTransportMessage)message;

					// BinHeader stays null unless the message is a TcpTransportMessage and
					// hasFormat(1) holds.
					if (msg.hasFormat(1)) {

						result = (BinHeader)msg.Message;

					}

				}
				return result;

			}


		}




		public virtual TcpMessage Message { get {
				TcpMessage result = null;

				if(response != null)
				{
					result = response.Message;
				}


				return result;
			} }


		/// <summary>
		/// Unlike Message, these read response directly; putCoreRequest only constructs this type
		/// with a non-null response.
		/// </summary>
		public virtual bool ResponseStreaming { get {
				return response.ResponseStreaming;
			} }


		public virtual bool ResponseSuccess { get {
				return response.ResponseSuccess;
			} }


		public virtual TcpHeader Response { get {
				return response;
			} }


		public virtual TcpHeader Statistics { get {
				return statistics;
			} }


		public virtual bool hasStatistics()
		{
			return statistics != null;
		}


	}
}
