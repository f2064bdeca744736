/*
 * Serves operations that display a view. A completed message is handed to the view controller as a
 * view change, and progress goes out as an asynchronous onProgress message with its values
 * unchanged. The parameterless onComplete and onError keep the empty inherited bodies.
 */
using System;
using FidoUniversal.core;
using FidoUniversal.jsLayer;

namespace FidoUniversal.core.operation.listener
{
	public class ShowListener : DefaultListener
	{
		public ShowListener(CoreContext context) : base(context)
		{
		}

		public override void onComplete(Message message)
		{
			context.viewController.notifyChangeView (message);
		}

		public override void onProgress (int currentStep, int totalSteps, String currentStepInfo = null, double? currentStepPercentage = null, int? remainingSeconds = null)
		{
			Message message = new Message ();
			message.asyncFunctionName = "onProgress";

			ProgressData progressData = new ProgressData ();
			progressData.currentStep = currentStep;
			progressData.totalSteps = totalSteps;
			progressData.currentStepPercentage = currentStepPercentage;
			progressData.currentStepInfo = currentStepInfo;
			progressData.remainingSeconds = remainingSeconds;

			message.data = progressData;

			context.viewController.notifyAsync (message);
		}
	}
}
