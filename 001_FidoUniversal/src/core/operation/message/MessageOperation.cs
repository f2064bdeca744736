using FidoUniversal.core.operation.listener;
using FidoUniversal.domain;
using FidoUniversal.jsLayer;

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
