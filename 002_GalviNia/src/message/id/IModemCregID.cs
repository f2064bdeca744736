/*
 * Codes for modem network registration states, with checks that take nullable values. The
 * constants skip 4, so isValidCreg rejects 4, null and anything outside 0 to 5. The other two
 * checks pick out the registered codes and the searching code.
 */
namespace GalviNia.message.id
{
       public sealed class IModemCregID
       {
        
           public const int CREG_0_NOT_REGISTERED = 0;
        
           public const int CREG_1_REGISTERED = 1;
       
           public const int CREG_2_SEARCHING = 2;
      
           public const int CREG_3_REGISTRATION_DENIED = 3;
       
           public const int CREG_5_REGISTERED_ROAMING = 5;

       
           public static bool isValidCreg(int? cregNumber)
           {
               bool result = false;
               if (cregNumber != null)
               {
                   switch (cregNumber)
                   {
                       case CREG_0_NOT_REGISTERED:
                       case CREG_1_REGISTERED:
                       case CREG_2_SEARCHING:
                       case CREG_3_REGISTRATION_DENIED:
                       case CREG_5_REGISTERED_ROAMING:
                           result = true;
                           break;
                   }
               }
               return result;
           }
           /// <summary>
           /// Counts both 1 and 5 as registered, so roaming passes; 0, 2, 3, null and any other
           /// value give false.
           /// </summary>
           public static bool isCregRegistered(int? cregNumber)
           {
               bool result = false;
               if (cregNumber != null)
               {
                   switch (cregNumber)
                   {
                       case CREG_1_REGISTERED:
                       case CREG_5_REGISTERED_ROAMING:
                           result = true;
                           break;
                   }
               }
               return result;
           }

           /// <summary>
           /// True only for 2; null and every other value give false.
           /// </summary>
           public static bool isCregSearching(int? cregNumber)
           {
               bool result = false;
               if (cregNumber != null)
               {
                   switch (cregNumber)
                   {
                       case CREG_2_SEARCHING:
                           result = true;
                           break;
                   }
               }
               return result;
           }
       }
}
