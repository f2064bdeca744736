using System;
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.logger;

namespace GalviNia {
	namespace message {
		/// <summary>
		/// Top class for all messages for this service.
		/// To inherit from this class is necessary to create
		/// a new package class (debug, or release), and specify
		/// the message classes that it will manage.
		/// 
		/// <para>
		/// When the content (M message) is set, messageType must be set too
		/// Use the property:
		/// <code>
		/// message.GenericMessageType = MessageType.OPERATION_REQUEST;
		/// </code>
		/// or another one 
		/// </para>
		/// </summary>
		public abstract class Header<M, H> where M : Message<H, M> where H : Header<M, H> {

			/// <summary>
			/// Message type field.
			/// Connected to MessageType. This value could be merged to become a set.
			/// </summary>
			public abstract int? MessageType { get; set; }



			/// <summary>
			/// Message request ID field.
			/// Every request sent to a device will be handled with an ID.
			/// This ID, must be provided to the answer.
			/// </summary>
			public abstract int? RequestID { get; set; }


			/// <summary>
			/// Device ID field. the ID of the device in a tree structure.
			/// The DeviceID is the ID of the parent node of the device.
			/// </summary>
			public abstract int? DeviceID { get; set; }

			/// <summary>
			/// Mac/Dev address to address the destination of the message
			/// </summary>
			public abstract int? MacAddress { get; set; }

			/// <summary>
			/// Generic message object
			/// </summary>
			public abstract M GenericMessage { get; }

			/// <summary>
			/// Exit metamessage object
			/// </summary>
			public abstract M ExitMessage { get; }

			/// <summary>
			/// Defines the message type that can be checked by Debug Package AND Release Package
			/// </summary>
			public abstract string HeaderType { get; }

			/// <summary>
			/// The operation on the device commanded by the user.
			/// </summary>
			public abstract int? OperationID { get; set; }

			/// <summary>
			/// A message that could be using different XML shares.
			/// </summary>
			public abstract M Message { get; set; }

			/// <summary>
			/// States that this messages means a closing response.
			/// No more response from the device with this ID.
			/// </summary>
			public virtual bool ResponseClosing {
				get {
					// Each Response* flag checks MessageType for equality with a single value:
					// streaming 2, closing 4, success 8, failure 16, exception 64. A combined
					// value such as 12 makes none of these flags true.
					return hasMessageType(4);
				}
			}

			/// <summary>
			/// States that this messages means a failure response.
			/// </summary>
			public virtual bool ResponseFailure {
				get {
					return hasMessageType(16);
				}
			}

			/// <summary>
			/// States that this messages means a success response.
			/// </summary>
			public virtual bool ResponseSuccess {
				get {
					return hasMessageType(8);
				}
			}

			/// <summary>
			/// States that this messages means a streaming response.
			/// </summary>
			public virtual bool ResponseStreaming {
				get {
					return hasMessageType(2);
				}
			}


			/// <summary>
			/// States that this messages means an exception response.
			/// </summary>
			public virtual bool ResponseException {
				get {
					return hasMessageType(64);
				}
			}

			/// <summary>
			/// Returns the base text containing the message.
			/// </summary>
			public virtual string MessageAsText {
				// Returns null when no encoder exists for the runtime header type. An incomplete
				// encoding yields the error marker instead of partial output.
				get {
					string text = null;
					EncodingFactory factory = new EncodingFactory();
					MessageEncoder messageEncoder = factory.getMessageEncoder(this.GetType(),null);
					if (messageEncoder != null) {
						// A new logger and context are built on every read, so repeated reads
						// never share encoding state.
						Logger logger = new Logger(4096, "EncoderContext");
						// Casting this to H relies on each concrete header being declared as its
						// own H type argument.
						EncodeContext<H,M> context = new EncodeContext<H,M>((H)this, logger);
						messageEncoder.execute(factory, context);
						if (context.Complete) {
							text = context.Output;
						} else {
							text = "*ERRORS ENCODING*";
						}
					}
					return text;
				}
			}

			/// <summary>
			/// Returns the message class type
			/// </summary>
			public virtual Type MessageClass {
				get {
					Type msgClass = null;
					if (Message != null) {
						msgClass = Message.GetType();
					}
					return msgClass;
				}
			}



			/// <summary>
			/// Sets the message type based on the M content set instance/class
			/// </summary>
			public virtual int? GenericMessageType {
				// Write-only. Message is replaced with GenericMessage before MessageType is
				// assigned, so the type always describes the new content.
				set {
					M metaMessage = GenericMessage;
					Message = metaMessage;
					MessageType = value;
				}
			}

			/// <summary>
			/// Obtains the content casting it  if the instance of the content object is equal to the class
			/// <code>
			/// FooContent content = message.getContent&lt;FooContent&gt;
			/// </code>
			/// </summary>
			/// <returns> the object casted </returns>
			public virtual C getContent<C>() where C : M {
				// Matches only the exact runtime type, so a subclass of C gives default(C). A null
				// Message throws inside the try, and the exception is logged before default(C) is
				// returned.
				M currentContent = Message;
				C cObj;
				cObj = default(C);
				try {
					if (typeof(C) == currentContent.GetType()) {
						cObj = (C) Convert.ChangeType(currentContent,typeof(C));
					} else {
						cObj = default(C);
					}

				} catch (Exception ex) {
					LoggingException.exception(ex);
					cObj = default(C);
				}
				return cObj;
			}

			/// <summary>
			/// Checks if the message comes from a stream
			/// </summary>
			public virtual bool hasOperationID(int? operationID) {
				// False if either the argument or OperationID is null.
				bool stream = false;
				if (operationID != null) {
					if (OperationID != null) {
						stream = this.OperationID.Equals(operationID);
					}
				}
				return stream;
			}

			/// <summary>
			/// Checks if the message means the closing exit message.
			/// </summary>
			/// <returns> a condition about the event of closing a streaming </returns>
			public bool isExitMessage() {
				// EXIT is a static field that can be reassigned, so this comparison follows its
				// current value.
				return hasOperationID(Message<H,M>.EXIT);
			}

			/// <summary>
			/// Checks if the message has the specified message type.
			/// </summary>
			public bool hasMessageType(int? messageType) {
				bool byType = false;
				// A null on either side gives false, never a match.
				if (MessageType != null && messageType != null) {
					byType = this.MessageType.Equals(messageType);
				}
				return byType;
			}

			/// <summary>
			/// Setup a toString message with the content message class.
			/// </summary>
			public override string ToString() {
				// Shows only the content class name and does not encode the message.
				AStringBuilder sb = new AStringBuilder();
				Type msgClass = MessageClass;
				if (msgClass != null) {
					sb.Append("(").Append(msgClass.Name).Append(") *CONTENT*");
				} else {
					sb.Append("(").Append(this.GetType().Name).Append(") EMPTY MESSAGE!");
				}
				return sb.ToString();
			}

		}

	}
}
