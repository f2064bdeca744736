/*
 * Runs a subclass's doExecute inside a fixed error and progress frame, then reports the outcome to
 * a message listener created in the constructor. The constructor also creates min, average, max
 * and SQM value finders for subclasses to use. If execute sees an exception, it logs it, records
 * an error code and text, and returns false. When the message is in callback mode, the boolean
 * result goes into message.success and onError is not called; otherwise a false result raises
 * onError. Subclasses report progress through setSimpleProgress and return results by writing data
 * and error codes onto the shared message.
 */
using System;
using System.Collections.Generic;

using FidoUniversal.core;
using FidoUniversal.core.operation;
using FidoUniversal.jsLayer;
using FidoUniversal.jalroza.domain;
using FidoUniversal.jalroza.domain.filters;
using FidoUniversal.jalroza.domain.finder;
using FidoUniversal.jalroza.domain.id;

namespace FidoUniversal.jalroza.operation
{
    /// <summary>
    /// D is the payload type of doExecute; execute always passes default(D), so subclasses receive
    /// null or zero there.
    /// </summary>
    public abstract class ChartOperation<D> : BaseOperation
    {
        /// <summary>
        /// Exposed through ListSeries; nothing here assigns it, so it stays null until a subclass
        /// sets it.
        /// </summary>
        protected List<LongChartSeries> listSeries;
        protected Message message;

        protected abstract bool doExecute(D data);

		/// <summary>
		/// One finder of each kind is created per operation in the constructor; the protected
		/// setters let subclasses swap them.
		/// </summary>
		protected ValueFinder minFinder { get; set; }
        protected ValueFinder avgFinder { get; set; }
        protected ValueFinder maxFinder { get; set; }
        protected ValueFinder sqmFinder { get; set; }

        public Message OperationMessage
        {
            get { return message; }
        }

		public List<LongChartSeries> ListSeries
		{
			get { return listSeries; }
		}

        public ChartOperation(CoreContext context, Message message)
            : base(context)
        {
            this.message = message;
            
            // Replaces the listener held by the base class, so every progress, error and
            // completion call below goes to a MessageListener built on the same context.
            this.listener = new FidoUniversal.core.operation.listener.MessageListener(context);

            this.minFinder = new MinFinder();
			this.avgFinder = new AvgFinder();
			this.maxFinder = new MaxFinder();
			this.sqmFinder = new SQMFinder();
        }
		
		/// <summary>
		/// Builds a move filter whose source IDs are limited to the measure IDs listed in options;
		/// no other filter field is set here.
		/// </summary>
		protected MoveFilter getMoveFilter(ChartOption options)
		{
			MoveFilter moveFilter = new MoveFilter();
			moveFilter.listSourceID = new ValueListNumericFilter(options.listMeasureID);
            return moveFilter;
		}
		

		public override bool execute()
		{
            bool result = false;
			// Only callback-mode messages get the result written into message.success, and they
			// are excluded from the onError call in finally.
			bool isRxMessage = (message != null && message.operationMode == OperationModeID.OPERATION_MODE_CALLBACK);
			try
			{
                result = doExecute(default(D));

                if (isRxMessage)
                {
                    message.success = result;
                }
			}
			catch (Exception ex)
			{
				context.Logger.error("EXCEPTION OCCURRED IN MESSAGE OPERATION {0}", this);
				context.Logger.exception(ex);

				// Any exception makes execute return false; the code is 1, raised to 3 for an
				// SQLite exception, and the exception text is kept for getErrorText.
				operationError = 1;
				operationErrorText = ex.Message;

                resetProgressOnError();

                if (ex is SQLite.SQLiteException)
                {
                    operationError = 3;
                }

			}
			finally
			{
				// Runs on success and failure alike, so after an exception the listener gets an
				// Error progress call followed by a Complete one.
				resetProgress();
				
				if (!result && !isRxMessage)
				{
                    listener.onError(operationError, getErrorText());
				}
				
                // onComplete fires on every path, whether or not the operation failed.
                listener.onComplete(message);
			}

			return result;
		}

        /// <summary>
        /// Tries a plain cast first and falls back to Convert.ChangeType when it throws, so a boxed
        /// int can still become a long.
        /// </summary>
        private D tryCast(Object data)
        {
            D data2 = default(D);

            try
            {
                data2 = (D) data;
            }
            catch (InvalidCastException)
            {
                data2 = (D) Convert.ChangeType(data, typeof(D));
            }

            return data2;
        }

        protected void resetProgress()
        {
            listener.onProgress(0, 0, "Complete", 0, null);
        }

        protected void resetProgressOnError()
        {
            listener.onProgress(0, 0, "Error", 0, null);
        }

        /// <summary>
        /// Example: progress 3 of total 12 gives 25.0 percent.
        /// </summary>
        protected void setSimpleProgress(int progress, int total)
        {
            double perc = (progress * 100.0) / total;
            setSimpleProgress(perc);
        }

        protected void setSimpleProgress(double percentage)
        {
            string title = this.GetType().Name;
            // The progress title is the concrete operation's class name.
            listener.onProgress(1, 1, title, percentage, null);
        }

        /// <summary>
        /// This and pushErrorCode write onto the shared message, so they need a non-null message.
        /// </summary>
        protected void pushData(Object data)
        {
            this.message.data = data;
        }

        /// <summary>
        /// Sets both the operation code, which execute passes to onError, and the message's own
        /// error field.
        /// </summary>
        protected void pushErrorCode(int errorCode)
        {
            this.operationError = errorCode;
            this.message.error = errorCode;
        }

        /// <summary>
        /// Falls back to the concrete class name when no exception text was recorded.
        /// </summary>
        private string getErrorText()
        {
            if (operationErrorText != null)
                return operationErrorText;

            return GetType().Name;
        }
    }
}
