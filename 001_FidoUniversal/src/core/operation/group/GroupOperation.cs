/*
 * Runs several sub-operations as one job and acts as their listener. It turns each sub-operation's
 * progress into a progress message for the group's current step. The step counter starts at 1 and
 * advances on each onComplete, and once it passes the total, onGroupComplete runs. Subclasses
 * override onGroupProgress or onGroupComplete, and errors passed to onError are dropped.
 */
using System;
using FidoUniversal.core;
using FidoUniversal.core.operation;
using FidoUniversal.jsLayer;

namespace FidoUniversal.core.operation.group
{
	public abstract class GroupOperation : BaseOperation, IOperationListener
	{
		protected int globalCurrentStep;
		protected int globalTotalSteps;


		public GroupOperation(CoreContext context, int globalTotalSteps) : base(context) 
		{
			globalCurrentStep = 1;
			this.globalTotalSteps = globalTotalSteps;
		}

		public void onComplete ()
		{
			onOperationComplete ();
		}

		public void onComplete (Message message)
		{
			onOperationComplete ();
		}

		public void onProgress (int currentStep, int totalSteps, String currentStepInfo = null, double? currentStepPercentage = null, int? remainingSeconds = null)
		{
			// A percentage of the whole sub-operation. For example, step 2 of 4 at 50% gives
			// (1 + 0.5) / 4 * 100 = 37.5. A null percentage makes the result null.
			double? totalStepPerc = (currentStep - 1 + currentStepPercentage / 100) / totalSteps * 100;

			onGroupProgress (globalCurrentStep, globalTotalSteps, null, totalStepPerc);
		}

		private void onOperationComplete () {
			globalCurrentStep++;

			// With three total steps, the third completion raises the counter to 4 and fires
			// onGroupComplete, and any later completion fires it again.
			if (globalCurrentStep > globalTotalSteps)
				onGroupComplete ();
		}

		protected virtual void onGroupComplete () {

		}

		protected virtual void onGroupProgress (int currentStep, int totalSteps, String currentStepInfo = null, double? currentStepPercentage = null, int? remainingSeconds = null) {
			// The message has the same onProgress shape that the listeners send, so the view
			// handles group and single-operation progress alike.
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

		public void onError (int errorCode, String errorText)
		{

		}
	}
}
