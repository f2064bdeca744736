/*
 * Gives every IOperationListener callback an empty body and keeps the context for subclasses. A
 * subclass therefore overrides only the events it reports and ignores the rest.
 */
using System;
using FidoUniversal.core;
using FidoUniversal.jsLayer;

namespace FidoUniversal.core.operation.listener
{
	public class DefaultListener : IOperationListener
	{
		protected CoreContext context;

		public DefaultListener(CoreContext context)
		{
			this.context = context;
		}

		public virtual void onComplete()
		{
		}

		public virtual void onComplete(Message message)
		{
		}

		public virtual void onProgress(int currentStep, int totalSteps, String currentStepInfo = null, double? currentStepPercentage = null, int? remainingSeconds = null)
		{
		}

		public virtual void onError(int errorCode, String errorText)
		{
		}
	}
}
