/*
 * Passes the login fields from the web layer (domain ID, username, password, remember flag and
 * language) unchanged to the context's login and returns its result.
 */
using Xamarin.Forms;

using FidoUniversal.utility;

using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.core.operation.listener;
using Newtonsoft.Json;

namespace FidoUniversal.core.operation.message
{
    public class LoginUser : MessageOperation<JSUser>
    {
        public LoginUser(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        { 
        }

        protected override bool doExecute(JSUser user)
        {
            return context.doLogin(user.domainID, user.username, user.password, user.remember, user.language);
        }
    }
}
