/*
 * Base for export operations: each subclass supplies doExecute, and execute runs it, turning any
 * exception into a context-logged error with operationError set to 1 and a false result.
 */
using System;
using FidoUniversal.domain;
using GalviNia.logger;

namespace FidoUniversal.core.operation.export
{
    public abstract class ExportOperation : BaseOperation
    {
        private Logger logger;
        protected internal Logger Logger
        {
            get { return logger; }
        }

        protected internal abstract bool doExecute();

        public ExportOperation(CoreContext context) : base(context)
        {
            // Subclasses log through this separate logger, while a failure caught in execute goes
            // to the context logger.
            logger = new Logger("FidoExport");
        }

        public override bool execute()
        {
            var result = false;
            try
            {
                result = doExecute();
            }
            catch (Exception e)
            {
                this.context.Logger.error("EXCEPTION OCCURRED IN EXPORT OPERATION {0}", this);
                this.context.Logger.exception(e);
                operationError = 1;
            }
            return result;
        }
    }
}
