/*
 * Records which actions each context offers and which device classes each action accepts. A
 * ContextDescriptor collects ActionDescriptors built from an action mode and an optional array of
 * class numbers. An action given no classes keeps NoDeviceAction true and an empty class set.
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
    public class ActionDescriptor
    {
        public int ActionMode;
        public bool NoDeviceAction;
        public ISet<int> DeviceClasses;
        public ActionDescriptor(int actionMode)
        {
            this.ActionMode = actionMode;
            NoDeviceAction = true;
            DeviceClasses = new HashSet<int>();
        }

        public void PushClasses(int[] classes)
        {
            if (classes != null && classes.Length > 0)
            {
                NoDeviceAction = false;
                foreach (int deviceClass in classes)
                {
                    DeviceClasses.Add(deviceClass);
                }
            }
        }

        public Boolean IsDeviceCompatible(IDeviceIdentity device)
        {
            bool result = false;
            if (device != null)
            {
                // A device without a class counts as class 1, so with classes {1, 3} it is
                // compatible; an action with no pushed classes rejects every device.
                int deviceClass = device.DeviceClass ?? 1;
                result = DeviceClasses.Contains(deviceClass);
            } 
            return result;
        }
    }

    public class ContextDescriptor
    {
        public int ContextID { get; set; }
        
        public List<ActionDescriptor> ListActions { get; set; }

        public ContextDescriptor(int id)
        {
            this.ContextID = id;
            // The capacity of 6 is only a starting size, and more actions can be added.
            ListActions = new List<ActionDescriptor>(6);
        }

        public void PushAction(int actionID, int[] deviceClasses)
        {
            ActionDescriptor action = new ActionDescriptor(actionID);
            action.PushClasses(deviceClasses);
            ListActions.Add(action);
        }

    } 

}
