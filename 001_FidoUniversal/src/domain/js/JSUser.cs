/*
 * User credentials with domain, language and remember flag, plus a name and a domain name.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class JSUser
    {
        public String username;
        public String password;
        public int domainID;
        public Boolean remember;
        public String language;
        public String name;
        public String domainName;
    }
}
