/*
 * Modem result codes: 0 for success and 1 to 3 for SIM and network errors; constants only.
 */
namespace GalviNia.message.id
{
           public sealed class IModemErrorCode
           {
               public const int STATUS_SUCCESS = 0;

               public const int ERROR_SIM_NOT_INSERTED = 1;

               public const int ERROR_SIM_NOT_REGISTERED = 2;
         
               public const int ERROR_NETWORK_DOWN = 3;
           }
}
