/*
 * Holds login credentials and derives an MD5 digest from the text "u:" + username + "p:" +
 * password, e.g. user "ab" with password "c" is hashed as "u:abp:c"; a null user throws.
 */
using System;
using FidoUniversal.domain;
using GalviNia.message.txt;
using GalviNia.utility;

using TorneLor.util;
using TorneLor.utility;

namespace FidoUniversal.webprotection.domain
{
	public class LoginUser
	{
		public String Username {
			get;
			set;
		}
		
		public String Password {
			get;
			set;
		}
		
		public String Domain {
			get;
			set;
		}

		public static String getMd5(LoginUser user)
		{
			AStringBuilder builder = new AStringBuilder();
			builder.Append("u:").Append(user.Username);
			builder.Append("p:").Append(user.Password);
			return DigestorMD5.digestMD5(builder.ToString());
		}

		public LoginUser ()
		{
		}
	}
}
