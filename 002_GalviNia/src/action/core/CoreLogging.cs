/*
 * Handles an incoming TCP logging message by registering the connection's bridge with
 * LoggerManager as a listener for that message, then acknowledging with a generic message.
 */
using System;

using GalviNia.application;
using GalviNia.core;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.tcp;
using GalviNia.service;

namespace GalviNia.action.core {

  public class CoreLogging : CoreResponse<TcpLogging> {
  
    public CoreLogging (CoreInstance instance, TcpHeader header)
    : base(instance, header, true) {
    }

    protected internal override Type MessageClass { get {
      return typeof(TcpLogging);
    }}

    protected internal override TcpMessage getResponse(
        ServiceBridge bridge, TcpLogging input, Logger logger) {
      
      // If either mask is zero, no listener is registered and null is returned instead of the
      // acknowledgement.
      if (input.SourceMask == 0 || input.CategoryMask == 0) {
        
        return null;
      }
      
      LoggerManager.putListener(bridge, input);
      
      return new TcpGenericMessage();
    }
  }
}
