/*
 * Drives an AISG stack to talk to an antenna sharing hub over a COM port. It starts the
 * bus-manager and device-manager tasks, finds a hub by address assignment, and keeps a table of
 * found devices keyed by HDLC device ID. Requests are posted as protocol messages to the
 * device-manager task queue. Synchronous operations reset one shared ManualResetEventSlim, post,
 * and block until a completion callback sets it or a timeout throws, so two such calls must never
 * overlap. Asynchronous results arrive as EventLoop notifications whose handlers update the table
 * and report to the window through eventAISGCommActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ThreeGPPEngine.Tasks;
using ThreeGPP_AISGStack.Protocol;
using ThreeGPP_AISGStack;
using ThreeGPP_AISGStack.Protocol.ASHMessage;
using ASHMessage = ThreeGPP_AISGStack.Protocol.ASHMessage;
using System.Windows;
using System.Runtime.CompilerServices;

namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Owns the device table and the shared wait event. InitializeAISGTasks must run first, and
    /// discovery must have added a hub entry, because most per-hub methods return early when
    /// Helper.GetDeviceDictEntryForASHDevice finds no entry.
    /// </summary>
    public class ASHConfigTool_AISGComm
    {
        /// <summary>
        /// Stack instance index used everywhere: the EventLoop, the Config arrays, task creation
        /// and lookup, and the target of every posted TaskMessage. Changing it means every lookup
        /// must agree on the new value.
        /// </summary>
        private const int aisgInstance = 0;

        /// <summary>
        /// Device-manager task created in InitializeAISGTasks. Most requests are queued on it, and
        /// several methods throw when it is null, which is how they detect that the stack was never
        /// started.
        /// </summary>
        private ThreeGPPEngine.Tasks.Task aisgTask_DeviceMgr;

        /// <summary>
        /// Single completion signal shared by all synchronous request methods. Each one resets it,
        /// posts a message and waits, and the matching OnComplete callback sets it. Because there
        /// is only one event, a second concurrent request could be released by the first request's
        /// callback.
        /// </summary>
        private ManualResetEventSlim commMethodCallWaitEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Devices found by address assignment, keyed by HDLC DeviceID. Entries are added in
        /// NotfiyEvent_AddressAssignChange and removed in NotfiyEvent_DeviceDisconnectComplete.
        /// Their MFG_MODE flag records whether factory mode is believed unlocked on the hub.
        /// </summary>
        public Dictionary<string, DeviceTableEntryBase> deviceTableDict = new Dictionary<string, DeviceTableEntryBase>();

        /// <summary>
        /// Filled by ASHDevice_OnStatusChange with the ID and address from a status notification.
        /// </summary>
        private ASH_DeviceData ash_deviceData;

        /// <summary>
        /// Reports all asynchronous and query results to the window as a message type plus payload.
        /// It is invoked without a null check, so a handler must be attached before any request is
        /// made.
        /// </summary>
        public event ASHConfigTool_Window.deleg_AISGCommActivity eventAISGCommActivity;

        public ASHConfigTool_AISGComm()
        {
        }

        /// <summary>
        /// Starts the AISG stack for one COM port: event loop, COM configuration, then the
        /// bus-manager and device-manager tasks. Only the device-manager task is kept, because
        /// requests are queued on it.
        /// </summary>
        public void InitializeAISGTasks(String comPortName)
        {

            // A null or empty port name throws before any stack state is touched.
            if (String.IsNullOrEmpty(comPortName))
            {
                throw new Exception("COM Port name is not set for the AISG Tasks to initialize");
            }

            // Constructed and not stored. This class reaches the loop afterwards only through the
            // static EventLoop.Notification.
            new EventLoop(aisgInstance, true);

            // COM settings for instance 0 are written before the tasks for that instance are
            // created below.
            Config.COM_Enabled[aisgInstance] = true;
            Config.COM_PORT[aisgInstance] = comPortName;

            // The bus-manager task is reached later only through TaskFactory.GetTaskObj, so its
            // return value is not kept.
            TaskFactory.CreateTask(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance);
            // Non-null from here on; the "thread not running" checks in the request methods rely
            // on this field.
            aisgTask_DeviceMgr = TaskFactory.CreateTask(TaskFactory.TASK_ID.THREEGPP_DEVICE_MANAGER, aisgInstance);
        }

        /// <summary>
        /// Tears the stack down only when both tasks can be looked up and the device-manager field
        /// is set. Otherwise it does nothing.
        /// </summary>
        public void UnInitializeAISGTasks()
        {
            Task busMgr = TaskFactory.GetTaskObj(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance);
            Task devMgr = TaskFactory.GetTaskObj(TaskFactory.TASK_ID.THREEGPP_DEVICE_MANAGER, aisgInstance);

            // Same three-part test as IsAISGStackTasksInitialized, so disposal is attempted only
            // when that method would report true.
            if ((busMgr != null) && (devMgr != null) && (aisgTask_DeviceMgr != null))
            {
                TaskFactory.DisposeTask();
            }
        }

        /// <summary>
        /// Reports true only when both tasks exist in the factory for instance 0 and
        /// InitializeAISGTasks stored the device manager.
        /// </summary>
        public bool IsAISGStackTasksInitialized()
        {
            bool initializedFlag = false;
            Task busMgr = TaskFactory.GetTaskObj(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance);
            Task devMgr = TaskFactory.GetTaskObj(TaskFactory.TASK_ID.THREEGPP_DEVICE_MANAGER, aisgInstance);

            // All three must hold. A factory task without the stored field, as when the tasks were
            // created elsewhere, counts as not initialized.
            if ((busMgr != null) && (devMgr != null) && (aisgTask_DeviceMgr != null))
            {
                initializedFlag = true;
            }
            return initializedFlag;
        }

        /// <summary>
        /// Starts hub discovery and returns at once. The result arrives later through
        /// NotfiyEvent_AddressAssignChange, which raises MSG_ASH_GHOST_DEVICE_FOUND or
        /// MSG_ASH_GHOST_DEVICE_NOT_FOUND.
        /// </summary>
        public void FindASHGhostDeviceByAddressAssign()
        {
            if (aisgTask_DeviceMgr == null)
            {
                throw new Exception("Device Manager thread not running!!!");
            }

            // An address-assign-with-type request is sent with default contents, so the stack
            // picks what to probe.
            ProtocolMessage.AssignAddressWType assignAddTypeMsg = new ProtocolMessage.AssignAddressWType();

            // Every request in this class uses this pattern: a TaskMessage.Protocol addressed to
            // the bus manager for instance 0, carrying the protocol message, queued on the
            // device-manager task.
            aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, assignAddTypeMsg));

            //register for notification events
            EventLoop.Notification.SubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.ASSIGN_ADDRESSWTYPE_COMPLETE, NotfiyEvent_AddressAssignChange);
            // Status changes stay subscribed after discovery succeeds, so the table keeps tracking
            // the link state. They are dropped when discovery fails or when a disconnect
            // completes.
            EventLoop.Notification.SubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.DEVICE_STATUS_CHANGED, NotifyEvent_DeviceStatusChange);
            // NotifyEvent_GetProductionDate unsubscribes itself on its first call, so only one
            // production-date notification is handled per discovery.
            EventLoop.Notification.SubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.DEVICE_GET_PRODUCTION_DATE, NotifyEvent_GetProductionDate);

            return;
        }

        /// <summary>
        /// Handles the address-assignment result. A connected hub gets a table entry, and the
        /// window is told whether a hub was found.
        /// </summary>
        private void NotfiyEvent_AddressAssignChange(Object sender, NotificationMessage.NotificationBase msg)
        {
            DeviceTableEntryBase deviceTableEntry = null;
            NotificationMessage.AssignAddressWType_Complete msgObj = msg as NotificationMessage.AssignAddressWType_Complete;
            ThreeGPPASH ashObj = null;

            // A notification of another type leaves ashObj null and is treated as "not found"
            // below.
            if (msgObj != null)
            {
                ashObj = msgObj.DeviceObject as ThreeGPPASH;
            }

            // A hub object whose link is not CONNECTED matches neither branch. Nothing is
            // unsubscribed or reported, so a later notification can still complete discovery.
            if ((ashObj != null) && (ashObj.hdlcLink.Status == HDLCLink.Status_t.CONNECTED))
            {
                // A hub already in the table keeps its existing entry. This avoids Dictionary.Add
                // throwing on a duplicate DeviceID and leaves fields set by earlier calls
                // unchanged.
                if (!deviceTableDict.TryGetValue(ashObj.hdlcLink.DeviceID, out deviceTableEntry))
                {
                    deviceTableEntry = new DeviceTableEntryBase();

                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.BUS, ashObj.hdlcLink.BusNr);
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.DEVICE_ID, ashObj.hdlcLink.DeviceID);
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.DEVICE_TYPE, ashObj.hdlcLink.DeviceType);
                    // The subunit number is fixed at 1 for a hub entry.
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.SUBUNIT_NO, 1);
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.SERIAL_NUMBER, ashObj.infoData.SerialNr);
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.PRODUCT_NUMBER, ashObj.infoData.ProdNr);
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.HW_VERSION, ashObj.infoData.HwVer);
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.SW_VERSION, ashObj.infoData.SwVer);
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.STATUS_TYPE, ashObj.hdlcLink.Status);
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.PRODUCT_DATE, ashObj.ASHProductionSWDate);

                    // The key is the same HDLC DeviceID that the later lookups use.
                    deviceTableDict.Add(ashObj.hdlcLink.DeviceID, deviceTableEntry);
                }

                //unregister for notification events
                EventLoop.Notification.UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.ASSIGN_ADDRESSWTYPE_COMPLETE, NotfiyEvent_AddressAssignChange);

                // Raised with the existing or new entry only after the address-assign subscription
                // is removed, so a handler that restarts discovery subscribes afresh.
                this.eventAISGCommActivity(AISG_COMM_MSG_TYPE.MSG_ASH_GHOST_DEVICE_FOUND, deviceTableEntry);
            }
            else if (ashObj == null)
            {
                //unregister for notification events
                EventLoop.Notification.UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.ASSIGN_ADDRESSWTYPE_COMPLETE, NotfiyEvent_AddressAssignChange);
                // On failure, status tracking is dropped too. The production-date subscription
                // stays until that notification arrives.
                EventLoop.Notification.UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.DEVICE_STATUS_CHANGED, NotifyEvent_DeviceStatusChange);

                //Notify failure to find ASH on assignaddress type...
                this.eventAISGCommActivity(AISG_COMM_MSG_TYPE.MSG_ASH_GHOST_DEVICE_NOT_FOUND, null);
            }
        }

        /// <summary>
        /// Notfiy Device Status Change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="msg"></param>
        private void NotifyEvent_DeviceStatusChange(Object sender, NotificationMessage.NotificationBase msg)
        {
            // Keeps the entry's link status current. On NOT_RESPONDING or RECONNECTING it clears
            // MFG_MODE, so the next configuration call unlocks factory mode again instead of
            // assuming the hub is still unlocked.
            NotificationMessage.DeviceStatusChanged msgObj = msg as NotificationMessage.DeviceStatusChanged;
            if (msgObj != null)
            {
                DeviceTableEntryBase deviceTableEntry = null;

                // A missing ID or an unknown device skips the table update, but the notification
                // is still forwarded to the window below.
                if (!String.IsNullOrEmpty(msgObj.DeviceID))
                {
                    deviceTableEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, msgObj.DeviceID);
                    if (deviceTableEntry != null)
                    {
                        // The status is stored for every change, not only the two that clear
                        // MFG_MODE.
                        deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.STATUS_TYPE, msgObj.Status_t);
                        // A dropped or re-established link may have lost the unlocked state on the
                        // hub, so the cached flag is reset to force a fresh UnlockFactoryMode.
                        if (msgObj.Status_t == ThreeGPP_AISGStack.Protocol.HDLCLink.Status_t.NOT_RESPONDING ||
                            msgObj.Status_t == ThreeGPP_AISGStack.Protocol.HDLCLink.Status_t.RECONNECTING)
                        {
                            deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.MFG_MODE, false);
                        }
                    }
                }

                //notify the parent window about the device status change...
                this.eventAISGCommActivity.Invoke(AISG_COMM_MSG_TYPE.MSG_ASH_GHOST_STATUS_CHANGE, msgObj);
            }
        }

        /// <summary>
        /// Final step of DisconnectFromHub. It stops disconnect and status tracking, tells the
        /// window which device went away, and removes that device from the table.
        /// </summary>
        private void NotfiyEvent_DeviceDisconnectComplete(Object sender, NotificationMessage.NotificationBase msg)
        {
            NotificationMessage.DeviceDisConnect_Complete msgObj = msg as NotificationMessage.DeviceDisConnect_Complete;

            //unregister events
            EventLoop.Notification.UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.DEVICE_DISCONNECT_COMPLETE, NotfiyEvent_DeviceDisconnectComplete);
            // Status tracking ends here, so a later discovery resubscribes it through
            // FindASHGhostDeviceByAddressAssign.
            EventLoop.Notification.UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.DEVICE_STATUS_CHANGED, NotifyEvent_DeviceStatusChange);

            // The window is notified before the entry is removed, so a handler that looks up the
            // device in the table still finds it.
            if (msg != null)
            {
                //notify the parent window about the device disconnect complete...
                this.eventAISGCommActivity.Invoke(AISG_COMM_MSG_TYPE.MSG_ASH_GHOST_DEVICE_DISCONNECTED, msgObj.DeviceID);

                DeviceTableEntryBase deviceTableEntry = null;
                // Only an entry that exists and is non-null is removed. An unknown ID changes
                // nothing.
                if (deviceTableDict.TryGetValue(msgObj.DeviceID, out deviceTableEntry))
                {
                    if (deviceTableEntry != null)
                    {
                        deviceTableDict.Remove(msgObj.DeviceID);
                    }
                }
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes first, then stores the reported production date on the
        /// matching table entry, if there is one.
        /// </summary>
        private void NotifyEvent_GetProductionDate(Object sender, NotificationMessage.NotificationBase msg)
        {
            // Unsubscribing before the lookup means a later production-date notification is
            // ignored even when this one finds no entry.
            EventLoop.Notification.UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.DEVICE_GET_PRODUCTION_DATE, NotifyEvent_GetProductionDate);
            NotificationMessage.DeviceGet_ProductionDate notifyObj = msg as NotificationMessage.DeviceGet_ProductionDate;
            DeviceTableEntryBase deviceTableEntry = null;

            // The entry is keyed by the notification's DeviceID, as in the address-assign handler.
            if (deviceTableDict.TryGetValue(notifyObj.DeviceID, out deviceTableEntry))
            {
                if (deviceTableEntry != null)
                {
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.PRODUCT_DATE, notifyObj.ProductionDate);
                }
            }
        }

        /// <summary>
        /// Forwards each firmware download progress report to the window. It stays subscribed until
        /// the download-complete handler removes it.
        /// </summary>
        private void NotfiyEvent_AISGDownloadProgress(Object sender, NotificationMessage.NotificationBase msg)
        {
            NotificationMessage.AISGDownload_Progress downloadProgressObj = msg as NotificationMessage.AISGDownload_Progress;

            if (downloadProgressObj != null)
            {
                // Only the download data is passed on; the notification object itself is not.
                this.eventAISGCommActivity.Invoke(AISG_COMM_MSG_TYPE.MSG_ASH_AISG_DOWNLOAD_STATUS, downloadProgressObj.downloadData);
            }
        }

        /// <summary>
        /// Ends a firmware download. Both download subscriptions are dropped, and the outcome is
        /// reported through a single message type.
        /// </summary>
        private void NotfiyEvent_AISGDownloadComplete(Object sender, NotificationMessage.NotificationBase msg)
        {
            //Unregister events..
            EventLoop.Notification.UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.AISG_DOWNLOAD_PROGRESS, NotfiyEvent_AISGDownloadProgress);
            // The DEVICE_GETINFO_UPDATE subscription from DoFWFileBuffDownLoadToHub is not removed
            // here; NotfiyEvent_DeviceGetInfoUpdate removes it on its own first call.
            EventLoop.Notification.UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.AISG_DOWNLOAD_COMPLETE, NotfiyEvent_AISGDownloadComplete);

            NotificationMessage.AISGDownload_Complete downloadCompleteObj = msg as NotificationMessage.AISGDownload_Complete;

            if (downloadCompleteObj != null)
            {
                // Success and failure share MSG_ASH_AISG_DOWNLOAD_COMPLETE. A null payload means
                // success, and a FailureData payload carries the reason.
                if (downloadCompleteObj.FailureData == null)
                {
                    this.eventAISGCommActivity.Invoke(AISG_COMM_MSG_TYPE.MSG_ASH_AISG_DOWNLOAD_COMPLETE, null);
                }
                else
                {
                    //handle failure...
                    this.eventAISGCommActivity.Invoke(AISG_COMM_MSG_TYPE.MSG_ASH_AISG_DOWNLOAD_COMPLETE, downloadCompleteObj.FailureData);
                }
            }
        }

        /// <summary>
        /// One-shot handler for the device info sent after a download. It copies serial, product,
        /// hardware and software versions into the table entry and reports the entry to the window.
        /// </summary>
        private void NotfiyEvent_DeviceGetInfoUpdate(Object sender, NotificationMessage.NotificationBase msg)
        {
            //Unregister events..
            EventLoop.Notification.UnsubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.DEVICE_GETINFO_UPDATE, NotfiyEvent_DeviceGetInfoUpdate);

            NotificationMessage.DeviceGetInfo_Update notifyObj = msg as NotificationMessage.DeviceGetInfo_Update;

            // The unsubscribe above has already run, so a notification for an unknown device ends
            // tracking without updating or reporting anything.
            if (msg != null)
            {
                //update the dictionary with updated devive info...
                DeviceTableEntryBase deviceEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, notifyObj.DeviceID);

                // The window is told only when the device is in the table, and it receives the
                // updated entry.
                if (deviceEntry != null)
                {
                    deviceEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.SERIAL_NUMBER, notifyObj.DeviceInfoData.SerialNr);
                    deviceEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.PRODUCT_NUMBER, notifyObj.DeviceInfoData.ProdNr);
                    deviceEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.HW_VERSION, notifyObj.DeviceInfoData.HwVer);
                    deviceEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.SW_VERSION, notifyObj.DeviceInfoData.SwVer);

                    //notify parent window the info update complete...
                    this.eventAISGCommActivity.Invoke(AISG_COMM_MSG_TYPE.MSG_ASH_GET_INFO_UPDATE, deviceEntry);
                }
            }

            return;
        }


        /// <summary>
        /// Queries which AISG ports run the AISG protocol and reports a bool per port through
        /// MSG_ASH_ACTIVE_PROTO_MODES_STATUS. It blocks up to 7 s and throws on timeout or on a
        /// failure reply. With no table entry it returns without reporting.
        /// </summary>
        public void GetHubDeviceActiveAISGProtoModes(string hubDeviceID, bool isRefresh)
        {
            string failureText = String.Empty;

            if (aisgTask_DeviceMgr == null)
            {
                throw new Exception("Device Manager thread not running!!!");
            }

            DeviceTableEntryBase deviceTableEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, hubDeviceID);

            if (deviceTableEntry == null)
            {
                return;
            }

            //get the ASH sw version and initialize active modes with default to be enabled..
            // Part by part, so 6.30.88 gives 63088 and 6.31.2 gives 63102; a version that does not parse gives 0
            Version swVersion;
            // Trailing NUL and space characters are trimmed first. A version without a third part
            // has Build -1, which Math.Max turns into 0, so 6.31 gives 63100. A single part such
            // as 6 does not parse and gives 0.
            Int32 ashSwVersion = Version.TryParse(deviceTableEntry.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.SW_VERSION).Trim('\0', ' '), out swVersion) ?
                                 swVersion.Major * 10000 + swVersion.Minor * 100 + Math.Max(swVersion.Build, 0) : 0;
            // These version-based defaults are what gets reported when the hub's reply does not
            // carry a byte.
            bool[] activeAISGProtoModes = GetDefaultActiveAISGProtocolModes(ashSwVersion);

            //Get the Active Protocol Modes from the ASH
            commMethodCallWaitEvent.Reset();
            // OnComplete_ASHMessageCommands sets the shared wait event when the reply arrives.
            ASHMessage.GetASHSystemConfigData getConfigData = new ASHMessage.GetASHSystemConfigData(hubDeviceID, OnComplete_ASHMessageCommands);

            getConfigData.GetDataPICode = ASH_SYSTEM_CONFIG_DATA_PI.CURRENT_AISG_PROTOCOL_MODES;
            // Placeholder that is not a byte. If the reply does not replace it with a byte, the
            // byte test below fails and the defaults stand.
            getConfigData.ASHSystemData = new object();

            // Reset comes before the post, so a reply that arrives before Wait starts still
            // releases it.
            aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, getConfigData));

            // 7000 ms. On timeout the reply may still arrive later and set the event, but the next
            // request resets it first.
            if (!commMethodCallWaitEvent.Wait(7000))
            {
                throw new Exception(String.Format("Get ASH System Configuration Data From Hub FAILED, communication timed out!..."));
            }

            // An empty string means the reply was not a FailureData; any text means the hub
            // reported a failure.
            failureText = CheckForFailureInThreeGPPData(getConfigData.GetThreeGPPData());
            if (!String.IsNullOrEmpty(failureText))
            {
                throw new Exception(String.Format("Get ASH System Configuration Data From Hub FAILED, {0}", failureText));
            }

            // The bitmask replaces the version defaults entirely; every port is recomputed from
            // it.
            if (getConfigData.ASHSystemData != null)
            {
                if ((getConfigData.ASHSystemData != null) && (getConfigData.ASHSystemData is byte))
                {
                    // Bit n describes port n. A clear bit leaves the port true (AISG), and a set
                    // bit makes it false. Example: 0x05 marks ports 0 and 2 false and the rest
                    // true.
                    byte activeProtocolModesData = (byte)getConfigData.ASHSystemData;

                    //set by default to active then if AISG Port modes available , update the values
                    activeAISGProtoModes = new bool[ASHConfigTool_Helper.AISG_PORTS_MAX];
                    // Only the low AISG_PORTS_MAX bits are read; higher bits are ignored.
                    for (int portNo = 0; portNo < ASHConfigTool_Helper.AISG_PORTS_MAX; portNo++)
                    {
                        activeAISGProtoModes[portNo] = true;

                        //if bit is set, bit is 0 AISG Protocol; 1= CPRI
                        if ((activeProtocolModesData & (1 << portNo)) != 0)
                        {
                            // A set bit flips the port to false.
                            activeAISGProtoModes[portNo] = false;
                        }
                    }
                }
            }

            //notify on status change
            eventAISGCommActivity.Invoke(AISG_COMM_MSG_TYPE.MSG_ASH_ACTIVE_PROTO_MODES_STATUS, activeAISGProtoModes);

            return;
        }

        /// <summary>
        /// Get AppendArrayIDModels state on the ports
        /// </summary>
        /// <param name="hubDeviceID"></param>
        /// <param name="isRefresh"></param>
        public void GetHubDevice_AppendArrayIDModelStatusForPorts(string hubDeviceID, bool isRefresh)
        {
            // Queries which ports have the append-array-ID antenna model setting and reports a
            // bool per port through MSG_ASH_GET_APPEND_ARRAY_ID_STATUS. Every port defaults to
            // false. A failure reply whose second fail code is UNSUPPORTED_PROCEDURE, or that has
            // fewer than two codes, is tolerated and the defaults are reported.
            string failureText = String.Empty;

            if (aisgTask_DeviceMgr == null)
            {
                throw new Exception("Device Manager thread not running!!!");
            }

            DeviceTableEntryBase deviceTableEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, hubDeviceID);

            if (deviceTableEntry == null)
            {
                return;
            }

            //initialize append array models to be disabled.
            bool[] appendArrayIDPortsStatus = GetDefaulAppendArrayIDPortsStatus();

            //Get the Append Array ID Status
            commMethodCallWaitEvent.Reset();
            // Same completion callback and shared wait event as the other configuration queries.
            ASHMessage.GetASHSystemConfigData getConfigData = new ASHMessage.GetASHSystemConfigData(hubDeviceID, OnComplete_ASHMessageCommands);

            getConfigData.GetDataPICode = ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL;
            // Non-byte placeholder, so without a byte reply the defaults below are reported
            // unchanged.
            getConfigData.ASHSystemData = new object();

            aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, getConfigData));

            // 7000 ms, as for the protocol-mode query.
            if (!commMethodCallWaitEvent.Wait(7000))
            {
                throw new Exception(String.Format("Get ASH System Configuration Data From Hub FAILED, communication timed out!..."));
            }

            // The reply object is cast straight to FailureData, so a successful reply must be null
            // or a FailureData for this line to pass.
            ThreeGPPData.FailureData failureObj = (ThreeGPPData.FailureData)getConfigData.GetThreeGPPData();
            failureText = CheckForFailureInThreeGPPData(failureObj);

            //In AISG Compliant mode, FW 1.10 device responds with Unsupported Procedure
            if (!String.IsNullOrEmpty(failureText) && (failureObj != null) && failureObj.FailCodes.Length > 1 &&
                failureObj.FailCodes[1] != ThreeGPPData.FailureData.FAILURE_CODE.UNSUPPORTED_PROCEDURE)
            {
                // Throws only for a failure with at least two codes whose second code is not
                // UNSUPPORTED_PROCEDURE. Any other failure falls through with the defaults.
                throw new Exception(String.Format("Get ASH System Configuration Data From Hub FAILED, {0}", failureText));
            }

            // Unlike the protocol-mode query, a set bit here means enabled. Example: 0x03 sets
            // ports 0 and 1 true and leaves the rest false.
            if ((getConfigData.ASHSystemData != null) && (getConfigData.ASHSystemData is byte))
            {
                //update the buffer with available AISG Port modes
                byte data = (byte)getConfigData.ASHSystemData;

                for (int portNo = 0; portNo < ASHConfigTool_Helper.AISG_PORTS_MAX; portNo++)
                {
                    //if bit is set, bit is 1 for Append Array Setting
                    appendArrayIDPortsStatus[portNo] = ((data & (1 << portNo)) == (1 << portNo));
                }
            }

            //notify on status change
            eventAISGCommActivity.Invoke(AISG_COMM_MSG_TYPE.MSG_ASH_GET_APPEND_ARRAY_ID_STATUS, appendArrayIDPortsStatus);

            // The report is raised on every successful path, including a tolerated
            // UNSUPPORTED_PROCEDURE failure.
            return;
        }


        /// <summary>
        /// Reads every data object of one type from the hub. It unlocks factory mode when needed,
        /// asks for the object count, then fetches the objects one by one. Each step waits up to 3
        /// minutes and throws on timeout or failure. It returns null when the hub is not in the
        /// table, an empty list when the count is 0, and otherwise one parsed object per buffer
        /// that decodes.
        /// </summary>
        public List<AntennaSharingHub_DataBase> GetAntennaDataObjectsFromHub(ASH_DATAOBJECT_TYPE dataObjType, string hubDeviceID, bool isRefresh)
        {
            List<AntennaSharingHub_DataBase> configDataList = null;
            string failureText = String.Empty;

            // 3 minutes is 180000 ms, used for every wait in this method.
            int maxTOTimeMS = (int)TimeSpan.FromMinutes(3).TotalMilliseconds; // 3 minutes

            if (aisgTask_DeviceMgr == null)
            {
                throw new Exception("Device Manager thread not running!!!");
            }

            DeviceTableEntryBase deviceTableEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, hubDeviceID);
            if (deviceTableEntry == null)
            {
                return configDataList;
            }

            // From here on the result is never null.
            configDataList = new List<AntennaSharingHub_DataBase>();

            // A refresh call skips the unlock when the entry already shows factory mode. A
            // non-refresh call always unlocks again, whatever the flag says.
            if (!isRefresh || !deviceTableEntry.GetBoolValueForKey(DeviceTableEntryBase.RECORD_ID.MFG_MODE))
            {
                #region Manufacturing Mode

                //Set Manufacturing Mode, if required
                commMethodCallWaitEvent.Reset();
                // Its reply is checked below; a failure throws before MFG_MODE is set.
                ASHMessage.UnlockFactoryMode unlockManufacturingMode = new ASHMessage.UnlockFactoryMode(hubDeviceID, OnComplete_ASHMessageCommands);
                aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, unlockManufacturingMode));

                // The same 180000 ms limit applies to the unlock step.
                if (!commMethodCallWaitEvent.Wait(maxTOTimeMS))
                {
                    throw new Exception(String.Format("Get Configuration Data-{0} FAILED, communication timed out!...", dataObjType));
                }

                // Reset again before the next request, although the count step below also resets.
                commMethodCallWaitEvent.Reset();
                failureText = CheckForFailureInThreeGPPData(unlockManufacturingMode.GetThreeGPPData());
                if (!String.IsNullOrEmpty(failureText))
                {
                    throw new Exception(String.Format("Get Configuration Data-{0} FAILED, {1}", dataObjType, failureText));
                }

                // Cached so later refreshes and the send methods can skip unlocking.
                // NotifyEvent_DeviceStatusChange and DisconnectFromHub clear it.
                deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.MFG_MODE, true);

                #endregion
            }

            #region Get Data Messages

            //Get the Count for the Data
            commMethodCallWaitEvent.Reset();
            // OnComplete_GetCountOfASHData refreshes the production date on the entry and then
            // sets the wait event.
            var getCountOfDataAckMessage = new ASHMessage.GetCountOfASHDataMessage(hubDeviceID, OnComplete_GetCountOfASHData);
            // The reply fills ASHDataCount on this object, which decides how many fetches follow.
            getCountOfDataAckMessage.ASH_Data = new ThreeGPPData.ASHDataObjectCount();
            getCountOfDataAckMessage.ASH_Data.ASHDataObjectType = dataObjType;

            aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, getCountOfDataAckMessage));

            if (!commMethodCallWaitEvent.Wait(maxTOTimeMS))
            {
                throw new Exception(String.Format("Get Configuration Data-{0} FAILED, communication timed out!...", dataObjType));
            }

            failureText = CheckForFailureInThreeGPPData(getCountOfDataAckMessage.GetThreeGPPData());
            if (!String.IsNullOrEmpty(failureText))
            {
                throw new Exception(String.Format("Get Configuration Data-{0} FAILED, {1}", dataObjType, failureText));
            }

            Int32 iIdx = 0;

            // A count of 0 or less sends no fetch and returns the empty list.
            if (getCountOfDataAckMessage.ASH_Data.ASHDataCount > 0)
            {
                //Get the actual Data..
                commMethodCallWaitEvent.Reset();
                // The first fetch is built with true and every later one with false. Example: a
                // count of 3 sends one true request, then false requests for iIdx 1 and 2, three
                // in all.
                var getDataMessage = new ASHMessage.GetASHDataMessage(true, hubDeviceID, OnComplete_ASHMessageCommands);
                   getDataMessage.ASH_Data = new ThreeGPPData.ASHDataClass();
                getDataMessage.ASH_Data.ASHDataObjectType = dataObjType;

                aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, getDataMessage));

                if (!commMethodCallWaitEvent.Wait(maxTOTimeMS))
                {
                    throw new Exception(String.Format("Get Configuration Data-{0} FAILED, communication timed out!...", dataObjType));
                }

                failureText = CheckForFailureInThreeGPPData(getDataMessage.GetThreeGPPData());
                if (!String.IsNullOrEmpty(failureText))
                {
                    throw new Exception(String.Format("Get Configuration Data-{0} FAILED, {1}", dataObjType, failureText));
                }

                // A null buffer adds nothing, but the loop still continues, so the list can hold
                // fewer objects than the count.
                if (getDataMessage.ASH_Data.ASHDataBuffer != null)
                {
                    AntennaSharingHub_DataBase ashDataObject = null;

                    // Only configuration, device-info and device-details types are decoded. Any
                    // other type yields no object and is left out of the list.
                    if (dataObjType == ASH_DATAOBJECT_TYPE.ASH_DATA_CONFIGURATION)
                    {
                        var tempConfigData = new AntennaSharingHub_ConfigData();

                        //The Read action is handled in UDP file reading itself...
                        ASHConfigTool_Helper.UpdateAntShareDataObjectFromBuffer(getDataMessage.ASH_Data.ASHDataBuffer, false, tempConfigData);

                        ashDataObject = tempConfigData;
                    }
                    else if (dataObjType == ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_INFO)
                    {
                        // A null from a parser means the buffer did not decode and is skipped.
                        ashDataObject = AntennaSharingHub_DeviceInfoData.GetDeviceInfoDataFromBuffer(getDataMessage.ASH_Data.ASHDataBuffer);
                    }
                    else if (dataObjType == ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_DETAILS)
                    {
                        ashDataObject = AntennaSharingHub_DeviceDetailsData.GetDeviceDetailDataFromBuffer(getDataMessage.ASH_Data.ASHDataBuffer);
                    }

                    // Objects are added in fetch order.
                    if (ashDataObject != null)
                    {
                        configDataList.Add(ashDataObject);
                    }
                }

                // The first object is counted here, so the loop covers the remaining count minus 1
                // fetches.
                iIdx += 1;

                // Each pass repeats the reset, post, wait and failure check, and any single
                // failure aborts the whole read with an exception.
                for (; iIdx < getCountOfDataAckMessage.ASH_Data.ASHDataCount; iIdx++)
                {
                    commMethodCallWaitEvent.Reset();
                    // The false argument selects the continuation form of the fetch, as opposed to
                    // the first request.
                    var getDataSetMessage = new ASHMessage.GetASHDataMessage(false, hubDeviceID, OnComplete_ASHMessageCommands);
                    getDataSetMessage.ASH_Data = new ThreeGPPData.ASHDataClass();
                    getDataSetMessage.ASH_Data.ASHDataObjectType = dataObjType;

                    aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, getDataSetMessage));

                    if (!commMethodCallWaitEvent.Wait(maxTOTimeMS))
                    {
                        throw new Exception(String.Format("Get Configuration Data-{0} FAILED, communication timed out!...", dataObjType));
                    }

                    failureText = CheckForFailureInThreeGPPData(getDataSetMessage.GetThreeGPPData());
                    if (!String.IsNullOrEmpty(failureText))
                    {
                        throw new Exception(String.Format("Get Configuration Data-{0} FAILED, {1}", dataObjType, failureText));
                    }

                    // Same per-type decoding as for the first object.
                    if (getDataSetMessage.ASH_Data.ASHDataBuffer != null)
                    {
                        AntennaSharingHub_DataBase ashDataObject = null;

                        if (dataObjType == ASH_DATAOBJECT_TYPE.ASH_DATA_CONFIGURATION)
                        {
                            var tempConfigData = new AntennaSharingHub_ConfigData();

                            //The Read action is handled in UDP file reading itself...
                            ASHConfigTool_Helper.UpdateAntShareDataObjectFromBuffer(getDataSetMessage.ASH_Data.ASHDataBuffer, false, tempConfigData);

                            ashDataObject = tempConfigData;
                        }
                        else if (dataObjType == ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_INFO)
                        {
                            ashDataObject = AntennaSharingHub_DeviceInfoData.GetDeviceInfoDataFromBuffer(getDataSetMessage.ASH_Data.ASHDataBuffer);
                        }
                        else if (dataObjType == ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_DETAILS)
                        {
                            ashDataObject = AntennaSharingHub_DeviceDetailsData.GetDeviceDetailDataFromBuffer(getDataSetMessage.ASH_Data.ASHDataBuffer);
                        }

                        if (ashDataObject != null)
                        {
                            configDataList.Add(ashDataObject);
                        }
                    }
                }
            }
            #endregion

            // Objects come back in the order the hub returned them.
            return configDataList;
        }

        /// <summary>
        /// Picks per-port defaults from the hub software version: at 63088 or above every port
        /// starts true, below it every port starts false. Example: 6.30.88 gives 63088 and true,
        /// 6.30.87 gives 63087 and false, and an unparsable version (0) gives false.
        /// </summary>
        private bool[] GetDefaultActiveAISGProtocolModes(int ashVersion)
        {
            bool[] activeAISGProtoModes = null;

            // 63088 is the encoded form of 6.30.88 under the Major*10000 + Minor*100 + Build
            // scheme.
            if (ashVersion >= 63088)
            {
                activeAISGProtoModes = new bool[ASHConfigTool_Helper.AISG_PORTS_MAX];
                for (int portNo = 0; portNo < ASHConfigTool_Helper.AISG_PORTS_MAX; portNo++)
                {
                    activeAISGProtoModes[portNo] = true;
                }
            }
            else
            {
                activeAISGProtoModes = new bool[ASHConfigTool_Helper.AISG_PORTS_MAX];
                for (int portNo = 0; portNo < ASHConfigTool_Helper.AISG_PORTS_MAX; portNo++)
                {
                    activeAISGProtoModes[portNo] = false;
                }
            }

            return activeAISGProtoModes;
        }

        /// <summary>
        /// Returns a fresh array of AISG_PORTS_MAX entries, all false, used when the hub reports no
        /// append-array-ID settings.
        /// </summary>
        private bool[] GetDefaulAppendArrayIDPortsStatus()
        {
            bool[] appendArrayIDPortsStatus = new bool[ASHConfigTool_Helper.AISG_PORTS_MAX];

            for (int portNo = 0; portNo < ASHConfigTool_Helper.AISG_PORTS_MAX; portNo++)
            {
                appendArrayIDPortsStatus[portNo] = false;
            }

            return appendArrayIDPortsStatus;
        }


        /// <summary>
        /// Relocks factory mode if the entry shows it unlocked, then queues a disconnect and
        /// returns true. The disconnect itself completes later in
        /// NotfiyEvent_DeviceDisconnectComplete. It returns false for an empty ID or a device not
        /// in the table.
        /// </summary>
        public bool DisconnectFromHub(string hubDeviceID)
        {
            bool result = false;

            if (String.IsNullOrEmpty(hubDeviceID))
            {
                return false;
            }

            DeviceTableEntryBase deviceTableEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, hubDeviceID);

            if (deviceTableEntry == null)
            {
                return result;
            }

            // The status is read here, but the return value plays no part in the steps that
            // follow.
            deviceTableEntry.GetThreeGPPDeviceStatusTypeForKey(DeviceTableEntryBase.RECORD_ID.STATUS_TYPE);

            // Reset here covers the lock wait below. When no lock is needed nothing waits on it.
            commMethodCallWaitEvent.Reset();

            //Send Lock mfg mode request
            if (deviceTableEntry.GetBoolValueForKey(DeviceTableEntryBase.RECORD_ID.MFG_MODE))
            {
                // On_Complete_LockMfgMode sets the wait event whatever the reply says, so this
                // step only fails by timing out.
                ASHMessage.LockFactoryMode lockManufacturingMode = new ASHMessage.LockFactoryMode(hubDeviceID, On_Complete_LockMfgMode);
                aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, lockManufacturingMode));

                // 5000 ms, shorter than the 7000 ms used by the other calls.
                if (!commMethodCallWaitEvent.Wait(5000))
                {
                    throw new Exception(String.Format("DisconnectFromHub FAILED: Lock Manufacturing Mode timed out!..."));
                }

                // The flag is cleared only after a reply has been received.
                commMethodCallWaitEvent.Reset();

                deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.MFG_MODE, false);
            }

            // Subscribed before the disconnect is queued, so the completion notification is not
            // missed.
            EventLoop.Notification.SubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.DEVICE_DISCONNECT_COMPLETE, NotfiyEvent_DeviceDisconnectComplete);

            //Send Disconnect
            ProtocolMessage.Disconnect disconnect = new ProtocolMessage.Disconnect(hubDeviceID);
            // Queued without waiting; no reply is checked here.
            aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, disconnect));

            // True means the disconnect was queued, not that it has completed.
            result = true;

            return result;
        }

        /// <summary>
        /// Writes a configuration buffer to the hub. It unlocks factory mode first when the entry
        /// does not show it unlocked, then sends a copy of the buffer, waiting 7000 ms for each
        /// step. It throws on timeout or failure, returns false when the hub is not in the table,
        /// and otherwise returns true.
        /// </summary>
        public bool SendASHConfigData(string hubDeviceID, byte[] configDataBuffer)
        {
            bool result = true;
            String failureText = String.Empty;

            DeviceTableEntryBase deviceTableEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, hubDeviceID);

            if (deviceTableEntry == null)
            {
                return false;
            }

            // Unlike GetAntennaDataObjectsFromHub, there is no refresh override: the cached flag
            // alone decides whether to unlock.
            if (!deviceTableEntry.GetBoolValueForKey(DeviceTableEntryBase.RECORD_ID.MFG_MODE))
            {
                //Set Manufacturing Mode
                commMethodCallWaitEvent.Reset();
                ASHMessage.UnlockFactoryMode unlockManufacturingMode = new ASHMessage.UnlockFactoryMode(hubDeviceID, OnComplete_ASHMessageCommands);
                aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, unlockManufacturingMode));

                if (!commMethodCallWaitEvent.Wait(7000))
                {
                    throw new Exception(String.Format("Send Configuration Data to HUB FAILED, communication timed out!..."));
                }

                commMethodCallWaitEvent.Reset();
                failureText = CheckForFailureInThreeGPPData(unlockManufacturingMode.GetThreeGPPData());
                if (!String.IsNullOrEmpty(failureText))
                {
                    throw new Exception(String.Format("Send Configuration Data to HUB FAILED, {0}", failureText));
                }

                deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.MFG_MODE, true);
            }

            // Reset before the data request, so the unlock reply cannot release the wait below.
            commMethodCallWaitEvent.Reset();

            //Send Data...
            var hubTask = TaskFactory.GetTaskObj(TaskFactory.TASK_ID.THREEGPP_DEVICE_MANAGER, aisgInstance);

            // OnComplete_SetASHData does not set the event when the hub is NOT_RESPONDING, so that
            // case surfaces here as a timeout.
            var setDataMessage = new ASHMessage.SetASHDataMessage(hubDeviceID, OnComplete_SetASHData);
            setDataMessage.ASH_Data = new ThreeGPPData.ASHDataClass();
            setDataMessage.ASH_Data.ASHDataObjectType = ASH_DATAOBJECT_TYPE.ASH_DATA_CONFIGURATION;
            // The buffer is copied into a new array, so the caller can reuse its array once the
            // message is queued.
            setDataMessage.ASH_Data.ASHDataBuffer = new byte[configDataBuffer.Length];

            Array.Copy(configDataBuffer, setDataMessage.ASH_Data.ASHDataBuffer, configDataBuffer.Length);

            // The message is queued on the task returned by the factory lookup for the device
            // manager, not on the stored field.
            hubTask.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, setDataMessage));

            // 7000 ms covers the whole configuration write.
            if (!commMethodCallWaitEvent.Wait(7000))
            {
                throw new Exception(String.Format("Send Configuration Data To HUB FAILED, communication timed out!..."));
            }

            failureText = CheckForFailureInThreeGPPData(setDataMessage.GetThreeGPPData());
            if (!String.IsNullOrEmpty(failureText))
            {
                throw new Exception(String.Format("Send Configuration Data To HUB FAILED, {0}", failureText));
            }

            return result;
        }


        /// <summary>
        /// Writes one system configuration item. The PI code goes in the type byte, and only
        /// APPEND_ARRAY_ID_ANT_MODEL carries a one-byte payload; every other type sends no data.
        /// Factory mode handling, the timeouts and the return values are the same as in
        /// SendASHConfigData.
        /// </summary>
        public bool SendASHSystemConfigData(string hubDeviceID, ASH_SYSTEM_CONFIG_DATA_PI systemConfigType, object dataObject)
        {
            bool result = true;
            String failureText = String.Empty;

            DeviceTableEntryBase deviceTableEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, hubDeviceID);

            if (deviceTableEntry == null)
            {
                return false;
            }

            if (!deviceTableEntry.GetBoolValueForKey(DeviceTableEntryBase.RECORD_ID.MFG_MODE))
            {
                //Set Manufacturing Mode
                commMethodCallWaitEvent.Reset();
                ASHMessage.UnlockFactoryMode unlockManufacturingMode = new ASHMessage.UnlockFactoryMode(hubDeviceID, OnComplete_ASHMessageCommands);
                aisgTask_DeviceMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, unlockManufacturingMode));

                if (!commMethodCallWaitEvent.Wait(7000))
                {
                    throw new Exception(String.Format("Send System Configuration Data to HUB FAILED, communication timed out!..."));
                }

                commMethodCallWaitEvent.Reset();
                failureText = CheckForFailureInThreeGPPData(unlockManufacturingMode.GetThreeGPPData());
                if (!String.IsNullOrEmpty(failureText))
                {
                    throw new Exception(String.Format("Send System Configuration Data to HUB FAILED, {0}", failureText));
                }

                deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.MFG_MODE, true);
            }

            commMethodCallWaitEvent.Reset();

            //Send Data...
            var hubTask = TaskFactory.GetTaskObj(TaskFactory.TASK_ID.THREEGPP_DEVICE_MANAGER, aisgInstance);

            //Build the message
            var setConfigMessage = new ASHMessage.SetASHSystemConfigMessage(hubDeviceID, OnComplete_SetASHSystemConfig);
            setConfigMessage.ASH_SystemConfigData = new ThreeGPPData.ASHSystemConfigDataClass();
            // The enum value is narrowed to a byte for the wire field.
            setConfigMessage.ASH_SystemConfigData.SystemDataType = (byte)systemConfigType;

            // For this type the payload is the per-port bitmask that
            // GetHubDevice_AppendArrayIDModelStatusForPorts reads back, where bit n enables port
            // n.
            if (systemConfigType == ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL)
            {
                setConfigMessage.ASH_SystemConfigData.SystemDataBuffer = new byte[1];
                // Unboxing requires dataObject to be a boxed byte. An int or another type throws
                // InvalidCastException here.
                setConfigMessage.ASH_SystemConfigData.SystemDataBuffer[0] = (byte)dataObject;

            }
            else
            {
                // All other PI codes are sent without data.
                setConfigMessage.ASH_SystemConfigData.SystemDataBuffer = null;
            }

            // OnComplete_SetASHSystemConfig holds back the event for a NOT_RESPONDING hub, which
            // turns into the timeout below.
            hubTask.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null, setConfigMessage));

            if (!commMethodCallWaitEvent.Wait(7000))
            {
                throw new Exception(String.Format("Send System Configuration Data To HUB FAILED, communication timed out!..."));
            }

            failureText = CheckForFailureInThreeGPPData(setConfigMessage.GetThreeGPPData());
            if (!String.IsNullOrEmpty(failureText))
            {
                throw new Exception(String.Format("Send System Configuration Data To HUB FAILED, {0}", failureText));
            }

            return result;
        }

        /// <summary>
        /// Starts a firmware download and returns at once. Progress, completion and the refreshed
        /// device info arrive through the three handlers subscribed here, which remove themselves
        /// as described in each handler.
        /// </summary>
        public void DoFWFileBuffDownLoadToHub(string hubDeviceID, string FWFileName)
        {
            //register events
            EventLoop.Notification.SubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.AISG_DOWNLOAD_PROGRESS, NotfiyEvent_AISGDownloadProgress);
            EventLoop.Notification.SubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.AISG_DOWNLOAD_COMPLETE, NotfiyEvent_AISGDownloadComplete);
            EventLoop.Notification.SubscribeNotificationEvent(NotificationMessage.NOTIFICATION_ID.DEVICE_GETINFO_UPDATE, NotfiyEvent_DeviceGetInfoUpdate);

            // The download task message is addressed to the bus manager for instance 0, the same
            // routing as the protocol requests.
            TaskMessage.AISGDownloadTask aisgDownloadTaskMsg = new TaskMessage.AISGDownloadTask(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, aisgInstance, null);
            aisgDownloadTaskMsg.HubDeviceID = hubDeviceID;
            aisgDownloadTaskMsg.FWFileName = FWFileName;

            // This goes through the stored device-manager field, so InitializeAISGTasks must have
            // run.
            aisgTask_DeviceMgr.TaskQPost(aisgDownloadTaskMsg);
        }

        /// <summary>
        /// Completion for the count request. It copies the hub's production date into the table
        /// entry, then releases the waiting caller.
        /// </summary>
        private void OnComplete_GetCountOfASHData(object sender, ProtocolMessage.InvokeEventArgs args)
        {
            // A non-device sender makes this cast throw before the event is set, which leaves the
            // caller to time out.
            var hub = (ThreeGPPDevice)sender;
            var ash = hub as ThreeGPPASH;

            if (ash != null)
            {
                DeviceTableEntryBase deviceTableEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, ash.hdlcLink.DeviceID);

                if (deviceTableEntry != null)
                {
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.PRODUCT_DATE, ash.ASHProductionSWDate);
                }
            }

            // Set after the table update, so the caller sees the updated production date once Wait
            // returns.
            commMethodCallWaitEvent.Set();
        }

        /// <summary>
        /// Shared completion for unlock, system-config queries and data fetches. It refreshes the
        /// production date like OnComplete_GetCountOfASHData and releases the waiting caller. Reply
        /// data is read by the caller from the message object, not here.
        /// </summary>
        private void OnComplete_ASHMessageCommands(object sender, ProtocolMessage.InvokeEventArgs args)
        {
            var hub = (ThreeGPPDevice)sender;
            var ash = hub as ThreeGPPASH;

            if (ash != null)
            {
                DeviceTableEntryBase deviceTableEntry = Helper.GetDeviceDictEntryForASHDevice(deviceTableDict, ash.hdlcLink.DeviceID);

                if (deviceTableEntry != null)
                {
                    deviceTableEntry.SetEntry(DeviceTableEntryBase.RECORD_ID.PRODUCT_DATE, ash.ASHProductionSWDate);
                }
            }

            // Set on every reply, success or failure; callers check for failure afterwards through
            // CheckForFailureInThreeGPPData.
            commMethodCallWaitEvent.Set();
        }

        /// <summary>
        /// Completion for a configuration write. It releases the waiting caller unless the sender
        /// is a hub whose link is NOT_RESPONDING; a null or non-hub sender still releases it.
        /// </summary>
        private void OnComplete_SetASHData(object sender, ProtocolMessage.InvokeEventArgs args)
        {
            ThreeGPPASH hubDeviceObj = null;

            if (sender != null)
            {
                hubDeviceObj = sender as ThreeGPPASH;
            }

            bool result = true;
            // Only NOT_RESPONDING holds the event back; RECONNECTING and other states still
            // release it.
            if ((hubDeviceObj != null) && (hubDeviceObj.hdlcLink.Status == HDLCLink.Status_t.NOT_RESPONDING))
            {
                result = false;
            }
            // When the event is not set, SendASHConfigData times out after 7000 ms and throws.
            if (result)
            {
                commMethodCallWaitEvent.Set();
            }
        }

        /// <summary>
        /// Same rule as OnComplete_SetASHData, applied to system-config writes.
        /// </summary>
        private void OnComplete_SetASHSystemConfig(object sender, ProtocolMessage.InvokeEventArgs args)
        {
            ThreeGPPASH hubDeviceObj = null;

            if (sender != null)
            {
                hubDeviceObj = sender as ThreeGPPASH;
            }

            bool result = true;
            // A hub that is NOT_RESPONDING leaves SendASHSystemConfigData to time out.
            if ((hubDeviceObj != null) && (hubDeviceObj.hdlcLink.Status == HDLCLink.Status_t.NOT_RESPONDING))
            {
                result = false;
            }
            if (result)
            {
                commMethodCallWaitEvent.Set();
            }
        }

        /// <summary>
        /// Completion for the factory-mode lock sent by DisconnectFromHub. The reply is checked
        /// into a local message, and the waiting caller is released regardless of the result.
        /// </summary>
        private void On_Complete_LockMfgMode(object sender, ProtocolMessage.InvokeEventArgs args)
        {
            var device = (ThreeGPPDevice)sender;
            StringBuilder builder = new StringBuilder("Lock Mfg Mode ");

            if (args != null)
            {
                var argv = args.paramList;
                int argc = (argv != null) ? argv.Count : 0;

                // There is no expected-type list, so a single null argument counts as success and
                // a single FailureData appends its first fail code to the builder.
                CheckForErrorsInResponse(builder, device, null, argc, argv);
            }

            // Set on every reply, which is why the lock step in DisconnectFromHub can only fail by
            // timing out.
            commMethodCallWaitEvent.Set();
        }

        /// <summary>
        /// Records the device ID and address from a status notification in ash_deviceData,
        /// replacing any earlier record. Notifications with an empty ID leave the old record in
        /// place.
        /// </summary>
        private void ASHDevice_OnStatusChange(Object sender, NotificationMessage.NotificationBase msg)
        {
            var statusMsg = (NotificationMessage.DeviceStatusChanged)msg;

            if (!String.IsNullOrEmpty(statusMsg.DeviceID))
            {
                // A new object each time, so earlier references to the old record are not changed.
                ash_deviceData = new ASH_DeviceData();
                ash_deviceData.ASH_DeviceID = statusMsg.DeviceID;
                ash_deviceData.Address = statusMsg.Addr;
            }
        }

        #region Helpers

        /// <summary>
        /// check if response is proper
        /// </summary>
        /// <param name="MESSAGE"></param>
        /// <param name="device"></param>
        /// <param name="expectedThreeGPPDataList"></param>
        /// <param name="argc"></param>
        /// <param name="argv"></param>
        /// <returns></returns>
        private bool CheckForErrorsInResponse(StringBuilder MESSAGE, ThreeGPPDevice device, List<Object> expectedThreeGPPDataList,
            int argc, List<Object> argv)
        {
            // Checks a reply's argument list and appends failure text to MESSAGE. It returns true
            // for an empty list, for a single null argument when no types are expected, and when
            // each argument matches its expected type. Matching means the exact type or its
            // immediate base type.
            bool result = false;

            // Empty replies count as success.
            if ((argc == 0) || ((argv != null) && (argv.Count == 0)))
            {
                //This usecase happens in Device Info Update case when ASH sends AISG Standard Responses (UART EN ACK)...
                return true;
            }

            // Without expected types, exactly one argument is accepted, and it must be null to
            // succeed.
            if ((expectedThreeGPPDataList == null) && (argc == 1))
            {
                // Any non-null single argument fails. Only a FailureData adds text, so other types
                // fail silently.
                result = (argv[0] == null);

                // Exact type comparison, so a subclass of FailureData is not recognised here.
                if ((argv[0] != null) && argv[0].GetType() == typeof(ThreeGPPData.FailureData))
                {
                    var failure = argv[0] as ThreeGPPData.FailureData;

                    if ((failure.FailCodes != null) && (failure.FailCodes.Length > 0))
                    {
                        MESSAGE.Append(String.Format("Failed: Reason {0}", failure.FailCodes[0]));
                    }
                    else
                    {
                        MESSAGE.Append(String.Format("Failed!"));
                    }
                }
            }
            else if ((expectedThreeGPPDataList != null) && (argc > 0) && (argc <= expectedThreeGPPDataList.Count))
            {
                // Starts true and stops at the first position that fails.
                result = true;
                // Example: with expected types [A, B], the loop checks argv[0] against A, then
                // argv[1] against B, unless the first check already failed.
                for (int idx = 0; (result && (idx < expectedThreeGPPDataList.Count)); idx++)
                {
                    ThreeGPPData.FailureData failureObj = argv[idx] as ThreeGPPData.FailureData;
                    // A derived type matches only one level deep. A grandchild of the expected
                    // type fails.
                    result = ((argv[idx].GetType() == (Type)expectedThreeGPPDataList[idx]) || (argv[idx].GetType().BaseType == (Type)expectedThreeGPPDataList[idx]));

                    // A FailureData fails even when it matches the expected type, because the hub
                    // reported an error.
                    if (argv[idx].GetType() == typeof(ThreeGPPData.FailureData))
                    {
                        result = false;

                        if ((failureObj.FailCodes != null) && (failureObj.FailCodes.Length > 0))
                        {
                            MESSAGE.Append(String.Format("Failed: Reason {0}", failureObj.FailCodes[0]));
                        }
                        else
                        {
                            MESSAGE.Append(String.Format("Failed!"));
                        }
                    }
                    else if (!result)
                    {
                        MESSAGE.Append(String.Format("Failed: Unexpected argument!"));
                    }
                }
            }
            else
            {
                // Reached when the argument count is not one of the accepted shapes, for example
                // more arguments than expected types.
                MESSAGE.Append(String.Format("Failed: Unexpected argument!"));
            }

            return result;
        }

        /// <summary>
        /// Confirm whether response for all the ASH Device Transaction is successfull or not
        /// </summary>
        /// <param name="argv"></param>
        /// <returns></returns>
        private bool CheckForErrorsInResponse(List<Object> argv)
        {
            // Scans a transaction's replies for ASH data groups carrying failure data. It writes
            // the reason into that group's errorString_Message and returns false at the first
            // failure. A null or empty list returns false; a list with no failing group returns
            // true.
            bool result = false;
            StringBuilder MESSAGE = new StringBuilder();
            ThreeGPPData.ASHDataGroupBase ashDataObjectGroup = null;

            // An absent reply counts as failure here, the opposite of the other overload.
            if ((argv == null) || ((argv != null) && (argv.Count == 0)))
            {
                return result;
            }

            int totalCount = argv.Count();
            result = true;

            for (int idx = 0; (result && (idx < totalCount)); idx++)
            {
                // Only types whose immediate base is ASHDataGroupBase are picked up; other
                // arguments are skipped.
                if (argv[idx].GetType().BaseType == typeof(ThreeGPPData.ASHDataGroupBase))
                {
                    ashDataObjectGroup = argv[idx] as ThreeGPPData.ASHDataGroupBase;
                }

                // The failure text goes onto the group object so the caller can show it per group.
                if ((ashDataObjectGroup != null) && (ashDataObjectGroup.FailureData_Object != null))
                {
                    if ((ashDataObjectGroup.FailureData_Object.FailCodes != null) &&
                        (ashDataObjectGroup.FailureData_Object.FailCodes.Length > 0))
                    {
                        MESSAGE.Append("Failed!: Reasons ");
                        foreach (var failReason in ashDataObjectGroup.FailureData_Object.FailCodes)
                        {
                            MESSAGE.Append(String.Format("{0}", failReason));
                        }
                    }
                    else
                    {
                        MESSAGE.Append(String.Format("Failed!: Reason {0}", ashDataObjectGroup.FailureData_Object.FailureCode));
                    }

                    //conside it as error
                    ashDataObjectGroup.errorString_Message = MESSAGE.ToString();
                    // Ends the loop; later groups are not examined.
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Turns a reply object into failure text for the request methods. The empty string means
        /// "no failure", since any non-FailureData reply, null included, returns it. Example: codes
        /// X and Y give "\nReasons:  X; Y; ", and no codes gives "Reason" plus FailureCode.
        /// </summary>
        private String CheckForFailureInThreeGPPData(Object retDataObj)
        {
            StringBuilder errorMessage = new StringBuilder();

            ThreeGPPData.FailureData failureData = null;

            // Only an exact FailureData instance or a subclass counts as a failure, as the is test
            // decides.
            if ((retDataObj == null) || ((retDataObj != null) && !(retDataObj is ThreeGPPData.FailureData)))
            {
                return String.Empty;
            }

            failureData = retDataObj as ThreeGPPData.FailureData;

            // When there is a list of fail codes, all of them are reported, each followed by "; ".
            if ((failureData.FailCodes != null) && (failureData.FailCodes.Length > 0))
            {
                errorMessage.Append("\nReasons:  ");

                foreach (var failReason in failureData.FailCodes)
                {
                    errorMessage.Append(String.Format("{0}; ", failReason));
                }
            }
            else
            {
                // Falls back to the single FailureCode when the list is null or empty, so a
                // failure always produces non-empty text.
                errorMessage.Append(String.Format("Reason {0}", failureData.FailureCode));
            }

            return errorMessage.ToString();
        }
        #endregion Helpers

        /// <summary>
        /// Plain holder for the device ID and bus address taken from a status notification.
        /// </summary>
        public class ASH_DeviceData
        {
            public string ASH_DeviceID { get; set; }
            public Int32 Address { get; set; }
        }
    }
}
