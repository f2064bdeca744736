/*
 * Base for core device requests. The outer putRequest refreshes the device account through the
 * bridge and then calls the subclass's device-level putRequest, but only when
 * BitMaskUtility.isAlmostOneBitSet accepts RequestMask against the device's CoreRequestMask.
 * Activity calls are forwarded to the instance.
 */
using System.Collections.Generic;

using GalviNia.account;
using GalviNia.core;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.mask;
using GalviNia.message.txt;
using GalviNia.message.tcp;
using GalviNia.service;

using TorneLor.utility;

namespace GalviNia.action.core {
  public abstract class CoreRequest :
      ActionRequest <CoreInstance, CoreService, CoreContext> {
   
    /// <summary>
    /// Created on the first non-null push and left null if nothing is pushed.
    /// </summary>
    private IList<IRequest> listRequests;
   
    public CoreRequest (CoreInstance instance) : base(instance) {
    }

    protected internal abstract int RequestMask { get; }

    protected internal virtual void pushRequest (IRequest request) {

      if (request == null) {

        return;
      }

      if (listRequests == null) {

        listRequests = new List<IRequest>();
      }

      listRequests.Add(request);
    }

    protected internal virtual void closeActivity () {

      Instance.closeActivity();
    }

    protected internal virtual void pushActivity (TxtMessage activity) {

      Instance.pushActivity(activity);
    }
    
    protected internal override void putRequest (
      ServiceBridge bridge, Logger logger) {

      DeviceAccount device = Instance.Device;
      
      if (!BitMaskUtility.isAlmostOneBitSet(RequestMask, device.CoreRequestMask)) {
        
        // this kind of core request type
        // is not active for this device
        return;
      }

      // The account is populated before the subclass runs so that it works with refreshed device
      // data.
      bridge.populateAccount(device);
      
      putRequest(bridge, device, logger);
    }
    
    protected internal abstract void putRequest(ServiceBridge io,
      DeviceAccount device, Logger logger);
  }
}
