/*
 * Soft-deletes the measures the user selected. doExecute walks the received list and, for each
 * entry flagged measureSelected, deleteMeasure loads the stored measure by ID. It then sets its
 * StatusID to -1 and writes it back with updateItem rather than removing the record.
 */
using FidoUniversal.jsLayer;
using FidoUniversal.jalroza.domain;
using FidoUniversal.jalroza.operation;
using System.Collections.Generic;
using FidoUniversal.domain.js;
using FidoUniversal.domain;

namespace FidoUniversal.core.operation.message
{
    public class DeleteListMeasures : MessageOperation<List<SimpleMeasure>>
    {

        public DeleteListMeasures(CoreContext context, Message message) : base(context, message)
        {
        }

        protected override bool doExecute(List<SimpleMeasure> data)
        {
            bool response = true;
            ReviewAction currentAction = context.currentAction;
            foreach(SimpleMeasure measure in data)
            {
                if (measure.measureSelected)
                {
                    response = response && deleteMeasure(measure.measureID);
                }
            }
            return true;
        }

        private bool deleteMeasure(int measureID)
        {
            bool response = true;
            // An ID with no stored measure is treated as already gone and reported as success.
            FidoMeasure measure = DomainDS.getFidoMeasure(measureID);
            if(measure == null)
            {
                return response;
            }
            measure.StatusID = -1;
            response = DomainDS.updateItem(measure);
            return response;

        }


    }
}
