/*
 * Maps a sub-operation's progress onto a multi-step job for the view. It keeps a global step
 * counter that starts at 1, advances on each onComplete, or is set directly by onGlobalProgress.
 * It sends that step with the global total, while the percentage covers progress within the
 * current sub-operation. Messages go out under a configurable function name, onProgress by
 * default.
 */
using System;
using FidoUniversal.core;
using FidoUniversal.db;
using FidoUniversal.jsLayer;

namespace FidoUniversal.core.operation.listener
{
	public class GroupListener : DefaultListener
	{
		private int globalCurrentStep;
		private int globalTotalSteps;
		private String functionName;

		public string GlobalStepInfo {
			get;
			set;
		}

		public GroupListener(CoreContext context, int globalTotalSteps, String functionName = "onProgress") : base(context)
		{
			globalCurrentStep = 1;
			this.globalTotalSteps = globalTotalSteps;
			this.functionName = functionName;
		}

		public override void onComplete (Message message)
		{
			globalCurrentStep++;
		}

		public override void onComplete ()
		{
			globalCurrentStep++;
		}

		private String getProgessFunctionName () {
			return functionName;
		}

		public override void onProgress (int currentStep, int totalSteps, String currentStepInfo = null, double? currentStepPercentage = null, int? remainingSeconds = null)
		{
			// A missing percentage counts as zero, so step 2 of 4 gives 100 * (1 + 0) / 4 = 25.
			double percentage = currentStepPercentage ?? 0;

			// Calculates the percentage
			double totalPercentage = 100 * ((currentStep - 1 + (percentage / 100))) / totalSteps;

			Message message = new Message ();
			message.asyncFunctionName = getProgessFunctionName();

			ProgressData progressData = new ProgressData ();
			progressData.currentStep = globalCurrentStep;
			progressData.totalSteps = globalTotalSteps;
			progressData.currentStepPercentage = totalPercentage;

			// When GlobalStepInfo is set it becomes the main text, and the sub-operation's own
			// text moves to the detail field.
			if (GlobalStepInfo != null) {
				progressData.currentStepInfo = GlobalStepInfo;
				progressData.currentStepDetailInfo = currentStepInfo;
			} else {
				progressData.currentStepInfo = currentStepInfo;
			}

			progressData.remainingSeconds = remainingSeconds;

			message.data = progressData;

			context.viewController.notifyAsync (message);

		}

		public override void onError (int errorCode, String errorText)
		{

		}

		public void onGlobalProgress (int globalStep)
		{
			globalCurrentStep = globalStep;

			// Step 1 of 1 at 100 percent fills the bar for the newly set global step.
			onProgress (1, 1, "", 100);
		}

	}
}
