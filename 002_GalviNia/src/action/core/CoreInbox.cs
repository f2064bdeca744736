/*
 * Delivers a device's queued inbox request files. putRequest lists the device's text files in the
 * inbox directory. For each one, serveUserRequest parses it into binary requests, sends each over
 * the bridge as a TCP core request, and appends activity and attempt records to that same file
 * through the private pushActivity. A file served without error gets a closing line and is moved
 * into the device's dated activity directory; any other file stays in the inbox. When the device's
 * request mask carries the clear-configuration bit, putRequest only deletes inbox files holding a
 * sampler configuration update and sends nothing. The listed files are disposed after either pass.
 */
using System;
using System.Collections.Generic;

using GalviNia.account;
using GalviNia.application;
using GalviNia.core;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.tcp;
using GalviNia.message.txt;
using GalviNia.service;

using TorneLor.io;
using TorneLor.utility;

namespace GalviNia.action.core {

  public class CoreInbox : CoreRequest {
  
    public CoreInbox (CoreInstance instance) : base(instance) {
    }
    
    protected internal override int RequestMask { get {
      return ICoreRequestMask.REQUEST_INBOX;
    }}
    
    protected internal override void putRequest(
        ServiceBridge bridge, DeviceAccount device, Logger logger) {

      // If the clear-configuration bit is set in the device's mask, this call only runs the
      // cleanup and returns without delivering any file.
      if (BitMaskUtility.isAlmostOneBitSet(
          ICoreRequestMask.REQUEST_INBOX_CLEAR_DEVICE_CONFIGURATION,
          device.CoreRequestMask)) {
        clearDeviceConfigurations(device, logger);
        return;
      }

      FileSystem.FileSystemInstance fileSystem = FileSystem.Instance;
      AFile inbox = FileSystem.Inbox;
      // clearDeviceConfigurations builds the same pattern, so both passes work on the same set of
      // files.
      string fileSearchPattern = FileSystem.getTxtPattern(device.DeviceID.Value, 10);
      TxtActivityDevice activity = new TxtActivityDevice();
      // The device activity is pushed as IN_PROCESS before any file is touched. The same object is
      // pushed again at the end with the final status.
      activity.RequestInbox = ActivityProcess.IN_PROCESS;
      pushActivity(activity);
      int? activityRequestInbox = ActivityProcess.NOT_AVAILABLE;
      
      logger.debug("SEARCHING FOR INBOX MESSAGES ON \"{0}\" WITH PATTERN \"{1}\"..",
        inbox, fileSearchPattern);

      SortedSet<FileIO> listFiles =
        fileSystem.listFiles(inbox, fileSearchPattern);

      if (listFiles == null || listFiles.Count == 0) {
        
        logger.info("NO UNREAD INBOX MESSAGES FOR DEVICEID {0} TO DOWNLOAD.",
          device.DeviceID);
        
        activityRequestInbox = ActivityProcess.NOT_AVAILABLE; // no messages in inbox

      } else {

        int fileIndex = 1;
        int fileCount = listFiles.Count;
        // Starts as ERROR_GENERIC and becomes SUCCESS once any file is served and moved. It is
        // never reset, so with 3 files where only the second is moved, the final status is still
        // SUCCESS.
        activityRequestInbox = ActivityProcess.ERROR_GENERIC;
        
        logger.info("{0} UNREAD INBOX MESSAGES FOR DEVICEID {1} TO DOWNLOAD.",
          fileCount, device.DeviceID);

        foreach (FileIO file in listFiles) {

          try {
            // The post-increment logs the first file as #1/3 and leaves fileIndex at 2 for the
            // next one.
            logger.info("SENDING INBOX MESSAGE #{0}/{1}..", fileIndex++, fileCount);

            logger.info ("PROCESSING FILE \"{0}\"..", file);

            // A false result leaves the file in the inbox, where the same pattern lists it again
            // on the next call.
            if (!serveUserRequest(bridge, device, logger, file)) {

              logger.error("ERRORS SENDING USER-REQUEST TO DEVICE DUE PREVIOUS ERRORS!");
            
            } else {

              logger.info("USER-REQUEST SUCCESSFULLY COMPLETED!");
              // The closing line is appended before the move, so the archived file ends with it.
              file.putln("THE END!");
              
              string activityDirectory =
                FileSystem.getDeviceActivityDirectory(device.DeviceID.Value, DateTime.Now);
                
              // If the move fails, the file remains in the inbox and the status is not set to
              // SUCCESS.
              if (!file.move(activityDirectory)) {
                
                logger.error("ERRORS DURING MOVING FROM \"{0}\" TO \"{1}\"",
                  file, activityDirectory);
                  
              } else {
                
                activityRequestInbox = ActivityProcess.SUCCESS;
                logger.info("USER REQUEST SUCCESSFULLY MOVED TO \"{0}\", REQUEST " +
                  "WILL NOT BE PROCESSED ANYMORE!", activityDirectory);
              }
            }
            
          } catch (Exception exception) {
          
            logger.exception(exception);
            logger.error("ERRORS DURING PROCESSING FILE \"{0}\" DUE EXCEPTION \"{1}\"" +
              " WITH MESSAGE \"{2}\"!", file, exception.GetType().Name,
              exception.Message);
          }
        }
      }
      
      // Every listed file is disposed once, after the loop, whether it was moved or not.
      FileIO.disposeAll(listFiles);

      activity.RequestInbox = activityRequestInbox;
      pushActivity(activity);
    }
    
