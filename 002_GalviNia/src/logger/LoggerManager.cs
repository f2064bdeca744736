using System.Collections.Concurrent;
using GalviNia.io.ethernet;
using GalviNia.message.tcp;
using GalviNia.service;
using GalviNia.utility;
using TorneLor.id;
using TorneLor.utility;
using System;
using System.Collections.Generic;

namespace GalviNia.logger {


    //
    // The logger manager takes the logger entry, writes it on a log file, and redirect the
    // log entry to a log listener, if a listener exists for that log.
    //
    public class LoggerManager : ILoggerQueue, IMonitorable {


        //
        // The singleton instance.
        //
        private static readonly LoggerManager SINGLETON;

        //
        // A queue of logs which are to be written on disk.
        //
        private readonly BlockingCollection<LoggerEntry> FILE_QUEUE = new BlockingCollection<LoggerEntry>();

        //
        // The object to be waited in order to write on disk the next logger entry.
        //
        private readonly object FILE_QUEUE_EMPTY_MUTEX = new object();

        //
        // A queue of logs which are dispatched towars a log listener;
        //
        private readonly BlockingCollection<LoggerEntry> LISTENER_QUEUE = new BlockingCollection<LoggerEntry>();

        //
        // The listener ID.
        //
        private static int LISTENERID;

        //
        // The hash map of logger listeners.
        //
        private static readonly HashMap<int?, ILoggerListener> LISTENERS;

        //
        // The logger listener dispatcher.
        //
        private LoggerListenerDispatcher dispatcher;

        private long? millis;

        /// <summary>
        /// Background consumer that takes printed entries from the listener queue and hands each to
        /// every open listener.
        /// </summary>
        private class LoggerListenerDispatcher : IMonitorable {
            private readonly LoggerManager outerInstance;

            internal LoggerListenerDispatcher(LoggerManager outerInstance) {
                this.outerInstance = outerInstance;
                System.Threading.Tasks.Task.Factory.StartNew(this.run, System.Threading.Tasks.TaskCreationOptions.LongRunning);
            }

            public bool Working {
                get {
                    return true;
                }
            }

            public bool forcefullyKill() {
                return true;
            }

            public void run() {
                bool forceExit = false;
                while (!forceExit) {
                    LoggerEntry entry = null;
                    try {
                        // Take blocks until an entry is queued; if it throws, entry stays null and
                        // the loop retries.
                        entry = outerInstance.LISTENER_QUEUE.Take();
                    } catch(Exception e) {
                        LoggingException.exception(e);
                    }
                    if (entry != null && hasListeners()) {
                        // Works on a copy of the listeners, so removing a closed one during the
                        // loop does not disturb the enumeration.
                        IEnumerator<ILoggerListener> e = LoggerManager.LoggerListeners.GetEnumerator();
                        while (e.MoveNext()) {
                            ILoggerListener listener = e.Current;
                            // Closed listeners are closed and removed before any write, so they
                            // never receive this entry.
                            if (!listener.Open) {
                                listener.close();
                                removeListener(listener.ListenerID);
                            } else if (!listener.write(entry)) {
                                listener.incErrors();
                            }
                        }
                    }
                }
            }
        }

        //
        // Initializes static objects.
        //
        static LoggerManager() {
            // The singleton must exist before the lambda runs, and the listener map before run can
            // call hasListeners.
            SINGLETON = new LoggerManager();
            LISTENERS = new HashMap<int?, ILoggerListener>();
            // The file-queue consumer starts on first use of the class and lives for the rest of
            // the process.
            System.Threading.Tasks.Task.Factory.StartNew(() => {SINGLETON.run();}, System.Threading.Tasks.TaskCreationOptions.LongRunning);
        }

        //
        // Creates a LoggerManager instance.
        //
        private LoggerManager() {
        }

        //
        // Gets the logger pool instance.
        //
        //@return the logger pool instance
        public static ILoggerQueue Instance {
            get {
                lock(typeof(LoggerManager)) {
                    return SINGLETON;
                }
            }
        }

