/*
 * Fixes ActionResponse's instance, service and context types for core actions, leaving only the
 * TCP message type T open and passing header and replyClosing through.
 */
using GalviNia.account;
using GalviNia.core;
using GalviNia.logger;
using GalviNia.message.tcp;
using GalviNia.service;

namespace GalviNia.action.core {
  public abstract class CoreResponse <T> :
      ActionResponse <CoreInstance, CoreService, CoreContext, T>
      where T: TcpMessage {

    protected CoreResponse (CoreInstance instance,
      TcpHeader header, bool replyClosing) :
      base(instance, header, replyClosing) {
    }
  }
}
