using GalviNia.message;
using TorneLor;
using GalviNia.encode.annotation;

namespace GalviNia.message.txt
{
    /// <summary>
    /// Guidelines
    /// 1. Try to avoid special fields. All common field must be declared in TxtHeader class.
    ///     1.1 Special fields can lead to multiple implementation of decoding method.    
    /// </summary>
    public abstract class TxtMessage : Message<TxtHeader, TxtMessage>
    {
        //Operations ID
        public const int ACTIVITY = 400;
        /// <summary>
        /// Operation codes identify the message type on the wire; they must stay unique and keep
        /// their values, because peers dispatch on them.
        /// </summary>
        public const int ACTIVITY_USER_REQUEST = 401;
        public const int ACTIVITY_USER_REVIEW = 402;
        public const int ACTIVITY_DEVICE = 403;
        public const int ACTIVITY_ATTEMPT = 404;

        public const int INSTALLATION = 405;

        public const int ACTIVITY_USER_REVIEW_MEASURE = 406;
        public const int ACTIVITY_USER_REVIEW_ACCURACY = 407;

        public const int USER = 408;
        public const int WRAPPER = 409;

        public const int ACTIVITY_DEVICE_HISTORY = 410;

        public const int REVISION = 411;
        public const int FILE_CONTROL = 412;
        public const int FILE_PAYLOAD = 413;

        public const int PROCESS = 414;

        public const int ACTIVITY_DEVICE_CONFIGURATION = 415;
        public const int ACTIVITY_SAMPLER_CONFIGURATION = 416;

        public const int RECTIFITOR = 417;

        public abstract int? ActivityID
        {
            get; set;
        }

        /// <summary>
        /// Every text message reports format 8; subclasses do not override it.
        /// </summary>
        public override int? MessageFormatID
        {
            get { return 8; }
        }
    }
}
