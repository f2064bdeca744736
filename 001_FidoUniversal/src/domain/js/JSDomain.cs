/*
 * Domain record: numeric ID, two names, serial number and a remember-me flag.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class JSDomain
    {
        public int domainID;
        public String domainName;
        public String displayName;
        public String serialNumber;
        public Boolean rememberMe;

    }
}
