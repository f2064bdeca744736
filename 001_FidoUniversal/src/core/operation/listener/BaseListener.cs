/*
 * Reports an operation's progress to the view as an asynchronous onProgress message carrying the
 * step counts, percentage, info text and remaining time unchanged. Completion and error events
 * fall through to DefaultListener's empty handlers. BaseOperation installs this listener by
 * default.
 */
using System;
using FidoUniversal.core;
using FidoUniversal.jsLayer;

namespace FidoUniversal.core.operation.listener
{
	public class BaseListener : DefaultListener
	{

		public BaseListener(CoreContext context) : base(context)
		{
		}

		public override void onProgress (int currentStep, int totalSteps, String currentStepInfo = null, double? currentStepPercentage = null, int? remainingSeconds = null)
		{

			// Send a message for progress bar update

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
