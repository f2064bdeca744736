/*
 * Relays an operation's events to the view. Progress and errors become asynchronous onProgress and
 * onError messages. A finished message is returned as a callback only when its mode asks for one,
 * and the parameterless onComplete does nothing.
 */
using System;
using FidoUniversal.core;
using FidoUniversal.db;
using FidoUniversal.jsLayer;
using FidoUniversal.core.operation;

namespace FidoUniversal.core.operation.listener
{
	public class MessageListener : DefaultListener
	{
		public MessageListener(CoreContext context) : base(context)
		{
		}

		public override void onComplete(Message message)
		{
			// A null message, or any mode other than OPERATION_MODE_CALLBACK, is dropped, so no
			// callback reaches the view.
			if (message != null && message.operationMode == OperationModeID.OPERATION_MODE_CALLBACK)
				context.viewController.notifyCallback (message);
		}

		private String getProgessFunctionName () {
			return "onProgress";
		}

		public override void onProgress (int currentStep, int totalSteps, String currentStepInfo = null, double? currentStepPercentage = null, int? remainingSeconds = null)
		{

			Message message = new Message ();
			message.asyncFunctionName = getProgessFunctionName();

			ProgressData progressData = new ProgressData ();
			progressData.currentStep = currentStep;
			progressData.totalSteps = totalSteps;
			progressData.currentStepPercentage = currentStepPercentage;
			progressData.currentStepInfo = currentStepInfo;
			progressData.remainingSeconds = remainingSeconds;

			message.data = progressData;

			context.viewController.notifyAsync (message);

		}

		public override void onError (int errorCode, String errorText)
		{

			Message message = new Message ();
			message.asyncFunctionName = "onError";

			// The code and text go out unchanged, so ERROR_NETWORK arrives at the view as
			// errorCode 2.
			ErrorData errorData = new ErrorData ();
			errorData.errorCode = errorCode;
			errorData.errorText = errorText;

			message.data = errorData;			

			context.viewController.notifyAsync (message);

		}
	}
}
