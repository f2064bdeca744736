/*
 * Configuration payload carrying a language, a logging switch and level, and a list of
 * AppConfiguration entries.
 */
using System;
using System.Collections.Generic;


namespace FidoUniversal.domain.js
{
    public class JSConfiguration
    {
        /// <summary>
        /// Log levels rise from 1 (debug) to 4 (fatal); an unset logLevel is 0, which matches none
        /// of them.
        /// </summary>
        public const int LEVEL_DEBUG = 1;

        public const int LEVEL_INFO = 2;

        public const int LEVEL_ERROR = 3;

        public const int LEVEL_FATAL = 4;

        public String language;

        public Boolean logActive;

        public int logLevel;

        public List<AppConfiguration> listAppConfigurations;

    }
}
