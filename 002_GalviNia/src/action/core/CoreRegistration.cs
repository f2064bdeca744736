/*
 * Answers a device registration message. It fills a missing hostname or port from the socket's
 * remote endpoint, then adds or removes the account in the AccountManager according to the message
 * state, and echoes the message back. After the base response handling, a registered device
 * account with status 4 is bound to the core instance. Connection and device activities are then
 * recorded, and a CoreDeviceLink request is started.
 */
using System;

using GalviNia.account;
using GalviNia.core;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.tcp;
using GalviNia.message.txt;
using GalviNia.service;

using Sockets.Plugin.Abstractions;

namespace GalviNia.action.core {

  public class CoreRegistration : CoreResponse<TcpRegistration> {
    
    private AccountManager AccountManager { get {
      return CoreContext.AccountManager;
    }}
    
    public CoreRegistration (CoreInstance instance, TcpHeader header)
    : base(instance, header, true) {
    }

    protected internal override Type MessageClass { get {
      return typeof(TcpRegistration);
    }}

    /// <summary>
    /// The follow-up runs only when the account has an ID, is a DeviceAccount and has status 4;
    /// otherwise nothing beyond the base handling happens.
    /// </summary>
    public override void takeResponse() {

      base.takeResponse();
      
      Account account = getMessage(typeof(TcpRegistration))?.Account;
      
      if (account != null && account.hasAccountID()) {

        DeviceAccount device = account as DeviceAccount;

        if (device != null) {
          
          DeviceAccount deviceAccount = device;
          
          if (deviceAccount.hasStatus(4)) {
            
            CoreInstance instance = Instance;

            // Device must be set before the two helpers run, because each returns early when
            // instance.Device is null.
            instance.Device = deviceAccount;
            
            pushStartActivity(instance);
            pushStartActivityDevice(instance);
            
            CoreDeviceLink actionLink =
              new CoreDeviceLink(Instance);
            
            actionLink.putRequest();
          }
        }
      }
    }

    protected internal override TcpMessage getResponse(
        ServiceBridge bridge, TcpRegistration input, Logger logger) {
      
      Account accountDevice = input.Account;

      int? state = input.StateID;
      
      // Without a state the message is not echoed; null is returned instead.
      if (state == null) {
        
        logger.error("REGISTRATION FORCEFULLY STOPPED DUE" +
          " ACCOUNT \"{0}\" STATE UNDEFINED!", accountDevice);
        return null;
      }
      
      ITcpSocketClient client = bridge.Client;
      string hostname = accountDevice.Hostname;
      
      // The endpoint is filled in before the account is stored, so a defined account enters the
      // manager with a hostname and port.
      if (hostname == null || hostname.Length == 0) {
        
        hostname = client.RemoteAddress;
        accountDevice.Hostname = hostname;
      }
      
      if (!accountDevice.hasPort()) {
        
        int serverPort = client.RemotePort;
        accountDevice.Port = serverPort;
      }

      // States other than defined and undefined leave the manager unchanged, and the message is
      // still echoed.
      switch (state.Value) {

        case Account.STATE_DEFINED :
        
          logger.info("PUSHING NEW ACCOUNT \"{0}\" IN ACCOUNT MANAGER",
            accountDevice);
        
          AccountManager.putAccount (accountDevice);
          break;

        case Account.STATE_UNDEFINED :
        
          logger.info("REMOVING ACCOUNT \"{0}\" WITH " +
            "ID {1} IN ACCOUNT MANAGER", accountDevice, accountDevice.AccountID);
        
          AccountManager.removeAccount (accountDevice.AccountID);
          break;
      }

      return input;
    }

    private void pushStartActivity(CoreInstance instance) {

      if (instance?.Device == null) {

        return;
      }

      TxtActivity activity = new TxtActivity {
        ActivityDateTimeStart = DateTime.Now,
        ActivityScope = ActivityScope.CONNECTION
      };

      instance.pushActivity(activity);
    }

    private void pushStartActivityDevice(CoreInstance instance) {

      if (instance?.Device == null) {

        return;
      }

      int? gatewayID = instance.Device.GatewayID;

      // When no gateway account matches the device's GatewayID, no device activity is recorded.
      GatewayAccount gateway =
        CoreContext.AccountManager.getGatewayAccount(gatewayID);

      if (gateway != null) {

        TxtActivityDevice activity = new TxtActivityDevice {
          ContactMode = gateway.ContactMode,
          ContactScope = ContactScope.SYNC_GREEN,
          StartDateTime = DateTime.Now,
          DeviceTime = instance.Device.DeviceTime
        };

        instance.pushActivity(activity);
      }
    }
  }
}
