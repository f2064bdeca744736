/*
 * getListMeasures reads the downloaded measures from the current action and is virtual so a
 * subclass can return another list; doExecute calls setData with the item name listMeasures.
 */
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using System.Collections.Generic;

namespace FidoUniversal.core.operation.show
{
    public class ShowOpChartMeasures : ShowOperation
    {
        public ShowOpChartMeasures(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false) { }

        virtual protected internal List<domain.FidoMeasure> getListMeasures()
        {
            return context.currentAction.ListDownloadedMeasures;
        }

        protected override bool doExecute()
        {
            var listChartMeasures = getListMeasures();
            object result = new
            {
            };
            setData(result, "listMeasures");
            return true;
        }
    }
}
