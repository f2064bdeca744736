/*
 * Operation callbacks: completion with or without a Message, step progress with optional text,
 * percentage and seconds left, and coded errors.
 */
using FidoUniversal.jsLayer;

namespace FidoUniversal.core.operation
{
    public interface IOperationListener
    {
        void onComplete();
        void onComplete(Message message);
        void onProgress(int currentStep, int totalSteps, string currentStepInfo = null, double? currentStepPercentage = null, int? remainingSeconds = null);
        void onError(int errorCode, string errorText);
    }
}
