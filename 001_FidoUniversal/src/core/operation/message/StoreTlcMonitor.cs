/*
 * Adds monitor measures from the message to the current review action as ReviewMeasure entries,
 * one for each sampler not already present, then stores the action. For samplers whose
 * measureValidID is missing or 2, validity is computed before it is turned into a confirmation.
 */
using System.Collections.Generic;
using System.Linq;
using TorneLor.utility;
using FidoUniversal.domain;
using FidoUniversal.jsLayer;
using FidoUniversal.utility;
using FidoUniversal.webbabel.domain.mask;
using GalviNia.message.id;

namespace FidoUniversal.core.operation.message
{
    public class StoreTlcMonitor : MessageOperation<List<SamplerMonitor>>
    {
        public StoreTlcMonitor(CoreContext context, Message message)
            : base(context, message)
        {
        }

        protected override bool doExecute(List<SamplerMonitor> data)
        {
            // Clears request flag 2 on the device manager first, even when no measures arrive.
            context.deviceManager.ToggleRequestMask(2, false);
           
            var reviewAction = context.currentAction;
            var listReviewMeasures = reviewAction.listReviewMeasures;
            var existingSamplers = new HashSet<int?>();
            if (listReviewMeasures == null)
            {
                listReviewMeasures = new List<ReviewMeasure>();
                reviewAction.listReviewMeasures = listReviewMeasures;
            }
            else
            {
                // Sampler IDs already in the list are skipped below, so resending the same
                // samplers adds nothing. Duplicates within one message are all added, since the
                // set is not updated in the loop.
                existingSamplers = new HashSet<int?>(listReviewMeasures.getHashMap(measure => measure.SamplerID).Keys);
            }
            if (data != null && data.Count > 0)
            {
                Logger.debug("RECEIVED {0} MEASURES", data.Count);
                foreach (var sampler in data)
                {
                    if (!existingSamplers.Contains(sampler.samplerID))
                    {
                        // CheckValidity may overwrite measureValidID on the incoming sampler, so
                        // it must run before Confirmation is derived.
                        CheckValidity(sampler);
                        var reviewMeasure = new ReviewMeasure();
                        reviewMeasure.SamplerID = sampler.samplerID;
                        reviewMeasure.MeasureUnit = sampler.measureUnit;
                        reviewMeasure.MeasureMinValue = sampler.measureMin;
                        reviewMeasure.MeasureAvgValue = sampler.measureAvg;
                        reviewMeasure.MeasureMaxValue = sampler.measureMax;
                        reviewMeasure.MeasureMinCompare = sampler.compareMin;
                        reviewMeasure.MeasureAvgCompare = sampler.compareAvg;
                        reviewMeasure.MeasureMaxCompare = sampler.compareMax;
                        reviewMeasure.Confirmation =
                            FidoJSDomainConverter.toConfirmationID(sampler.measureValidID);
                        listReviewMeasures.Add(reviewMeasure);
                    }
                }
            }
            else
            {
                // A null or empty list is only logged; the action is still stored and its result
                // returned.
                Logger.error("NO MEASURE RECEIVED");
            }
            return context.storeCurrentAction();
        }

        private void CheckValidity(SamplerMonitor sampler)
        {
            // Only a missing ID or the value 2 causes a recomputation from the sampler and the
            // current review installation; other values are kept.
            if (!sampler.measureValidID.HasValue || sampler.measureValidID == 2)
            {
                sampler.measureValidID = CheckMeasureValidity.GetMeasureValidity(sampler,
                    context.currentAction.ReviewInstallation);
            }
        }
    }
}
