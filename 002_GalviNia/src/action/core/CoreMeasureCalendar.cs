/*
 * Pages through the device's measure calendar with GET requests. Each completed but unconfirmed
 * event is downloaded and then confirmed, and each aborted event is only confirmed. The
 * NextEventIndex of each reply is copied into the next request until it is null or END_CALENDAR,
 * or until a request fails. Events that both download and confirm are pushed into a per-device
 * MeasureCalendarEventIndex opened before the loop. That index is written back once, at the end,
 * and only if it changed.
 */
using System;
using System.Collections.Generic;

using GalviNia.account;
using GalviNia.application;
using GalviNia.core;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.tcp;
using GalviNia.measure;
using GalviNia.service;

namespace GalviNia.action.core {

  public class CoreMeasureCalendar : CoreRequest {
  
    public CoreMeasureCalendar (CoreInstance instance) : base(instance) {
    }
    
    /// <summary>
    /// The base putRequest reaches the device-level overload below only when this mask passes the
    /// check against the device's CoreRequestMask.
    /// </summary>
    protected internal override int RequestMask { get {
      return ICoreRequestMask.REQUEST_CALENDAR;
    }}
    
    protected internal override void putRequest(
        ServiceBridge bridge, DeviceAccount device, Logger logger) {

      logger.info("REQUESTING MEASURE-CALENDAR BLOCKS..");

      // The query key asks for administrator measures, complete pages and the full sampler mask.
      BinMeasureKey calendarKey = new BinMeasureKey();
      calendarKey.MeasureType = IMessage.MEASURE_ADMINISTRATOR;
      calendarKey.PageType = IMessage.MEASURE_PAGETYPE_COMPLETE;
      calendarKey.SamplerMask = ISampler.SAMPLER_FULLMASK;
      
      BinMeasureCalendar request = new BinMeasureCalendar();
      // This single request object is sent for every page; only its NextEventIndex changes between
      // iterations.
      request.Event = new BinMeasureCalendarEvent {
        Key = calendarKey,
        Index = null,
        Operator = null,
        State = new int?(0)
      };
      
      BinMeasureCalendar requestCalendar = request;

      // DeviceID must have a value here; reading Value on an empty nullable throws
      // InvalidOperationException.
      int deviceID = device.DeviceID.Value;

      MeasureCalendarEventIndex fileIndex =
        new MeasureCalendarEventIndex(deviceID, logger);

      // Keys are taken into the index before the loop so that pushKey adds to them, and putKeys
      // later writes the result.
      fileIndex.takeKeys(true);

      BinMeasureCalendar response = null;

      do {

        // On the first pass response is null and the request keeps its initial NextEventIndex;
        // later passes continue from where the previous page stopped.
        if (response != null) {

          requestCalendar.NextEventIndex = response.NextEventIndex;
        }

        BinHeader requestHeader = bridge.getBinHeader(request,
          IModifier.MODIFIER_GET, IMessage.VERSION);

        BinHeader responseHeader =
          bridge.putBinRequest<BinMeasureCalendar>(requestHeader,
          typeof(BinMeasureCalendar));

        // A failed page ends paging through break, so the while condition never reads a null
        // response; keys pushed on earlier pages are still saved below.
        if (responseHeader == null || !responseHeader.ResponseSuccess) {

          logger.error("ERRORS REQUESTING BIN-MEASURE-CALENDAR" +
            " DUE PREVIOUS ERRORS");
          response = null;
          break;
        }
            
        logger.debug("SUCCESSFULLY REQUESTED" +
          " BIN-MEASURE-CALENDAR START-INDEX {0}",
          requestCalendar.NextEventIndex);
        
        response = responseHeader.getContent <BinMeasureCalendar> ();

        if (response.hasEvents()) {

          logger.debug("SUCCESSFULLY FOUND" +
            " {0} EVENTS..", response.ListEventsSize);

          int eventsCount = 0;

          List <BinMeasureCalendarEvent> events = response.ListEvents;

          foreach (BinMeasureCalendarEvent event0 in events) {

            logger.debug("EVENT #{0}: {1}", eventsCount++, event0);

            // Both date bounds are unwrapped with Value in downloadMeasureCalendarEvent, so an
            // event missing either bound is skipped here.
            if (event0 == null || event0.Key == null ||
              event0.Key.BeginDateTime == null) {
              logger.error (
                "SKIPPING MEASURE-CALENDAR-EVENT DOWNLOAD" +
                " DUE MEASURE KEY IS UNDEFINED", event0);
              continue;
            }
            
            if (event0.Key.EndDateTime == null) {
              logger.error (
                "SKIPPING MEASURE-CALENDAR-EVENT DOWNLOAD" +
                " DUE MEASURE KEY IS UNDEFINED", event0);
              continue;
            }

            // Short-circuit order matters: confirmation is sent only after a successful download,
            // and the key is indexed only when both succeed.
            if (event0.hasState(BinMeasureCalendarEvent.STATE_COMPLETED) &&
              !event0.hasState(BinMeasureCalendarEvent.STATE_CONFIRMED)) {
              
              if (downloadMeasureCalendarEvent(bridge, logger, event0) &&
                  confirmMeasureCalendarEvent(bridge, logger, event0)) {
                  
                fileIndex.pushKey(event0);
              }

            } else if (event0.hasState(BinMeasureCalendarEvent.STATE_ABORTED)) {
              
              logger.info("FOUND ABORTED MEASURE-CALENDAR-EVENT");
              // Aborted events are confirmed without a download; the result is ignored and nothing
              // is added to the index.
              confirmMeasureCalendarEvent(bridge, logger, event0);

            } else if (event0.hasState(BinMeasureCalendarEvent.STATE_ON_PROGESS) ||
                event0.Key.EndDateTime.Equals(DateTime.Now)) {

              // Events still in progress are left untouched so that a later run can pick them up.
              logger.info("SKIPPING MEASURE-CALENDAR-EVENT DOWNLOAD " +
                "DUE MEASURE IS NOT YET COMPLETED", event0);

            } else {
              
              logger.error("RECEIVED UNMATCHING" +
                " MEASURE-CALENDAR-EVENT \"{0}\"",
                requestCalendar.Event);
            }
          }
          
        } else {

          logger.info("NO EVENTS FOUND.");
        }
        
      } while (
        response.NextEventIndex != null &&
        response.NextEventIndex != BinMeasureCalendar.END_CALENDAR
      );
      
      // Saving is skipped when no event was indexed during this run.
      if (fileIndex.hasChanges()) {
        
        logger.debug("UPDATING FILE \"{0}\" .INDEX INFORMATIONS",
          fileIndex.Name);
        fileIndex.putKeys();
      }
    }
    
