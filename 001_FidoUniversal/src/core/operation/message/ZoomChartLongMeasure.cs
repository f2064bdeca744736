/*
 * Serves the long-measure chart. ChartLongMeasure loads every series for the action with the time
 * window removed, caches them in currentAction.AvailableSeries, then runs GetLongChartSeries with
 * the requested window and pushes the resulting listSeries. ZoomChartLongMeasure reuses that cache
 * with new options, so it must follow a ChartLongMeasure on the same action. GetSecondaryShuntUnit
 * pushes the text of the secondary shunt unit for a cable.
 */
using TorneLor.utility;
using FidoUniversal.jsLayer;
using FidoUniversal.jalroza.domain;
using FidoUniversal.jalroza.operation;
using System;
using System.Collections.Generic;

namespace FidoUniversal.core.operation.message
{
    public class ZoomChartLongMeasure : MessageOperation<LongChartOption>
    {
        public ZoomChartLongMeasure(CoreContext context, Message message) : base(context, message)
        {
        }

        protected override bool doExecute(LongChartOption options)
        {
            List<LongChartSeries> listSeries = context.currentAction.AvailableSeries;
            // Without a cached series list, as before any ChartLongMeasure has run, nothing is
            // pushed and the operation fails.
            if (listSeries == null || listSeries.Count == 0)
            {
                return false;
            }
            GetLongChartSeries getSeries = new GetLongChartSeries(context, null, options, listSeries);
            getSeries.execute();
            var jData = new
            {
                listSeries = getSeries.ListSeries
            };
            pushData(jData);
            return true;
        }
    }

    public class ChartLongMeasure : MessageOperation<LongChartOption>
    {
        public ChartLongMeasure(CoreContext context, Message message) : base(context, message)
        {
        }

        protected override bool doExecute(LongChartOption options)
        {
            dumpOptions(options);
            var currentAction = context.currentAction;
            DateTime? basketLBound = options.timeLBound;
            DateTime? basketUBound = options.timeUBound;
            // The bounds are cleared so LoadLongChartSeries receives no time window. They are
            // restored right after the load because the same options object is then handed to
            // GetLongChartSeries.
            options.timeLBound = null;
            options.timeUBound = null;
            LoadLongChartSeries loadSeries = new LoadLongChartSeries(context, null, options);
            loadSeries.execute();
            List<LongChartSeries> listSeries = loadSeries.ListSeries;
            // Caching the unbounded series here is what lets later zoom requests skip loading.
            currentAction.AvailableSeries = listSeries;
            options.timeLBound = basketLBound;
            options.timeUBound = basketUBound;
            GetLongChartSeries getSeries = new GetLongChartSeries(context, null, options, listSeries);
            getSeries.execute();
            var data = new
            {
                listSeries = getSeries.ListSeries
            };
            pushData(data);
            return true;
        }

        private void dumpOptions(LongChartOption options)
        {
            Logger.debug("CHART LONG MEASURE x[{0}, {1}] - y[{2}, {3}]", options.timeLBound, options.timeUBound, options.valueLBound,  options.valueUBound);
        }
    }

    public class GetSecondaryShuntUnit : MessageOperation<int>
    {
        public GetSecondaryShuntUnit(CoreContext context, jsLayer.Message message) : base(context, message)
        {
        }

        protected override bool doExecute(int cableID)
        {
            int n = GalviNia.message.id.ICable.getSecondaryShuntUnit(cableID);
            String text = "";
            // Only a positive unit code is turned into text; zero or a negative code pushes an
            // empty string.
            if (n > 0)
            {
                text = GalviNia.message.id.IMeasureUnit.getText(n);
            }
            pushData(text);
            return true;
        }
    }
}
