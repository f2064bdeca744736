/*
 * Shows the schedule events of the current action as a sorted list, then toggles request mask 4 on
 * in the device manager. isSleepMode tells the view whether action mode 8 is active.
 */
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using FidoUniversal.utility;
using System.Collections.Generic;

namespace FidoUniversal.core.operation.show
{
    public class ShowOpListSchedule : ShowOperation
    {
        public ShowOpListSchedule(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false) { }

        protected override bool doExecute()
        {
            var listSchedules = new List<domain.ScheduleEvent>(0);
            var currentAction = context.currentAction;
            // The map is copied into a new list under its lock, so sorting and converting happen
            // outside the lock.
            lock (currentAction.MapScheduleEvents)
            {
                if (currentAction.MapScheduleEvents != null && currentAction.MapScheduleEvents.Count > 0)
                {
                    listSchedules = new List<domain.ScheduleEvent>(currentAction.MapScheduleEvents.Values);
                }
            }

            // Sort uses the ScheduleEvent default comparison; with no events it sorts an empty
            // list.
            listSchedules.Sort();
            object result = new
            {
                listSchedules = FidoJSDomainConverter.toListSimpleScheduleEvent(listSchedules),
                isSleepMode = context.isActionMode(8),
            };
            setData(result, "listSchedules");

            context.deviceManager.ToggleRequestMask(4, true);
            return true;
        }

    }
}
