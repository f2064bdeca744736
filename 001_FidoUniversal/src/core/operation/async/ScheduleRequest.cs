/*
 * Fetches the device's measure schedule list and merges it into the current action's schedule map.
 * When anything changed, it returns the sorted list in simple form for "onDeviceSchedule". It
 * returns null when the device gives no list or nothing changed. New schedules get point names and
 * page status filled from the domain database before entering the map.
 */
using FidoUniversal.core.device;
using FidoUniversal.domain;
using FidoUniversal.utility;
using System.Collections.Generic;
using static TorneLor.utility.CompareUtility;

namespace FidoUniversal.core.operation.async
{
    public class ScheduleRequest : AsyncOperation
    {
        public ScheduleRequest(CoreContext context, DeviceCommunication device) :base(context, device, "onDeviceSchedule")
        {
        }

        public override object doExecute()
        {
            var listSchedule = device.requestListMeasureSchedules(true);
            if (listSchedule != null && populateCurrentSchedules(listSchedule))
            {
                listSchedule.Sort();
                return listSchedule.toListSimpleScheduleEvent();
            }

            return null;
        }

        /// <summary>
        /// Returns whether the map changed, holding the map's lock for the whole merge. An empty
        /// list clears the map and counts as a change only if the map had entries. Otherwise
        /// indexes not in the map are added, existing ones take the device's State if it differs,
        /// and indexes missing from the device list are removed. Example: map {1,2} and device list
        /// {2,3} removes 1, adds 3 and returns true.
        /// </summary>
        private bool populateCurrentSchedules(IList<ScheduleEvent> listSchedule)
        {
            var result = false;

            lock (context.currentAction.MapScheduleEvents)
            {
                var currentScheduleEvents = context.currentAction.MapScheduleEvents ;

                if (listSchedule == null || listSchedule.Count == 0)
                {
                    result = (currentScheduleEvents.Count != 0);
                    currentScheduleEvents.Clear();
                    return result;
                }

                // Starts with every current index; each index seen in the device list is taken
                // out, leaving only those to delete.
                var trashIndexes = new HashSet<int>(currentScheduleEvents.Keys);
                foreach (var newEvent in listSchedule)
                {
                    // A schedule without an index is stored under key 0.
                    int key = newEvent.ScheduleIndex ?? 0;
                    // A null lookup result is treated as an index not yet in the map.
                    ScheduleEvent curEvent = currentScheduleEvents[key];

                    if (curEvent == null)
                    {
                        populateNewEvent(newEvent);
                        currentScheduleEvents[key] = newEvent;
                        result = true;
                    }
                    else
                    {
                        trashIndexes.Remove(key);

                        if (!areEquals(newEvent.State, curEvent.State))
                        {
                            result = true;
                            curEvent.State = newEvent.State;
                        }
                    }
                }

                if (trashIndexes.Count > 0)
                {
                    result = true;
                    foreach (var curIndex in trashIndexes)
                    {
                        currentScheduleEvents.Remove(curIndex);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Point names are looked up only when missing and the point id is positive; a point with
        /// no installation record gets "UNKNOWN". For confirmed schedules, the page status of the
        /// first database event with the same time range, device and index is copied over.
        /// </summary>
        private void populateNewEvent(ScheduleEvent newEvent)
        {
            if ((newEvent.PointName == null || newEvent.PointName.Length == 0) && newEvent.PointID != null && newEvent.PointID > 0)
            {
                var installation = context.domainDatabaseManager.getInstallationByPoint(newEvent.PointID);
                if (installation != null)
                {
                    newEvent.PointName = installation.PointName;
                }
                else
                {
                    newEvent.PointName = "UNKNOWN";
                }
            }

            if ((newEvent.SecondPointName == null || newEvent.SecondPointName.Length == 0) && newEvent.SecondPointID != null && newEvent.SecondPointID > 0)
            {
                var secondInstallation = context.domainDatabaseManager.getInstallationByPoint(newEvent.SecondPointID);
                if (secondInstallation != null)
                {
                    newEvent.SecondPointName = secondInstallation.PointName;
                }
                else
                {
                    newEvent.SecondPointName = "UNKNOWN";
                }
            }

            if (newEvent.Confirmed)
            {
                var filterEvent = new ScheduleEvent
                {
                    FromDateTime = newEvent.FromDateTime,
                    ToDateTime = newEvent.ToDateTime,
                    DeviceID = newEvent.DeviceID,
                    ScheduleIndex = newEvent.ScheduleIndex
                };

                var eventlist = context.domainDatabaseManager.listScheduleEvents(filterEvent);

                if (eventlist != null && eventlist.Count > 0)
                {
                    newEvent.PageStatus = eventlist[0].PageStatus;
                }
            }
        }
    }
}
