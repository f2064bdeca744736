/*
 * Holds service configuration: static process-wide switches, masks, timeouts and the core address,
 * plus per-service settings for the localhost policy and the client limit. applyDefault loads the
 * static values from the policy properties and throws when the properties file is missing.
 */
using TorneLor.utility;
using GalviNia.io;
using GalviNia.message;
using GalviNia.service;
using GalviNia.utility;
using StringUtility = GalviNia.utility.StringUtility;
using System;

namespace GalviNia.service
{
    public class ServiceContext
    {

        /// <summary>
        /// -1 by default, which getClientInstance treats as no client limit.
        /// </summary>
        private int maxThreads = -1;

        public ServiceContext()
        {
        }

        public static int ConsoleSourceMask{ get; set; }

        public static int ConsoleCategoryMask{ get; set; }


        public static string ContextPath{ get; set; }


        public static bool GalviNiaJNI{ get; set; } = true;

        public static bool DebugHexDumpBinary{ get; set; } = true;

        public static bool AssertMessages{ get; set; } = true;


        public static bool BinNative{ get; set; } = false;


        public static bool SmsNative{ get; set; } = true;

        public static int EncoderCategoryMask{ get; set; } = 12;

        public static int LoggerCategoryMask{ get; set; } = 30;


        public static bool DebugMessage{ get; set; } = true;

        public static bool DebugTimeout{ get; set; } = true;


        public static bool WithoutTimeout{ get; set; }

        public static int EthernetTimeout{ get; set; } = 5123;

        public static int LogTimeoutExceeded{ get; set; } = -1;


        public static string CoreHostname{ get; set; }

        public static int CorePort{ get; set; }


        /// <summary>
        /// When true, getClientInstance disconnects every client that isLocalhost rejects.
        /// </summary>
        public virtual bool OnlyLocalhost{ get; set; }

        public virtual int MaxThreads
        {
            get { return maxThreads; }
            set { maxThreads = value; }
        }


        /// <summary>
        /// Sets the given bits, while decConsoleSourceMask clears them; for example, dec(1 &lt;&lt;
        /// 12) turns off bit 12 (value 4096) and leaves the other bits as they are.
        /// </summary>
        public static void incConsoleSourceMask(int sourceMask)
        {
            ConsoleSourceMask |= sourceMask;
        }

        public static void decConsoleSourceMask(int sourceMask)
        {
            ConsoleSourceMask &= ~sourceMask;
        }

        public static void applyDefault()
        {
            GalviNiaPolicyDefault setting = new GalviNiaPolicyDefault();
            // A missing file aborts with an error naming the local storage folder, after a
            // one-second pause.
            if (!setting.exist())
            {
                string message = StringUtility.format("ABORTING START DUE \"GalviNiaPolicy.properties\" UNDER \"{0}\" FOLDER DOES NOT EXIST!", new object[]{PCLStorage.FileSystem.Current.LocalStorage.Path});
                MonitorUtility.sleeping(1000);
                throw new InvalidOperationException(message);
            }
            ContextPath = setting.getServiceContextContextPath(null);
            // -1 sets every bit, so incConsoleSourceMask(2) below changes nothing and the three
            // dec calls leave all bits set except 12, 13 and 17.
            ConsoleSourceMask = -1;
            // Bits 3 and 4, that is 8 | 16 = 24; console debug widens it to all bits (-1).
            int consoleCategoryMask = 1 << 3 | 1 << 4;
            if (setting.isServiceContextConsoleDebug(null))
            {
                consoleCategoryMask = -1;
            }
            ConsoleCategoryMask = consoleCategoryMask;
            incConsoleSourceMask(2);
            decConsoleSourceMask(1 << 12);
            decConsoleSourceMask(1 << 13);
            decConsoleSourceMask(1 << 17);
            EncoderCategoryMask = 1 << 3 | 1 << 4;
            CoreHostname = setting.getServiceContextCoreHostname(null);
            CorePort = setting.getServiceContextCorePort(null);
            // The policy stores whether timeouts are enabled, and this flag holds the opposite.
            WithoutTimeout = !setting.isServiceContextEnableTimeout(null);
            AssertMessages = false;
            BinNative = true;
            SmsNative = true;
            // 2 | 4 | 8 | 16 = 30, the same value as the property initializer.
            LoggerCategoryMask = 2 | 4 | 8 | 16;
            EthernetTimeout = setting.getServiceContextEthernetTimeout(null);
            LogTimeoutExceeded = setting.getServiceContextLogTimeoutExceeded(null);
            if (GalviNiaJNI)
            {
                new MessageUtility().jbin2text("");
            }
        }
    }

}
