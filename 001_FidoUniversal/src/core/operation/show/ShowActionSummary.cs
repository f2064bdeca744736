/*
 * Shows the current action's summary: doExecute converts context.currentAction with
 * FidoJSDomainConverter.toActionSummary and passes it to setData under the key action, with an
 * empty item name.
 */
using FidoUniversal.domain.js;
using FidoUniversal.ui;

namespace FidoUniversal.core.operation.show
{
    public class ShowActionSummary : ShowOperation
    {
        public ShowActionSummary(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false) { }

        protected override bool doExecute()
        {
            object result = new
            {
                action = utility.FidoJSDomainConverter.toActionSummary(context.currentAction)
            };
            setData(result, "");
            return true;
        }
    }
}