    /// <summary>
    /// Runs a CoreTrackMeasure over the event's begin-to-end span and treats exactly one complete
    /// key as success. Null or zero keys is a failure, and so are two or more keys, which are
    /// logged with their count.
    /// </summary>
    private bool downloadMeasureCalendarEvent (
        ServiceBridge bridge, Logger logger, BinMeasureCalendarEvent event0) {
    
      logger.debug("DOWNLOADING MEASURE-CALENDAR-EVENT \"{0}\"..", event0);

      BinTrackMeasure request = new BinTrackMeasure {
        Key = event0.Key,
        BeginDateTime = event0.Key.BeginDateTime.Value,
        EndDateTime = event0.Key.EndDateTime.Value
      };

      CoreTrackMeasure actionTrackMeasure =
        new CoreTrackMeasure(Instance, request);
      
      // The track request completes before ListCompleteKeys is read just below.
      actionTrackMeasure.putRequest();

      bool success = false;

      SortedSet <BinMeasureKey> listCompleteKeys =
        actionTrackMeasure.ListCompleteKeys;

      if (listCompleteKeys == null || listCompleteKeys.Count == 0) {

        logger.error("FAILURE DOWNLOADING MEASURE-CALENDAR-EVENT \"{0}\".",
          event0);

      } else if (listCompleteKeys.Count > 1) {

        logger.error("THAT'S INCREDIBLE! DOWNLOADED {0} MEASURE-KEY" +
          " FOR MEASURE-CALENDAR-EVENT \"{1}\".", listCompleteKeys.Count, event0);

      } else {

        logger.info("SUCCESSFULLY DOWNLOADED" +
          " MEASURE-CALENDAR-EVENT \"{0}\".", event0);
        success = true;
      }
      return success;
    }
    
    private bool confirmMeasureCalendarEvent(
        ServiceBridge bridge, Logger logger,
        BinMeasureCalendarEvent event0) {
      
      logger.debug("CONFIRMING MEASURE-CALENDAR-EVENT \"{0}\"..", event0);
      
      // The caller's event object is changed in place, so it carries the confirmed state even if
      // the SET request below fails.
      event0.State = BinMeasureCalendarEvent.STATE_CONFIRMED;

      BinMeasureCalendar request = new BinMeasureCalendar {
        Event = event0
      };

      BinHeader requestHeader = bridge.getBinHeader(request,
        IModifier.MODIFIER_SET, IMessage.VERSION);
      
      BinHeader responseHeader =
        bridge.putBinRequest<BinMeasureCalendar>(requestHeader,
        typeof(BinMeasureCalendar));

      // Success needs a reply header that exists and reports ResponseSuccess.
      bool success =
        responseHeader != null && responseHeader.ResponseSuccess;

      if (success) {

        logger.error("SUCCESSFULLY SETTED BIN-MEASURE-CALENDAR-EVENT \"{0}\" " +
          "ON INDEX {1} TO CONFIRMED", event0, event0.Index);
        
      } else {
        
        logger.error("ERRORS SETTING BIN-MEASURE-CALENDAR-EVENT \"{0}\" " +
          "ON INDEX {1} DUE PREVIOUS ERRORS", event0, event0.Index);
      }
      
      return success;
    }
  }
}
