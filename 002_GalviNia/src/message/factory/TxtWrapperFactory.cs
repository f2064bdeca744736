/*
 * Maps wrapper codes 1 to 5 to type names as strings and turns a name into a Type on each call.
 * Three names are literal strings; the other two come from BinHeader and DeviceAccount. Any
 * exception raised in getClass is logged, and the method then returns null.
 */
using System;
using GalviNia.account;
using GalviNia.encode.annotation;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.utility;

namespace GalviNia.message.factory
{
    public sealed class TxtWrapperFactory : IClassFactory
    {
        public const int MEASURE_FILTER = 1;
        public const int FEW_MEASURE_ITEM = 2;
        public const int SAP_ORDER_ITEM = 3;
        public const int BIN_HEADER = 4;
        public const int DEVICE_ACCOUNT = 5;
        /// <summary>
        /// Stores type names, not Type objects like the other factories, so each lookup resolves
        /// again.
        /// </summary>
        private static readonly HashMap<int?, string> MESSAGES = newMessages();

        /// <summary>
        /// Looks up the name and passes it to Type.GetType. Without an assembly name, GetType
        /// searches only the calling assembly and the core library, and returns null if the type is
        /// not found there. For example, key 4 yields BinHeader's full name and resolves to that
        /// type.
        /// </summary>
        public Type getClass(object key)
        {
            Type clazz = null;
            try
            {
                clazz =
                    Type.GetType(
                        MESSAGES[(int?) key]);
            }
            catch (Exception e)
            {
                LoggingException.exception(e);
            }

            return clazz;
        }

        private static HashMap<int?, string> newMessages()
        {
            HashMap<int?, string> messages = new HashMap<int?, string>();
            messages[MEASURE_FILTER] =
                "com.renneto.jalroza.domain.filter.list.FewMeasureListFilter";
            messages[FEW_MEASURE_ITEM] =
                "com.renneto.jalroza.domain.few.FewOneMeasurePoint";
            messages[SAP_ORDER_ITEM] =
                "com.renneto.jalroza.domain.SapOrderItem";
            // FullName gives the namespace-qualified name without the assembly.
            messages[BIN_HEADER] = typeof (BinHeader).FullName;
            messages[DEVICE_ACCOUNT] = typeof (DeviceAccount).FullName;
            return messages;
        }
    }
}
