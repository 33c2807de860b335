/*
 * Runs a background task that takes notification messages off its own queue and calls each
 * callback subscribed to that notification's ID. Notification.Fire wraps a NotificationBase in a
 * TaskMessage.Notify and posts it to the loop registered under ID 0, so a loop with ID 0 has to
 * exist before anything fires. Subscriptions live in one static dictionary shared by all loops and
 * guarded by _evtDict_locker. That dictionary is built on the first subscribe or unsubscribe call,
 * so notifications dispatched before then reach no callbacks.
 */
using System;
using System.Collections.Generic;
using ThreeGPP_AISGStack.Diagnostic;


/*
 * CLASS : EventLoop
 * 
 * Purpose: This class provides messages dispatching and notification to all
 *          _3gppManagers (e.g. ThreeGPP, Device, and Comm Port) and the main GUI class.
 *          Instances are registered by ID and looked up with EventLoop.GetInstance().
 *          The EventLoop with ID 0 must be created at the LAUNCH of the GUI application.
 *          
 *          To post a notification to the EventLoop, call EventLoop.Notification.Fire().
 *          Subscribers register a callback per notification with
 *          EventLoop.Notification.SubscribeNotificationEvent().
 *          
 * 
 */
namespace ThreeGPPEngine.Tasks
{
    public class EventLoop : Task
    {
        static List<EventLoop> eventLoops = new List<EventLoop>();
        protected int ID;
        
        /// <summary>
        /// Linear search that returns the first loop whose ID matches, so with duplicate IDs the
        /// earliest constructed wins; returns null when no loop has that ID.
        /// </summary>
        static public EventLoop GetInstance(int ID)
        {
            foreach (EventLoop task in eventLoops)
            {
                if (task.ID == ID)
                    return task;
            }
            return null;
        }

        public int GetID()
        {
            return ID;
        }
        /* Notification */
        public delegate void NotificationEventDelegate(object sender, NotificationMessage.NotificationBase msg);
        /// <summary>
        /// Maps each notification ID to a multicast delegate, where null means no subscribers; it
        /// stays null until initializeEvtDict runs, and every read and write of it happens under
        /// _evtDict_locker.
        /// </summary>
        static Dictionary<NotificationMessage.NOTIFICATION_ID, NotificationEventDelegate> evtDict = null; // task callback
        static readonly object _evtDict_locker = new object();

        /// <summary>
        /// Pre-creates one empty entry for each of the 17 NOTIFICATION_ID values; subscribe and
        /// unsubscribe accept only IDs present here, so a new enum value must also be added here or
        /// subscribing to it returns false.
        /// </summary>
        static void initializeEvtDict()
        {
            evtDict = new Dictionary<NotificationMessage.NOTIFICATION_ID, NotificationEventDelegate>();
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.THREAD_ON_UPDATE, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.REPL_ON_PRINT, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.CODE_HIGHLIGHT, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.SCAN_ON_BEGIN, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.SCAN_ON_UPDATE, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.SCAN_ON_END, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.MUTEX_RELEASED, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.DEVICE_TABLE_CHANGED, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.DEVICE_STATUS_CHANGED, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.DEVICE_ON_AUTONOMOUS_ALARM_RESPONSE, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.DEVICE_ON_DATA_CHANGE, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.ASSIGN_ADDRESSWTYPE_COMPLETE, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.DEVICE_DISCONNECT_COMPLETE, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.AISG_DOWNLOAD_PROGRESS, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.AISG_DOWNLOAD_COMPLETE, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.DEVICE_GETINFO_UPDATE, null);
            evtDict.Add(NotificationMessage.NOTIFICATION_ID.DEVICE_GET_PRODUCTION_DATE, null);
        }

        public class Notification
        {
            static object _notifyLocker = new object();

            static public void CodeHighlight(int documentID, int f_lineno, System.Windows.Media.Color color)
            {
                Fire(new NotificationMessage.CodeOnHighlight() { documentID = documentID, f_lineno = f_lineno, color = color });
            }