        //
        // Gets all logger listeners.
        //
        //@return all logger listeners
        private static IList<ILoggerListener> LoggerListeners {
            get {
                List<ILoggerListener> list = new List<ILoggerListener>();
                lock(LISTENERS) {
                    list.AddRange(LISTENERS.Values);
                }
                return list;
            }
        }

        //
        // Puts the logger entry in the queue.
        //
        //@param entry the logger entry
        public virtual void writeln(LoggerEntry entry) {
            lock(this) {
                try {
                    // Add blocks only for a bounded collection; this one is unbounded, so writers
                    // never wait here.
                    this.FILE_QUEUE.Add(entry);
                } catch(Exception e) {
                    LoggingException.exception(e);
                }
            }
        }

        //
        // Flushes all pending log data.
        //
        public virtual void flush() {
            // Returns once the queue is empty, waiting up to 1234 ms between checks for the
            // consumer's notify; an entry still being processed when the count reaches zero may
            // not be finished yet.
            bool empty = false;
            while (!empty) {
                if (this.FILE_QUEUE.Count == 0) {
                    empty = true;
                    break;
                }
            TorneLor.utility.MonitorUtility.waitNotify(this.FILE_QUEUE_EMPTY_MUTEX, 1234);
            }
        }

        public bool Working {
            get {
                return true;
            }
        }

        public bool forcefullyKill() {
            return true;
        }

        //
        // Generates a listener ID.
        //
        //@return the listener ID
        public static int? genListenerID() {
            lock(typeof(LoggerManager)) {
                // IDs start at 1 and are unique within the process.
                return ++LISTENERID;
            }
        }

        //
        // Puts a logger listener in the listeners' hash map.
        //
        //@param io the Ethernet Bridge
        //@param logging the TCP logging
        public static void putListener(EthernetBridge io, TcpLogging logging) {
            lock(LISTENERS) {
                int? listenerID = LoggerManager.genListenerID();
                LoggerListener listener = new LoggerListener(listenerID, io, logging);
                LISTENERS[listenerID] = listener;
            }
        }

        //
        // Puts a logger listener in the listeners' hash map.
        //
        //@param listener the logger listener
        public static void putListener(ILoggerListener listener) {
            lock(LISTENERS) {
                // An existing listener with the same ID is replaced.
                LISTENERS[listener.ListenerID] = listener;
            }
        }

        //
        // Removes the logger listener to the hash map.
        //
        //@param listenerID the logger listener ID.
        private static void removeListener(int? listenerID) {
            lock(LISTENERS) {
                LISTENERS.Remove(listenerID);
            }
        }

        //
        // Starts the logger dispatcher.
        //
        public static void startListenerDispatcher() {
            // The check is not locked, so concurrent first calls could each create a dispatcher.
            if (LoggerManager.SINGLETON.dispatcher == null) {
                LoggerManager.SINGLETON.dispatcher = new LoggerListenerDispatcher(LoggerManager.SINGLETON);
            }
        }

        //
        // Tests whether or not the manager has logger listeners.
        //
        //@return if the manager has logger listeners
        private static bool hasListeners() {
            bool hasListeners = false;
            lock(LISTENERS) {
                hasListeners = LISTENERS.Count > 0;
            }
            return hasListeners;
        }

        public void run() {
            bool newline = false;
            bool forceExit = false;
            while (!forceExit) {
                try {
                    LoggerEntry entry = FILE_QUEUE.Take();
                    // Entries outside the logger category mask are dropped before any filter; a
                    // null category makes the test false and drops the entry.
                    if ((entry.CategoryID & ServiceContext.LoggerCategoryMask) != 0 && entry.execute(newline) && hasListeners()) {
                        // Listener forwarding depends on console output, so entries filtered from
                        // the console never reach listeners.
                        LISTENER_QUEUE.Add(entry);
                    }
                } catch(Exception t) {
                    LoggingException.exception(t);
                } finally {
                    // Runs even after an exception, so flush wakes whenever the queue drains.
                    if (FILE_QUEUE.Count == 0) {
                        TorneLor.utility.MonitorUtility.notifyAllWaiting(FILE_QUEUE_EMPTY_MUTEX);
                    }
                }
            }
        }
    }

}