    /// <summary>
    /// Pushes the message through the single-argument pushActivity and appends it to the source
    /// file as a TxtHeader line. If the source is null or no longer exists, nothing is pushed or
    /// written.
    /// </summary>
    private void pushActivity (FileIO source,
      TxtMessage message, Logger logger) {
      
      if (source == null || !source.exists()) {
        
        logger.error("NO INBOX FILE AVAILABLE \"{0}\" DUE POSSIBLE GATEWAY OVERLAP OF WORK",
          source);
        return;
      }

      pushActivity(message);

      TxtHeader header = new TxtHeader();
      header.Message = message;
      
      source.putln<TxtHeader, TxtMessage>(header);
    }
    
    private bool serveUserRequest (EthernetBridge bridge, DeviceAccount device,
      Logger logger, FileIO source) {
      
      // The start time is used at the end to fill ActivityTime.
      long millisecondsTimeStart = DateTimeHelperClass.CurrentUnixTimeMillis();
      InboxRequest inboxRequest = new InboxRequest();
      
      // If parsing fails, the method returns false before any record is appended to the file.
      if (!inboxRequest.take(source, logger)) {
        
        logger.error("ERRORS PARSING USER-REQUEST \"{0}\" DUE PREVIOUS ERRORS", source);
        return false;
      }
      
      // An SMS request returns false, so putRequest leaves the file in the inbox.
      if (inboxRequest.Sms) {
        
        logger.info("RECOGNIZED SMS USER-REQUEST, " +
          "SKIPPING REQUEST DUE CURRENT COMMUNICATION WITH DEVICE");
        return false;
      }
      
      bool success = false;
      TxtActivity activity = new TxtActivity();
      
      // For a future-only file nothing is sent, but the closing ERROR_GENERIC activity below is
      // still appended to it.
      if (inboxRequest.hasOnlyFutureRequests(logger)) {
        
        logger.debug("ONLY FUTURE REQUEST FOUND ON \"{0}\", FILE SCHEDULED NEXT TIME!", source);
        
      } else {
      
        success = true;
        activity.ActivityStatus = ActivityStatus.CONNECTED;
        pushActivity(source, activity, logger);
      
        // A single attempt object is reused for every request. Its body, time and gateway are
        // cleared after the IN_PROCESS record, so later records of the same attempt don't repeat
        // the request.
        TxtActivityAttempt attempt = new TxtActivityAttempt();
        
        foreach (BinHeader binRequest in inboxRequest.ListRequests) {
        
          // betweenDates is true only for a track-update request whose begin and end are both not
          // later than now.
          bool betweenDates = false;

          if (binRequest.hasOperationID(IMessage.BIN_MEASURE_TRACK_UPDATE)) {
            
            BinMeasureKey key = binRequest.getContent<BinTrackMeasure>().Key;
            DateTime now = DateTime.Now;
            
            // A begin or end time later than now aborts the loop, so the remaining requests are
            // not sent and the result is false. For example, an end time of 10:30 at 10:00 breaks
            // here.
            if (key.BeginDateTime != null && key.BeginDateTime.Value.CompareTo(now) > 0) {
              
              logger.error("RECOGNIZED FUTURE BIN-MEASURE-KEY" +
                " DUE BEGIN-DATETIME {0} MORE THAN NOW {1}",
                key.BeginDateTime, now);
              success = false;
              break;
            }
            
            if (key.EndDateTime != null && key.EndDateTime.Value.CompareTo(now) > 0) {
              
              logger.error("RECOGNIZED FUTURE BIN-MEASURE-KEY " +
                "DUE END-DATETIME {0} MORE THAN NOW {1}",
                key.EndDateTime, now);
              success = false;
              break;
            }
            
            betweenDates = true;
            
          } else if (binRequest.hasOperationID(IMessage.BIN_SAMPLER_CONFIGURATION_UPDATE)) {

            // The sampler configuration content has blow() applied before it is recorded and sent.
            binRequest.getContent<BinSamplerConfiguration>().blow();
          }
          
          attempt.MessageOperationID = binRequest.OperationID;
          attempt.AttemptDateTime = DateTime.Now;
          attempt.AttemptStatus = ActivityProcess.IN_PROCESS;
          attempt.GatewayName = null;
          attempt.BinRequest = binRequest;
          
          pushActivity(source, attempt, logger);
          
          attempt.BinRequest = null;
          attempt.AttemptDateTime = null;
          attempt.GatewayName = null;
          
          // Device ID and MAC are stamped after the IN_PROCESS record has been written.
          binRequest.DeviceID = device.DeviceID;
          binRequest.MacAddress = device.MacAddress;

          TcpTransportMessage binRequestTransport = new TcpTransportMessage();
          binRequestTransport.Message = binRequest;
          
          TcpHeader tcpRequest =
            bridge.newTcpRequest(binRequest.MessageType, binRequestTransport);

          // Track-update requests get a 3600000 ms (one hour) timeout for this call only, and the
          // previous value is restored afterwards.
          int previousTimeout = bridge.Timeout;
          
          if (betweenDates) bridge.Timeout = 3600000;
            GatewayCoreResponse response = bridge.putCoreRequest(tcpRequest);
          if (betweenDates) bridge.Timeout = previousTimeout;

          // A failed or missing response marks the result false but does not stop the loop, so
          // later requests are still sent.
          if (response == null) {

            logger.error("UNABLE TO RECEIVE INBOX CONFIRMATION DUE RESPONSE ERRORS!");
            success = false;
            attempt.AttemptStatus = ActivityStatus.ERROR_COMMUNICATION_GENERIC;
            pushActivity(source, attempt, logger);
            
          } else if (response.ResponseSuccess) {
          
            logger.info("INBOX CORRECTLY SENT AND RECEIVED BY DEVICE!");
            
            BinHeader responseHeader = response.BinHeader;
            attempt.BinResponse = responseHeader;
            attempt.AttemptStatus = ActivityStatus.SUCCESS;
            pushActivity(source, attempt, logger);
            
          } else {
          
            logger.error("GATEWAY ERRORS DURING SENDING INBOX TO DEVICE DUE NETWORK PROBLEM?");
            attempt.AttemptStatus = ActivityStatus.ERROR_OPERATION;
            pushActivity(source, attempt, logger);
            success = false;
          }
        }
      }
      
      // The cast applies to the millisecond difference before integer division. For example, 2500
      // ms becomes 2 seconds.
      activity.ActivityTime = (int) (DateTimeHelperClass.CurrentUnixTimeMillis() -
          millisecondsTimeStart) / 1000; // seconds
      
      // FINISH is reported only when success was never cleared, which includes a file with an
      // empty request list.
      activity.ActivityStatus = success ? 
        ActivityStatus.FINISH : ActivityStatus.ERROR_GENERIC;
        
      pushActivity(source, activity, logger);
      
      return success;
    }

