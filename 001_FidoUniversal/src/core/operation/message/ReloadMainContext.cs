/*
 * Rebuilds the main context list and pushes it to the web layer. The boolean payload is not used,
 * and the operation always reports success.
 */
using System.Collections.Generic;

using FidoUniversal.core.operation.simple;

using FidoUniversal.utility;

using FidoUniversal.domain.js;

namespace FidoUniversal.core.operation.message
{
    public class ReloadMainContext : MessageOperation<bool>
    {
        public ReloadMainContext(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        { 
        }

        protected override bool doExecute(bool data)
        {
            GenerateMainContext generateMainContext = new GenerateMainContext(context);
            // The execute result is ignored, so whatever ListContext holds afterwards is pushed.
            generateMainContext.execute();

            List<SimpleContextDescriptor> listContext = generateMainContext.ListContext;

            pushData(listContext);

            return true;
        }
    }
}