            /// <summary>
            /// Always posts to the loop with ID 0, whichever thread calls it, so the callbacks run
            /// later on that loop's thread, not the caller's.
            /// </summary>
            static public void Fire(NotificationMessage.NotificationBase msg)
            {
                lock (_notifyLocker)
                {
                    // The empty notification created by the Notify constructor is replaced on the
                    // next line.
                    TaskMessage.Notify notify = new TaskMessage.Notify(1, 0, null);
                    notify.notification = msg;
                    EventLoop.GetInstance(0).TaskQPost(notify);
                }
            }

            /// <summary>
            /// Returns false only when the ID has no dictionary entry; subscribing the same
            /// delegate twice makes it run twice per notification.
            /// </summary>
            static public bool SubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID notificationID, NotificationEventDelegate newDelegate)
            {
                bool retval = false;
                lock (_evtDict_locker)
                {
                    if (null == evtDict)
                        initializeEvtDict();
                    if (evtDict.ContainsKey(notificationID))
                    {
                        NotificationEventDelegate tempDelegate = evtDict[notificationID];
                        if (null == evtDict[notificationID])
                            evtDict[notificationID] = newDelegate;
                        else
                        {
                            // Delegates are immutable, so += builds a new combined delegate that
                            // has to be stored back into the dictionary.
                            tempDelegate += newDelegate;
                            evtDict[notificationID] = tempDelegate;
                        }
                        retval = true;
                    }
                }
                return retval;
            }

            /// <summary>
            /// Removes the last occurrence of removedDelegate, and removing the only subscriber
            /// leaves null; returns true whenever the ID has an entry, even if the delegate was
            /// never subscribed.
            /// </summary>
            static public bool UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID notificationID, NotificationEventDelegate removedDelegate)
            {
                bool retval = false;
                lock (_evtDict_locker)
                {
                    if (null == evtDict)
                        initializeEvtDict();
                    if (evtDict.ContainsKey(notificationID))
                    {
                        NotificationEventDelegate tempDelegate = evtDict[notificationID];
                        if (null != tempDelegate)
                        {
                            tempDelegate -= removedDelegate;
                            evtDict[notificationID] = tempDelegate;
                        }
                        retval = true;
                    }
                }
                return retval;
            }
        }
        /* EVENT LOOP MAIN  */
        public override void Main()
        {
            while (true)
            {
                // A timeout of 0 makes TaskQPend wait with no limit for a signal; it returns null
                // if it wakes and finds the queue empty.
                TaskMessage.MessageBase message = TaskQPend(0);
                if (message != null)
                {
                    switch (message.ID)
                    {
                        /* Notification */
                        case TaskMessage.MESSAGE_ID.NOTIFY:
                            NotificationMessage.NotificationBase evtMsg = ((TaskMessage.Notify)message).notification;
                            NotificationEventDelegate handlers = null;
                            // The delegate is copied out under the lock and invoked outside it, so
                            // callbacks can subscribe or unsubscribe without blocking, and such
                            // changes apply from the next notification on.
                            lock (_evtDict_locker)
                            {
                                if ((evtDict != null) && (evtDict.ContainsKey(evtMsg.ID)))
                                    handlers = evtDict[evtMsg.ID];
                            }
                            if (handlers != null)
                            {
                                // Each subscriber runs inside its own try, so one throwing
                                // callback is logged and the rest still run.
                                foreach (NotificationEventDelegate handler in handlers.GetInvocationList())
                                {
                                    try
                                    {
                                        handler(this, evtMsg);
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Output.WriteFormatted("{0} handler failed: {1}", evtMsg.ID, e);
                                    }
                                }
                            }
                            break;
                        // Messages with any other ID are taken off the queue and dropped.
                        default:
                            break;
                    }
                }
                else
                {
                    // This goes through Notification.Fire, so on loop 0 it posts a
                    // THREAD_ON_UPDATE notification back onto this same queue.
                    this.NotifyThreadStatus(ToString(), 0, "IDLE");
                }
            }
        }

        /// <summary>
        /// The base constructor runs first, so with autostart the worker thread is already running
        /// before ID is set and the loop is added to eventLoops.
        /// </summary>
        public EventLoop(int ID, bool autostart) : base(autostart)
        {
            this.ID = ID;
            eventLoops.Add(this);
        }
    }
}