    /// <summary>
    /// Parses each inbox file of the device and deletes any file containing a sampler configuration
    /// update. Files that fail to parse, hold only future requests, or hold other requests only are
    /// left in place.
    /// </summary>
    private void clearDeviceConfigurations(DeviceAccount device, Logger logger) {
      
      logger.debug("ERASING CONFIGURATIONS ACTIVITY FROM INBOX FOR DEVICE {0}",
        device.DeviceID);

      FileSystem.FileSystemInstance fileSystem = FileSystem.Instance;
      AFile inbox = FileSystem.Inbox;
      string fileSearchPattern = FileSystem.getTxtPattern(device.DeviceID.Value, 10);
      SortedSet<FileIO> listFiles =
        fileSystem.listFiles(inbox, fileSearchPattern);

      if (listFiles == null || listFiles.Count == 0) {
        
        logger.info("NO INBOX MESSAGES FOR DEVICEID {0}",
          device.DeviceID);

      } else {
        
        // A single InboxRequest is reused, with take called again for each file.
        InboxRequest inboxRequest = new InboxRequest();
        
        int fileCount = listFiles.Count;
        logger.info("{0} INBOX MESSAGES FOR DEVICEID {1} TO DOWNLOAD.",
          fileCount, device.DeviceID);

        foreach (FileIO file in listFiles) {

          try {
            logger.info("PROCESSING FILE \"{0}\"..", file);

            if (!inboxRequest.take(file, logger)) {

              logger.error("ERRORS PARSING USER-REQUEST \"{0}\" DUE PREVIOUS ERRORS", file);
              continue;
            }
            
            if (inboxRequest.hasOnlyFutureRequests(logger)) {
              
              logger.debug("ONLY FUTURE REQUEST FOUND ON \"{0}\", FILE SCHEDULED NEXT TIME!", file);
              continue;
            }
            
            bool binSamplerConfigurationFound = false;
            
            foreach (BinHeader binRequest in inboxRequest.ListRequests) {
              
              // The scan stops at the first sampler configuration update found in the file.
              if (binRequest.hasOperationID(IMessage.BIN_SAMPLER_CONFIGURATION_UPDATE)){
                
                binSamplerConfigurationFound = true;
                break;
              }
            }
            
            if (binSamplerConfigurationFound) {
              
              logger.debug("FOUND SAMPLER CONFIGURATION ON FILE \"{0}\" " +
                "FOR DEVICE ID {1}. DELETING IT!!", file, device.DeviceID);
              
              // A failed delete is only logged, and the file stays in the inbox.
              if (!file.delete()) {
              
                logger.error("UNABLE TO DELETE FILE \"{0}\"!!", file);
              }
            }
            
          } catch (Exception exception) {
          
            logger.exception(exception);
            logger.error("ERRORS DURING PROCESSING FILE \"{0}\" " +
              "DUE EXCEPTION \"{1}\" WITH MESSAGE \"{2}\"!",
              file, exception.GetType().Name, exception.Message);
          }
        }
      }
      
      // The listed files are disposed once the whole cleanup loop is done.
      FileIO.disposeAll(listFiles);
    }
  }
}
