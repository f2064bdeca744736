using FidoUniversal.core.operation.listener;
using FidoUniversal.domain;
using FidoUniversal.jsLayer;
using Newtonsoft.Json.Linq;

namespace FidoUniversal.core.operation.message
{
    /// <summary>
    /// Base for operations driven by a message: carries the message, reports progress through a
    /// message listener and writes results back into the message.
    /// </summary>
    public abstract class MessageOperation<D> : BaseOperation
    {
        protected Message message;

        protected abstract bool doExecute(D data);

        public Message OperationMessage
        {
            get { return message; }
        }

        public MessageOperation(CoreContext context, Message message) : base(context)
        {
            this.message = message;
            this.listener = new MessageListener(context);
        }

        /// <summary>
        /// Runs doExecute on the message data turned into D. In callback mode the outcome goes back
        /// on the message; in any other mode a failure is also sent as an error. The listener gets
        /// the message on completion in every case.
        /// </summary>
        public override bool execute()
        {
            bool result = false;
            bool isRxMessage = (message != null && message.operationMode == OperationModeID.OPERATION_MODE_CALLBACK);
            try
            {
                result = doExecute(toData(message != null ? message.data : null));
            }
            catch (System.Exception ex)
            {
                context.Logger.error("EXCEPTION OCCURRED IN MESSAGE OPERATION {0}", this);
                context.Logger.exception(ex);

                operationError = (ex is SQLite.SQLiteException) ? ERROR_DATABASE : ERROR_EXCEPTION;
                operationErrorText = ex.Message;

                resetProgressOnError();
            }
            finally
            {
                resetProgress();

                if (isRxMessage)
                {
                    message.success = result;
                    if (!result && message.error == ERROR_UNKOWN)
                        message.error = operationError;
                }
                else if (!result)
                {
                    listener.onError(operationError, getErrorText());
                }

                listener.onComplete(message);
            }
            return result;
        }

        /// <summary>
        /// JSON objects and arrays of the message arrive as JTokens and are read into D; plain
        /// values arrive boxed and are cast or converted. No data gives default(D).
        /// </summary>
        private D toData(object data)
        {
            if (data == null)
                return default(D);
            if (data is JToken && !(data is D))
                return ((JToken) data).ToObject<D>();
            return tryCast(data);
        }

        private D tryCast(object data)
        {
            var result = default(D);
            try
            {
                result = (D) data;
            }
            catch (System.InvalidCastException)
            {
                // Falls back to conversion for values that cannot be cast directly, such as boxed
                // numbers of another type.
                result = (D) System.Convert.ChangeType(data, typeof (D));
            }
            return result;

        }

        protected void resetProgress()
        {
            listener.onProgress(0, 0, "Complete", 0);
        }

        protected void resetProgressOnError()
        {
            listener.onProgress(0, 0, "Error", 0);
        }

        protected void setSimpleProgress(int progress, int total)
        {
            // Example: progress 1 of total 2 gives 50.0; a total of 0 yields a non-finite value,
            // not an exception.
            var percentage = progress*100.0/total;
            setSimpleProgress(percentage);
        }

        protected void setSimpleProgress(double percentage)
        {
            listener.onProgress(1, 1, GetType().Name, percentage);
        }

        protected void pushData(object data)
        {
            this.message.data = data;
        }

        protected void pushErrorCode(int errorCode)
        {
            // Sets the same code on the operation and on the message returned to the caller.
            this.operationError = this.message.error = errorCode;
        }

        private string getErrorText()
        {
            return operationErrorText ?? GetType().Name;
        }
    }
}
