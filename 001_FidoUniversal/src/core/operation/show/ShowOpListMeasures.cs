/*
 * Lists measures for the view through a template method. ShowOpListMeasures.doExecute converts
 * whatever getListMeasures returns and adds share and delete flags. The two subclasses first load
 * their own list from DomainDS, then override getListMeasures to return it. Each subclass copies a
 * non-empty loaded list into the current action's ListDownloadedMeasures.
 */
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using FidoUniversal.utility;
using System.Collections.Generic;
using TorneLor.utility;


namespace FidoUniversal.core.operation.show
{
    public class ShowOpListMeasuresToShare : ShowOpListMeasures
    {
        public ShowOpListMeasuresToShare(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor) { }

        /// <summary>
        /// Filled by doExecute before base.doExecute reads it through getListMeasures; may be null
        /// or empty.
        /// </summary>
        private List<domain.FidoMeasure> listToSync;

        protected override internal List<domain.FidoMeasure> getListMeasures()
        {
            return listToSync;
        }

        protected override internal bool isDeleteEnabled()
        {
            return true;
        }

        protected override bool doExecute()
        {
            var measureSearched = new domain.FidoMeasure();
            // Searches for measures with StatusID 0 using a filter object. Unlike the sync list,
            // the view is shown even when none are found.
            measureSearched.StatusID = 0;
            listToSync = DomainDS.listFidoMeasures(measureSearched);
            if (listToSync != null && listToSync.Count > 0)
                context.currentAction.ListDownloadedMeasures = listToSync;
            return base.doExecute();
        }
    }

    public class ShowOpListMeasuresToSync : ShowOpListMeasures
    {
        public ShowOpListMeasuresToSync(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor) { }

        private List<domain.FidoMeasure> listToSync;

        protected override internal List<domain.FidoMeasure> getListMeasures()
        {
            return listToSync;
        }

        protected override bool doExecute()
        {
            var measureSearched = new domain.FidoMeasure();
            // Filters on State 0 instead of StatusID.
            measureSearched.State = 0;
            listToSync = DomainDS.listFidoMeasures(measureSearched);
            bool result = true;
            // When nothing is found the view is marked to be skipped, and doExecute still returns
            // true without calling setData.
            if (listToSync != null && listToSync.Count > 0)
            {
                context.currentAction.ListDownloadedMeasures = listToSync;
                result = base.doExecute();
            }
            else
                this.toSkip = true;
            return result;
        }
    }

    public class ShowOpListMeasures : ShowOperation
    {
        public ShowOpListMeasures(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false) { }

        virtual protected internal List<domain.FidoMeasure> getListMeasures()
        {
            return context.currentAction.ListDownloadedMeasures;
        }

        virtual protected internal bool isDeleteEnabled()
        {
            return false;
        }

        protected override bool doExecute()
        {
            // shareEnabled is true in local mode or when Application.MeasureShare is set.
            // deleteEnabled is false here and true only for the share list.
            object result = new
            {
                listMeasures = FidoJSDomainConverter.toListSimpleMeasure(getListMeasures()),
                shareEnabled = context.configuration.LocalMode || context.configuration.GetBooleanValue("Application.MeasureShare", false),
                deleteEnabled = isDeleteEnabled()
            };
            setData(result, "listMeasures");
            return true;
        }
    }
}
