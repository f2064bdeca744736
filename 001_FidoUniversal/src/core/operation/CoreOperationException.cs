using System;

namespace FidoUniversal.core.operation
{
    /// <summary>
    /// Failure of a core operation. ErrorNumber holds the codes that operations report through
    /// operationError beside the ERROR_ codes of BaseOperation.
    /// </summary>
    public class CoreOperationException : Exception
    {
        public static class ErrorNumber
        {
            public const int ERROR_DEVICE_NOT_REGISTERED = BaseOperation.ERROR_UNAUTHORIZED;

            public const int ERROR_2617_NO_NETWORK_CONNECTION = 2617;

            public const int ERROR_2619_SERVER_MISSING_DOMAIN_INFORMATION = 2619;
        }
    }
}
