/*
 * Integer status codes 0 to 11 for a modem connection, declared in ascending order from UNKNOWN
 * and START through modem, registration and GPRS steps to CONNECTED, EXIT_SUCCESS and FAILURE. The
 * class holds constants only.
 */
namespace GalviNia.message.id
{
           public sealed class IModemConnectionStatus
           {
        
               public const int UNKNOWN = 0;
        
               public const int START = 1;
        
               public const int MODEM_IGNITION = 2;
       
               public const int MODEM_INIT = 3;
       
               public const int CREG_1 = 4;
       
               public const int GPRS_START = 5;
       
               public const int GPRS_INIT = 6;
       
               public const int CREG_2 = 7;
       
               public const int CONNECTING = 8;
       
               public const int CONNECTED = 9;
       
               public const int EXIT_SUCCESS = 10;
       
               public const int FAILURE = 11;
           }
}
