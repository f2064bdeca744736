/*
 * Builds the list of contexts the user can enter, each with the action modes available now. A
 * context from the view manager's map is kept only if at least one of its actions needs no device
 * or is compatible with the device reported by the device manager. The result is read through
 * ListContext after execute.
 */
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using GalviNia.logger;
using GalviNia.message.id;
using System.Collections.Generic;

namespace FidoUniversal.core.operation.simple
{
    public class GenerateMainContext : BaseOperation
    {
        public GenerateMainContext(CoreContext context) : base(context) { }

        private List<SimpleContextDescriptor> listContext;

        public List<SimpleContextDescriptor> ListContext
        {
            get { return listContext; }
        }

        public override bool execute()
        {
            var mapContext = context.viewManager.MapContext;
            var listSimpleContext = new List<SimpleContextDescriptor>();
            var deviceCompatibilityAvailable = false;
            IDeviceIdentity currentDevice = context.deviceManager.GetCurrentDeviceInfo();
            // With no current device, only NoDeviceAction actions can qualify.
            deviceCompatibilityAvailable = currentDevice != null;

            foreach (var pair in mapContext)
            {
                var key = pair.Key;
                var descriptor = pair.Value;
                var listActionModes = new List<int>();
                if (descriptor.ListActions != null)
                    foreach (var actionDescriptor in descriptor.ListActions)
                    {
                        // An action that both needs no device and is device compatible is added
                        // twice, so ListActions may hold repeated modes.
                        if (actionDescriptor.NoDeviceAction)
                            listActionModes.Add(actionDescriptor.ActionMode);
                        if (deviceCompatibilityAvailable && actionDescriptor.IsDeviceCompatible(currentDevice))
                            listActionModes.Add(actionDescriptor.ActionMode);
                    }
                // Contexts left without any mode are omitted from the list.
                if (listActionModes.Count > 0)
                {
                    SimpleContextDescriptor simple = new SimpleContextDescriptor()
                    {
                        ContextID = descriptor.ContextID,
                        ListActions = listActionModes
                    };
                    listSimpleContext.Add(simple);
                }
            }
            listContext = listSimpleContext;

            return true;
        }
    }
}
