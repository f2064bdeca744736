/*
 * Drives page navigation for the web app. init fills two registries: linear view sequences keyed
 * by action mode and grouped into numbered contexts that record accepted device classes, and
 * single async views keyed by root URL. Navigation state is a ViewContext for the current page
 * plus a stack of paused contexts. Opening an async view by key pushes the current context, and
 * the next or previous call pops it back before any index moves. Each move first takes a snapshot
 * so revertChangeView can undo one change the native side could not carry out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FidoUniversal.core.operation;
using FidoUniversal.core.operation.message;
using FidoUniversal.core.operation.show;
using GalviNia.logger;
using GalviNia.message.id;
using FidoUniversal.utility;
using GalviNia.utility;

namespace FidoUniversal.ui
{
    /**
     * Manager of navigation through Html pages
     */
    public class ViewManager
    {
        /// <summary>
        /// Exposes the same dictionary instance, so callers see the entries that reloadViews
        /// rebuilds.
        /// </summary>
        public Dictionary<int, ContextDescriptor> MapContext {
            get {
                return mapContext;
            }
        }
        private Dictionary<int, ContextDescriptor> mapContext;

        // map between actionMode and associated HTML view
        private Dictionary<int, List<ViewDescriptor>> mapActionView;

        // map between async function ID and associated HTML view
        private HashMap<string, ViewDescriptor> mapAsyncView;

        // stack of linear async views
        private Stack<ViewContext> stackViews;

        // current view history
        private ViewContext currentView;

        // previous view history
        private ViewContext previousView;
        /// <summary>
        /// Both flags are set by onBeforeChangeView and read only by revertChangeView, to tell
        /// whether the last change popped or pushed the stack.
        /// </summary>
        private Boolean previousPop; // forward direction (popStack)
        private Boolean previousPush; // when push: there is no stack pop, when pop there is backward direction

        // local mode
        public Boolean LocalMode { get; set; }
        /// <summary>
        /// Read while contexts are built: "P" leaves out the no-device context. LocalMode and
        /// ContextMode must be set before init or reloadViews for a change to take effect.
        /// </summary>
        public String ContextMode { get; set; }

        /// <summary>
        /// Must run before any other method, since every collection is created here; the async
        /// views are built here and nowhere else.
        /// </summary>
        public void init()
        {
            mapActionView = new Dictionary<int, List<ViewDescriptor>>();
            mapContext = new Dictionary<int, ContextDescriptor>();
            stackViews = new Stack<ViewContext>();
            currentView = new ViewContext();

            initAsyncViews();
            initOperatorContext();
            initTlcContext();
            initPressureContext();
            initNoDeviceContext();
        }

        /**
         * Reload all operational views
         */
        public void reloadViews()
        {
            // Clearing first matters because addViewDescriptor appends to existing lists, and
            // without it every view would be listed twice. Async views, the stack and the current
            // context are kept, so a context holding an old list keeps it until the next
            // onActionStart.
            mapActionView.Clear();
            mapContext.Clear();

            initOperatorContext();
            initTlcContext();
            initPressureContext();
            initNoDeviceContext();
        }

        private void initOperatorContext()
        {
            // Context 0 holds action modes 7, 8 and 9, each limited to the operator device
            // classes. Each descriptor gives a name, a page route, the operation run on next, the
            // one run on previous and the one that shows the page; null means no operation.
            int[] deviceClasses = IDeviceClass.OP_DEVICES;
            // devices
            addViewDescriptor(0, 7, deviceClasses,
                new ViewDescriptor("INSTALLATION-CONFIG", "op-installation-config", typeof(ConfigureOpDevice), typeof(AbortAction), typeof(ShowOpInstallationConfiguration)),
                new ViewDescriptor("MONITOR", "op-monitor", typeof(StopMonitor), null, typeof(ShowOperatorMonitor)),
                new ViewDescriptor("SCHEDULE-CONFIG", "op-schedule-config", typeof(ConfigureOpMeasureSchedule), null, typeof(ShowOpScheduleConfig)),
                new ViewDescriptor("LIST-SCHEDULE", "op-list-schedule", typeof(TerminateAction), null, typeof(ShowOpListSchedule)));

            // standalone
            if (LocalMode)
            {
                // LocalMode changes the end of sequence 8: the list-measure page ends the action
                // instead of storing, and no synchronization page follows.
                addViewDescriptor(0, 8, deviceClasses,
                    new ViewDescriptor("MONITOR", "op-monitor", typeof(StopMonitor), typeof(AbortAction), typeof(ShowOpMonitorStandalone)),
                    new ViewDescriptor("LIST-SCHEDULE", "op-list-schedule", typeof(StoreOpListSchedule), null, typeof(ShowOpListSchedule)),
                    new ViewDescriptor("DOWNLOAD", "download-progress", null, null, typeof(ShowOpDownloadSchedule)),
                    new ViewDescriptor("LIST-MEASURE", "op-list-measure", typeof(TerminateAction), null, typeof(ShowOpListMeasures)));
            }
            else
            {
                addViewDescriptor(0, 8, deviceClasses,
                    new ViewDescriptor("MONITOR", "op-monitor", typeof(StopMonitor), typeof(AbortAction), typeof(ShowOpMonitorStandalone)),
                    new ViewDescriptor("LIST-SCHEDULE", "op-list-schedule", typeof(StoreOpListSchedule), null, typeof(ShowOpListSchedule)),
                    new ViewDescriptor("DOWNLOAD", "download-progress", null, null, typeof(ShowOpDownloadSchedule)),
                    new ViewDescriptor("LIST-MEASURE", "op-list-measure", typeof(StoreOpListMeasure), null, typeof(ShowOpListMeasures)),
                    new ViewDescriptor("SYNC", "server-synchronization", typeof(TerminateAction), null, typeof(ShowServerSynchronization)));
            }

            // firmware
            addViewDescriptor(0, 9, deviceClasses,
                new ViewDescriptor("FIRMWARE", "firmware-update", typeof(TerminateAction), typeof(AbortAction), typeof(ShowDeviceFirmwareUpdate)));

        }

        private void initTlcContext()
        {
            // Context 1 uses action modes 1 and 2 for the TLC device classes. Sequence 1 runs
            // through eight pages and ends on a summary with no next operation.
            int[] deviceClasses = IDeviceClass.TLC_DEVICES;
            // devices
            addViewDescriptor(1, 1, deviceClasses,
                new ViewDescriptor("SELECT INSTALLATION", "tlc-installation-config", typeof(StoreInstallationConfiguration), typeof(AbortAction), typeof(ShowTlcInstallationConfiguration)),
                new ViewDescriptor("INSTALLATION", "tlc-installation-secondary", typeof(StoreInstallationSecondary), null, typeof(ShowTlcInstallationSecondary)),
                new ViewDescriptor("MODEM CONFIG", "tlc-modem-config", typeof(StoreModemConfiguration), null, typeof(ShowModemConfiguration)),
                new ViewDescriptor("SAMPLER CONFIG", "tlc-sampler-config", typeof(ConfigureTlcDevice), null, typeof(ShowSamplerConfiguration)),
                new ViewDescriptor("MONITOR", "tlc-monitor", typeof(StoreTlcMonitor), null, typeof(ShowTlcMonitor)),
                new ViewDescriptor("ACTION NOTE", "action-note", typeof(StoreActionNote), null, typeof(ShowActionNote)),
                new ViewDescriptor("SERVER CONNECTION", "server-connection", typeof(TerminateInstallationAction), null, typeof(ShowServerConnection)),
                new ViewDescriptor("SUMMARY", "action-summary", null, null, typeof(ShowActionSummary)));

            // standalone
            addViewDescriptor(1, 2, deviceClasses,
                new ViewDescriptor("MONITOR", "tlc-monitor", null, typeof(AbortAction), typeof(ShowTlcMonitorStandalone)),
                new ViewDescriptor("FIRMWARE", "firmware-update", null, null, typeof(ShowDeviceFirmwareUpdate)),
                new ViewDescriptor("ACTION NOTE", "action-note", typeof(StoreActionNote), null, typeof(ShowActionNote)),
                new ViewDescriptor("SERVER CONNECTION", "server-connection", typeof(TerminateAction), null, typeof(ShowServerConnection)));
        }

        private void initPressureContext()
        {
            int[] deviceClasses = IDeviceClass.PRESSURE_DEVICES;

            // Context 2 has the single action mode 17 for the pressure device classes.
            addViewDescriptor(2, 17, deviceClasses,
                new ViewDescriptor("REQUEST CONFIGURATION", "pressure-device-contact", null, typeof(AbortAction), typeof(ShowPressureDeviceContact)),
                new ViewDescriptor("MONITOR", "pressure-sampler-config", typeof(TerminateAction), null, typeof(ShowPressureMonitor)));
        }

        /// <summary>
        /// Context 3 holds actions that need no device, so null classes leave NoDeviceAction true.
        /// Nothing is added when ContextMode is "P".
        /// </summary>
        private void initNoDeviceContext()
        {
            // operator mode
            if (ContextMode != "P")
            {
                // Outside local mode, action 5 lists measures to synchronize and then syncs; in
                // local mode, action 101 lists measures to share and then ends.
                if (!LocalMode) {
                    addViewDescriptor(3, 5, null,
                        new ViewDescriptor("LIST-MEASURE SYNC", "op-list-measure", typeof(StoreOpListMeasure), null, typeof(ShowOpListMeasuresToSync)),
                        new ViewDescriptor("SYNC", "server-synchronization", null, null, typeof(ShowServerSynchronization)));
                } else
                {
                    addViewDescriptor(3, 101, null,
                        new ViewDescriptor("LIST-MEASURE SHARE", "op-list-measure", typeof(TerminateAction), null, typeof(ShowOpListMeasuresToShare)));
                }
            }
        }

        private void initTestContext()
        {
  
        }

        private void initAsyncViews()
        {
            // Created only from init, so reloadViews keeps these entries. Keys are root URLs,
            // which is why getMainView looks up "main".
            mapAsyncView = new HashMap<string, ViewDescriptor>();
            addAsyncViewDescriptor(new ViewDescriptor("MAIN-MENU", "main", null, null, typeof(ShowMain)));
            addAsyncViewDescriptor(new ViewDescriptor("LOGIN-PAGE", ViewDescriptor.LOGIN_VIEW, null, null, typeof(ShowLogin)));
            addAsyncViewDescriptor(new ViewDescriptor("DEVICE-CONNECT", ViewDescriptor.DEVICE_CONNECT_VIEW, null, null, typeof(ShowDeviceConnect)));
            addAsyncViewDescriptor(new ViewDescriptor("APP-CONFIGURATION", "app-config", typeof(StoreAppConfiguration), null, typeof(ShowAppConfiguration)));
            addAsyncViewDescriptor(new ViewDescriptor("CHART-MEASURE", ViewDescriptor.OP_CHART_VIEW, null, null, typeof(ShowOpChartMeasures)));
        }

        /// <summary>
        /// Appends the views to the sequence for actionMode, creating the sequence on first use,
        /// and adds an action entry to the context. For example, calls for context 0 with modes 7
        /// and 8 give one context with two actions and two separate sequences. A repeated
        /// actionMode would extend its sequence and add a second action entry.
        /// </summary>
        private void addViewDescriptor(int contextID, int actionMode, int[] deviceClasses, params ViewDescriptor[] descriptor)
        {
            List<ViewDescriptor> listViews = null;
            if (mapActionView.ContainsKey(actionMode))
            {
                listViews = mapActionView[actionMode];
            } else
            {
                listViews = new List<ViewDescriptor>();
                mapActionView[actionMode] = listViews;
            }
            listViews.AddRange(descriptor);

            ContextDescriptor context = null;
            if (mapContext.ContainsKey(contextID))
            {
                context = mapContext[contextID];
            } else
            {
                context = new ContextDescriptor(contextID);
                mapContext[contextID] = context;
            }
            context.PushAction(actionMode, deviceClasses);

        }

        private void addAsyncViewDescriptor(ViewDescriptor descriptor)
        {
            // The first descriptor for a root URL wins, and later ones with the same URL are
            // ignored.
            if (!mapAsyncView.ContainsKey(descriptor.RootUrl))
            {
                mapAsyncView[descriptor.RootUrl] = descriptor;
            }
        }

        /// <summary>
        /// For an unknown action mode, returns false and leaves navigation untouched. Otherwise
        /// paused contexts are dropped and the current context is reset in place to page 0; an
        /// earlier snapshot is a separate copy and is not affected.
        /// </summary>
        public Boolean onActionStart(int actionMode)
        {
            Boolean result = mapActionView.ContainsKey(actionMode);
            if (result)
            {
                // reset current view
                stackViews.Clear();
                currentView.initActionMode(actionMode, mapActionView[actionMode]);
            }
            return result;
        }

        /**
         * Get the action descriptor that defines the compatible device classes
         */
        public ActionDescriptor getActionDescriptor(int actionMode)
        {
            ActionDescriptor foundDescriptor = null;
            // Walks every context and stops at the first action with this mode, returning null
            // when none matches.
            foreach (var entry in mapContext)
            {
                ContextDescriptor context = entry.Value;
                foreach (ActionDescriptor actionDescriptor in context.ListActions)
                {
                    if (actionDescriptor.ActionMode == actionMode)
                    {
                        foundDescriptor = actionDescriptor;
                        break;
                    }
                }
                if (foundDescriptor != null)
                {
                    break;
                }
            }
            return foundDescriptor;
        }

        /**
         * Called before a new view is asked for
         */
        public void onBeforeChangeView(Boolean popStack, Boolean pushStack)
        {
            // The snapshot is a shallow copy: it shares the view list but keeps its own index, so
            // later index changes on currentView leave it intact.
            previousView = currentView.clone();
            previousPop = popStack;
            previousPush = pushStack;
        }

        /**
         * Revert the changes to the view history if applicable (when not able to cancel a view changes at the native level)
         * (can occur when revert asyncAPI call on the native methods)
         */
        public void revertChangeView()
        {
            // Undoes only the last change, since previousView is cleared at the end, so a second
            // call does nothing. For example, at index 2 with an empty stack, getNextView moves to
            // index 3, and a revert restores the snapshot at index 2.
            if (previousView != null)
            {
                // After getViewByKey, the context it pushed is popped back as current and the
                // async context is dropped.
                if (previousPush)
                {
                    // push stack was made: pop it
                    currentView = stackViews.Pop();
                }
                else
                {
                    // After a pop, the resumed context goes back on the stack and the snapshot
                    // from before the pop becomes current again.
                    if (previousPop) {
                        // pop stack was made: push it
                        stackViews.Push(currentView);
                    }
                    currentView = previousView;
                }
                previousView = null;
            }
        }

        // say the current view
        public ViewDescriptor getCurrentView()
        {
            return currentView.getCurrentView();
        }

        // say the next view if there is one
        public ViewDescriptor getNextView()
        {
            // A paused context takes priority and is resumed without advancing its index, so
            // leaving an async view returns to the page that opened it. With an empty stack the
            // index moves on, and past the last page getCurrentView gives null.
            onBeforeChangeView(stackViews.Count > 0, false);
            if (stackViews.Count > 0) {
                currentView = stackViews.Pop();
            } else
            {
                currentView.viewIndex++;
            }
            return getCurrentView();
        }

        public ViewDescriptor getPrevView()
        {
            // Works like getNextView but steps back; from index 0 with an empty stack, the index
            // becomes -1 and null is returned.
            onBeforeChangeView(stackViews.Count > 0, false);
            if (stackViews.Count > 0)
            {
                currentView = stackViews.Pop();
            }
            else
            {
                currentView.viewIndex--;
            }
            return getCurrentView();
        }

        public ViewDescriptor getMainView()
        {
            // Relies on the entry initAsyncViews registers under the root URL "main".
            return mapAsyncView["main"];
        }

        public ViewDescriptor getViewByKey(String viewID)
        {
            // we need to push current view context in the stack
            onBeforeChangeView(false, true);

            // viewID is a root URL key such as ViewDescriptor.LOGIN_VIEW. On success, the current
            // context object itself is pushed, not a copy, and a fresh context holding only the
            // async view replaces it.
            ViewDescriptor result = mapAsyncView[viewID];
            if (result != null)
            {
                stackViews.Push(currentView);
                currentView = new ViewContext();
                currentView.initAsync(viewID, result);
            }

            return result;
        }

        public void clear()
        {
            // Drops navigation state but keeps the registries and any pending snapshot.
            currentView = new ViewContext();
            stackViews.Clear();
        }

        /**
         * Internal struct to manage sequence of views
         * (pause and restart a linear sequence)
         */
        private class ViewContext
        {
            // current state marches in the app
            internal int currentActionMode = 0; // 0: a async function (main, login, choose-machine, ...)
            /// <summary>
            /// Shared with the registry list and with clones; it is never copied.
            /// </summary>
            internal List<ViewDescriptor> listCurrentViews = null;

            // current state in a sequence of views
            internal int viewIndex = 0;

            // or a async action
            internal String asyncViewID = null;
            /// <summary>
            /// When set, this view takes precedence over the sequence in getCurrentView.
            /// </summary>
            internal ViewDescriptor asyncDescriptor = null;

            // do we have stack this view
            internal Boolean stacked = false;

            public void initActionMode(int actionMode, List<ViewDescriptor> listViews)
            {
                this.currentActionMode = actionMode;
                this.listCurrentViews = listViews;
                this.viewIndex = 0;
                this.asyncViewID = null;
                this.asyncDescriptor = null;
            }

            /// <summary>
            /// Leaves the action mode, list and index as they are; here it is only called on a
            /// newly created context.
            /// </summary>
            public void initAsync(String viewID, ViewDescriptor descriptor)
            {
                this.asyncViewID = viewID;
                this.asyncDescriptor = descriptor;
            }

            // current working views states
            public ViewDescriptor getCurrentView()
            {
                // Otherwise the index must fall inside the list, so -1, an index equal to Count,
                // or a context without a list gives null.
                if (asyncDescriptor != null)
                {
                    return asyncDescriptor;
                }
                else if (viewIndex >= 0 && listCurrentViews != null && viewIndex < listCurrentViews.Count)
                    {
                        return listCurrentViews.ElementAt(viewIndex);
                    }
                return null;
            }

            public ViewContext clone()
            {
                // Copies every field except stacked, and the view list is shared, not duplicated.
                ViewContext result = new ViewContext()
                {
                    viewIndex = this.viewIndex,
                    asyncViewID = this.asyncViewID,
                    asyncDescriptor = this.asyncDescriptor,
                    currentActionMode = this.currentActionMode,
                    listCurrentViews = this.listCurrentViews
                };
                return result;
            }

        }

    }

    /// <summary>
    /// Describes one page: its route plus the types of the operations that show it and leave it
    /// forward or backward. The page receives operations by their type's simple name.
    /// </summary>
    public class ViewDescriptor
    {
        // type of descriptor, associated to asyncAPI methods (except for operation type descriptors)
        public const String LOGIN_VIEW = "login";
        public const String DEVICE_CONNECT_VIEW = "device-connect";
        public const string OP_CHART_VIEW = "op-chart-measure";
        public const String LOADING_PROGRESS_VIEW = "loading-progress";

        public String Name { get; set; }
        public String RootUrl { get; set; }
        public Type NextOperation { get; set; }
        public Type PrevOperation { get; set; }
        public Type ShowOperation { get; set; }
        
        public ViewDescriptor(string name, string url, Type nextOp, Type prevOp, Type showOp)
        {
            Name = name;
            RootUrl = url;
            NextOperation = nextOp;
            PrevOperation = prevOp;
            ShowOperation = showOp;
        }

        /// <summary>
        /// Type.Name is the class name without its namespace, and a missing operation gives an
        /// empty string rather than null.
        /// </summary>
        private String GetOperationName(Type operation) {
            if (operation != null)
            {
                return operation.Name;
            }
            return "";
        }

        public String GetNextOperationName()
        {
            return GetOperationName(NextOperation);
        }

        /// <summary>
        /// Fills the routing fields of a message bound for the page. For the operator monitor view,
        /// routeUrl is "op-monitor", nextOperationName is "StopMonitor" and prevOperationName is
        /// empty.
        /// </summary>
        public void populateMessage(FidoUniversal.jsLayer.Message message)
        {
            message.routeUrl = RootUrl;
            message.prevOperationName = GetOperationName(this.PrevOperation);
            message.nextOperationName = GetOperationName(this.NextOperation);
        }
    }
}
