/*
 * Runs the device manager task: a loop that takes task messages, routes protocol requests to
 * per-device objects kept in a dictionary keyed by unique ID, and then steps a small state machine
 * that serves one device at a time. A device with pending messages is put on a high or normal run
 * queue by the priority of its head message. The scheduler picks a device from those queues,
 * builds its frame, posts it to the bus manager, waits for the response, hands it back to the
 * device, and then requeues the device. Completion callbacks reply to the task that sent the
 * commission or clear request, or fire notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ThreeGPP_AISGStack.Protocol;
using static ThreeGPP_AISGStack.Protocol.ProtocolMessage;
using ThreeGPPType = ThreeGPP_AISGStack.Protocol.ThreeGPPType;
using ThreeGPP_AISGStack.Diagnostic;
using ThreeGPPEngine.Managers;

namespace ThreeGPPEngine.Tasks
{
    /// <summary>
    /// Device Manager task
    /// Pass received responses to corresponding devices
    /// </summary>
    ///
    public class ThreeGPPDeviceManager : Task
    {
        /// <summary>
        /// A dictionary containing the physical devices supported by this manager
        /// </summary>
        /// 
        private Dictionary<string, ThreeGPPDevice> deviceDict = new Dictionary<string, ThreeGPPDevice>();

        /// <summary>
        /// Points at whichever run queue the selected device was last peeked from, so that OS_YIELD
        /// removes the entry from the right queue.
        /// </summary>
        private Queue<ThreeGPPDevice> schedulerQ;
        /// <summary>
        /// Normal priority Run Queue for tasks
        /// </summary>
        /// 
        private Queue<ThreeGPPDevice> prioNormalQ = new Queue<ThreeGPPDevice>();

        /// <summary>
        /// High priority Run Queue for tasks
        /// </summary>
        /// 
        private Queue<ThreeGPPDevice> prioHighQ = new Queue<ThreeGPPDevice>();

        // Instance of a device scanner task
        private Task m_3gppScanner = null;

        /// <summary>
        /// Lookup by unique ID; returns null when the key is absent.
        /// </summary>
        private ThreeGPPDevice getDevice(string uniqueID)
        {
            if (deviceDict.ContainsKey(uniqueID))
            {
                return deviceDict[uniqueID];
            }
            return null;
        }

        /// <summary>
        /// Linear scan over every device; the first one whose link address matches wins, and null
        /// means the address is free.
        /// </summary>
        private ThreeGPPDevice getDevice(byte address)
        {
            foreach (KeyValuePair<string, ThreeGPPDevice> entry in deviceDict)
            {
                if (entry.Value.hdlcLink.Address == address)
                {
                    return entry.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true and fills deviceObj only when the unique ID is registered.
        /// </summary>
        private bool getDevice(string uniqueID, ref ThreeGPPDevice deviceObj)
        {
            deviceObj = getDevice(uniqueID);
            return deviceObj != null;
        }
        /// <summary>
        /// Retrieves the first available address given a physical device's uniqueID.
        /// If the uniqueID already exists, return the first available device address.
        /// </summary>
        /// <param name="uniqueID"></param>
        /// <param name="addr"></param>
        /// <returns></returns>
        /// 
        private bool getNextAvailableAddress(string uniqueID, out byte addr)
        {
            // Returns false when the ID is already registered, with addr set to that device's
            // address; otherwise returns true with the lowest free address. Example: with devices
            // at 1, 2 and 4, a new ID gets 3.
            bool bAvAddr = false;
            addr = 0;
            ThreeGPPDevice obj = getDevice(uniqueID);

            if (obj != null)
            {
                addr = obj.hdlcLink.Address;
            }
            else
            {
                // Address search starts at 1, so address 0 is never handed out here.
                addr = 1;
                while (getDevice(addr) != null)
                {
                    addr++;
                }
                bAvAddr = true;
            }
            return bAvAddr;
        }
        /// <summary>
        /// Classify the run queues according to the priority of the device
        /// </summary>
        /// <param name="device"></param>
        /// 
        public void OS_SCHEDULE(ThreeGPPDevice device)
        {
            //  Check to Manager whether Device has a task to run
            if ((device != null) && (device.pmsgQ.Count > 0))
            {
                // The head message decides the queue, so a device whose next message is HIGH is
                // served before any NORMAL one. Messages of any other priority leave the device
                // unqueued, and a device may be queued more than once.
                ProtocolBase pmsg = device.pmsgQ.Peek();
                if (pmsg.priority == Priority_t.HIGH)
                {
                    prioHighQ.Enqueue(device);
                }
                else if (pmsg.priority == Priority_t.NORMAL)
                {
                    prioNormalQ.Enqueue(device);
                }
            }
        }

        /// <summary>
        /// Check the status of the device whether it ready for scheduling
        /// </summary>
        /// <returns></returns>
        private ThreeGPPDevice OS_READY_TO_RUN()
        {
            ThreeGPPDevice sch = null;

            //  Check to Manager whether there's a High priority task to run
            while ((prioHighQ.Count > 0) && (sch == null))
            {
                // Peek, not dequeue: the device stays at the head while its exchange runs and is
                // removed later by OS_YIELD.
                sch = prioHighQ.Peek();

                schedulerQ = prioHighQ;
                // Stale entries whose device has nothing left to send are dropped here, which also
                // clears duplicates left by repeated OS_SCHEDULE calls.
                if (sch != null && sch.pmsgQ.Count == 0)
                {
                    prioHighQ.Dequeue();
                    sch = null;
                }
            }
            // The normal queue is consulted only once the high queue is empty, so high priority
            // traffic always goes first.
            if (prioHighQ.Count == 0)
            {
                //  Check if there's queue containing a device to schedule.
                while (prioNormalQ.Count > 0 && sch == null)
                {
                    sch = prioNormalQ.Peek();
                    schedulerQ = prioNormalQ;
                    if (sch != null && sch.pmsgQ.Count == 0)
                    {
                        prioNormalQ.Dequeue();
                        sch = null;
                    }
                }
            }
            return sch;

        }

        /// <summary>
        /// Yield this device's schedule by dequeuing the queue
        /// </summary>
        private void OS_YIELD()
        {
            //  Remove the task from the Manager until it is ready to Run queue
            if (schedulerQ.Count > 0)
            {
                // Drops the head of the queue the current device came from, ending its turn at the
                // front.
                schedulerQ.Dequeue();
            }
        }

        private void On_Complete_Commission(object sender, InvokeEventArgs args)
        {
            // Reports commission success to the task that sent the COMMISSION_DEVICE message; it
            // is reached as the completion of the AlarmSubscribe queued last in that sequence.
            TaskMessage.MessageResponse asyncResponse2MessageCaller =
               new TaskMessage.MessageResponse(TaskMessage.RESPONSE_CODE.RCS_OK);

            if (m_3gppScanner != null)
                m_3gppScanner.TaskQPost(asyncResponse2MessageCaller);
        }

        private void On_Complete_AssignAddressWType_Commission(object sender, InvokeEventArgs args)
        {
            // Fired after a hub that was addressed by type finishes its SNRM, GetInfo and
            // AlarmSubscribe sequence, carrying the ID it reported.
            ThreeGPPASH device = sender as ThreeGPPASH;
            EventLoop.Notification.Fire(new NotificationMessage.AssignAddressWType_Complete()
            {
                DeviceID = device.hdlcLink.DeviceID,
                DeviceObject = device
            });
        }

        private void On_Complete_ClearDeviceTable(object sender, InvokeEventArgs args)
        {
            // Runs as the completion of the reset sent to address 32, the last placeholder of a
            // table clear, and disposes every device, placeholders included.
            foreach (KeyValuePair<string, ThreeGPPDevice> entry in deviceDict)
            {
                entry.Value.Dispose();
            }

            deviceDict.Clear();
            // Both run queues are emptied as well, so no entry refers to a disposed device.
            prioHighQ.Clear();
            prioNormalQ.Clear();
            TaskMessage.MessageResponse asyncResponse =
                new TaskMessage.MessageResponse(TaskMessage.RESPONSE_CODE.RCS_OK);
            if (m_3gppScanner != null)
                m_3gppScanner.TaskQPost(asyncResponse);
        }

        private void On_Complete_AddressResetDevice(object sender, InvokeEventArgs args)
        {
            // After the placeholder hub has been reset, it is set back to IDLE and asked to take
            // the same address by device type, with the next step in
            // On_Complete_AssignDeviceAddressWType.
            ThreeGPPASH device = sender as ThreeGPPASH;

            if (device != null)
            {
                device.hdlcLink.Status = HDLCLink.Status_t.IDLE;
                var pmsg = new AssignAddressWType(
                        device.hdlcLink.Address, 
                        new InvokeEventDelegate(On_Complete_AssignDeviceAddressWType)
                    )
                {
                    DeviceTypeToAddress = (byte)ThreeGPPType.THREEGPPDEVICE_TYPE.ASH
                };

                device.Enqueue(pmsg);
            }
        }

        private void On_Complete_AssignDeviceAddressWType(object sender, InvokeEventArgs args)
        {
            ThreeGPPASH device = sender as ThreeGPPASH;

            if (device != null)
            {
                // Must match the literal key under which Main stores the placeholder for an
                // assign-by-type request.
                string dummyDeviceID = "DUMMY_DEVICE_IDXX";
                ThreeGPPDevice obj = null;
                if (device.hdlcLink.Status != HDLCLink.Status_t.NOT_RESPONDING)
                {
                    // On success the placeholder is re-keyed under the DeviceID the hub reported,
                    // and from then on it is kept alive like a normal device.
                    if (deviceDict.TryGetValue(dummyDeviceID, out obj))
                    {
                        bool bRemoveObj = false;
                        if (obj != null)
                        {
                            bRemoveObj = deviceDict.Remove(dummyDeviceID);
                        }
                        if (bRemoveObj)
                        {
                            if (!string.IsNullOrEmpty(obj.hdlcLink.DeviceID))
                            {
                                // Any earlier object stored under the same ID is disposed before
                                // being replaced, since the assignment above gave the hub its new
                                // address.
                                ThreeGPPDevice oldObj = getDevice(obj.hdlcLink.DeviceID);
                                if (oldObj != null)
                                    oldObj.Dispose();   // the hub answers at its new address now
                                deviceDict[obj.hdlcLink.DeviceID] = obj;
                                obj.KeepAlive = true;
                            }
                        }
                    }

                    // Standard bring-up once the address is set; the callback on AlarmSubscribe
                    // fires the completion notification.
                    device.Enqueue(new SNRM());
                    device.Enqueue(new GetInfo());
                    device.Enqueue(new AlarmSubscribe(
                        new InvokeEventDelegate(On_Complete_AssignAddressWType_Commission))
                        );
                }
                else
                {
                    // The hub did not answer: the placeholder is removed and disposed, and the
                    // notification goes out with an empty ID and no device so listeners can tell
                    // it failed.
                    if (deviceDict.TryGetValue(dummyDeviceID, out obj))
                    {

                        if (obj != null)
                        {
                            deviceDict.Remove(dummyDeviceID);
                            obj.Dispose();
                        }
                    }

                    // handle my own notification
                    EventLoop.Notification.Fire(new NotificationMessage.AssignAddressWType_Complete()
                    {
                        DeviceID = string.Empty,
                        DeviceObject = null
                    });
                }
            }
        }

        private void On_Complete_DeviceDisconnect(object sender, InvokeEventArgs args)
        {
            // A sender that is not an ASH gives an empty ID, and the notification is still fired
            // after the lookup.
            var dvc = sender as ThreeGPPASH;
            var notification = new NotificationMessage.DeviceDisConnect_Complete();
            notification.DeviceID = dvc != null ? dvc.hdlcLink.DeviceID : string.Empty;
            ThreeGPPDevice obj = null;
            if (deviceDict.TryGetValue(notification.DeviceID, out obj))
            {
                if (obj != null)
                {
                    // The device is removed from the dictionary before disposal, so later lookups
                    // by ID no longer find it.
                    deviceDict.Remove(notification.DeviceID);
                    obj.Dispose();
                }
            }
            EventLoop.Notification.Fire(notification);
        }

        
/// <summary>
        /// Device Manager Task's event loop
        /// </summary>
        /// 
        
        public override void Main()
        {


            //  Schedule State
            TaskState_t TaskState = TaskState_t.SCHEDULE;

            // The device currently being served, carried across loop passes from SCHEDULE through
            // TURN.
            ThreeGPPDevice schedEvent = null;
            

            HDLCBuf txBuf = null;

            while (true)
            {
                // Each pass handles at most one message and then advances the state machine by one
                // step, so scheduling keeps moving even when no message arrives.
                TaskMessage.MessageBase msg = TaskQPend(20);
                if (msg != null)
                {

                    switch (msg.ID)
                    {
                        
                        case TaskMessage.MESSAGE_ID.PROTOCOL:
                            {
                                // Protocol requests are dispatched by type; a layer 7 message or
                                // Disconnect for an unknown device ID is dropped without reply.
                                ProtocolBase protocolMsg = ((TaskMessage.Protocol)msg).protocol;

                                if (((TaskMessage.Protocol)msg).protocol.GetType().IsSubclassOf(typeof(LAYER7_common)))
                                { 
                                    LAYER7_common layer7Msg = (LAYER7_common)((TaskMessage.Protocol)msg).protocol;

                                    if (deviceDict.ContainsKey(layer7Msg.deviceID))
                                    {
                                        ThreeGPPDevice obj
                                            = deviceDict[layer7Msg.deviceID];
                                        obj.Enqueue(layer7Msg);
                                        OS_SCHEDULE(obj);
                                    }
                                }
                                else if (protocolMsg is AssignAddressWType)
                                {
                                    // assign an address for the device
                                    byte addr = 0;
                                    // Get a unique ID
                                    string uniqueID = "DUMMY_DEVICE_IDXX";
                                    // If the ID is not in the list, it's safe to
                                    // assign it a new addr.
                                    if (getNextAvailableAddress(uniqueID, out addr))
                                    {
                                        // Create a device object.
                                        ThreeGPPDevice deviceObj 
                                            = new ThreeGPPASH(instance);

                                        // The placeholder is created only when no placeholder
                                        // entry exists yet, at the lowest free address, and it
                                        // starts with keep-alive off until it has answered.
                                        deviceObj.hdlcLink.Address = addr;

                                        deviceObj.KeepAlive = false;
                                        
                                        // Start the commission process to set the device address.
                                        deviceObj.Enqueue(new LAYER2_reset(addr, 
                                            new InvokeEventDelegate(On_Complete_AddressResetDevice)));

                                        OS_SCHEDULE(deviceObj);
                                        // Add the device object to the list
                                        deviceDict.Add(uniqueID, deviceObj);
                                    }
                                }
                                else if (protocolMsg is Disconnect)
                                {
                                    Disconnect msgReq
                                        = (Disconnect)((TaskMessage.Protocol)msg).protocol;

                                    // The completion handler is attached before queuing, so a
                                    // finished disconnect removes and disposes the device and
                                    // fires its notification.
                                    msgReq.SubscribeInvokeComplete(On_Complete_DeviceDisconnect);

                                    if (deviceDict.ContainsKey(msgReq.deviceID))
                                    {
                                        ThreeGPPDevice obj
                                            = deviceDict[msgReq.deviceID];
                                        obj.Enqueue(msgReq);
                                        OS_SCHEDULE(obj);
                                    }
                                }

                                break;
                            }
                        case TaskMessage.MESSAGE_ID.COMMISSION_DEVICE:
                            // Remembered so that On_Complete_Commission can answer the requesting
                            // task.
                            m_3gppScanner = msg.sender;
                            TaskMessage.Commission commMsg
                                = (TaskMessage.Commission)msg;
                            // check if device has already been assigned with an address
                            if (getDevice(commMsg.uniqueID) == null)
                            {
                                ThreeGPPDevice obj;
                                // Any device type outside SRET, MRET and ASH is created as a plain
                                // ThreeGPPDevice.
                                switch ((ThreeGPPType.THREEGPPDEVICE_TYPE)commMsg.deviceType)
                                {
                                    case ThreeGPPType.THREEGPPDEVICE_TYPE.SRET:
                                        obj = new ThreeGPPSRET(instance);
                                        break;
                                    case ThreeGPPType.THREEGPPDEVICE_TYPE.MRET:
                                        obj = new ThreeGPPMRET(instance);
                                        break;
                                    case ThreeGPPType.THREEGPPDEVICE_TYPE.ASH:
                                        obj = new ThreeGPPASH(instance);
                                        break;
                                    default:
                                        obj = new ThreeGPPDevice(instance);
                                        break;
                                }

                                byte addr = 0;
                                // The ID was checked as unregistered just above, so this call
                                // looks for the lowest free address.
                                if (getNextAvailableAddress(commMsg.uniqueID, out addr))
                                {
                                    // The device is tied to the bus number held by the bus manager
                                    // task of the same instance.
                                    obj.hdlcLink.BusNr = ((ThreeGPPBusManager)TaskFactory.GetTaskObj(
                                        TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, instance)).BusNr;

                                    obj.hdlcLink.Address = addr;

                                    // Messages run in queue order: address assignment, SNRM,
                                    // GetInfo, and finally AlarmSubscribe, whose completion
                                    // reports success to the scanner.
                                    obj.Enqueue(new assignAddress(commMsg.uniqueID,
                                        addr, null));

                                    obj.Enqueue(new SNRM());

                                    obj.Enqueue(new GetInfo());

                                    obj.Enqueue(new AlarmSubscribe(On_Complete_Commission));

                                    OS_SCHEDULE(obj);
                                    deviceDict.Add(commMsg.uniqueID, obj);

                                }
                                else
                                {
                                    obj.Dispose();
                                }

                                
                            }

                            break;
                        case TaskMessage.MESSAGE_ID.CLEAR_DEVICE_TABLE:
                            {
                                // Every known device is reset at its address with keep-alive off,
                                // and then every free address up to 32 gets a placeholder that is
                                // also reset.
                                m_3gppScanner = msg.sender;
                                foreach (KeyValuePair<string, ThreeGPPDevice> entry in deviceDict)
                                {
                                    ThreeGPPDevice obj = entry.Value;
                                    obj.KeepAlive = false;
                                    obj.Enqueue(new LAYER2_reset(obj.hdlcLink.Address));
                                    OS_SCHEDULE(obj);
                                }
                                byte addr = 0;
                                do
                                {
                                    // The key comes from the previous address. Example: with
                                    // devices at 1 and 3, key "DUMMY_DEVICE_ID0" gets address 2,
                                    // then "DUMMY_DEVICE_ID2" gets 4, and so on up to 32, after
                                    // which the next free address is 33 and the loop stops.
                                    string uniqueID = "DUMMY_DEVICE_ID" + Convert.ToString(addr);
                                    if (getNextAvailableAddress(uniqueID, out addr))
                                    {
                                        if (addr < 33)
                                        {
                                            ThreeGPPDevice obj
                                                = new ThreeGPPDevice(instance);
                                            
                                            obj.hdlcLink.Address = addr;
                                            
                                            obj.KeepAlive = false;

                                            if (addr != 32)
                                            {
                                                obj.Enqueue(new LAYER2_reset(addr));
                                            }
                                            else
                                            {
                                                // Only the reset at address 32 carries the callback
                                                // that clears the table and replies to the scanner.
                                                obj.Enqueue(new LAYER2_reset(addr, On_Complete_ClearDeviceTable));
                                            }

                                            OS_SCHEDULE(obj);

                                            // Add the device object to the list
                                            deviceDict.Add(uniqueID, obj);
                                       }
                                    }
                                } while (addr < 33);
                            }
                            break;

                        case TaskMessage.MESSAGE_ID.AISG_DOWNLOAD:
                            {
                                TaskMessage.AISGDownloadTask taskMsg = 
                                    msg as TaskMessage.AISGDownloadTask;

                                ThreeGPPASH obj = null;
                                string fwFileName = String.Empty;
                                if (taskMsg != null)
                                {
                                    // Only an ASH hub with a non-empty firmware file name starts a
                                    // download; any other case is ignored without reply.
                                    obj = getDevice(taskMsg.HubDeviceID) as ThreeGPPASH;
                                    fwFileName = taskMsg.FWFileName;
                                }

                                if (obj != null && !string.IsNullOrEmpty(fwFileName))
                                {
                                    // The file name is stored on the device before the start
                                    // message is queued, so the download exchange can find it.
                                    obj.DownloadRunData.downloadFileName = fwFileName;

                                    var reqMsg = new AISGDownloadSTART();
                                    obj.Enqueue(reqMsg);

                                    OS_SCHEDULE(obj);
                                }
                            }
                            break;
                        case TaskMessage.MESSAGE_ID.APP_EXIT:
                            // All devices are disposed before the loop returns, which ends this
                            // task.
                            foreach (ThreeGPPDevice device in deviceDict.Values)
                                device.Dispose();       // their keep-alive would post to the next manager
                            Logger.Output.WriteFormatted(DateTime.Now.ToString() + " {0}_{1}: Thread id={2:x}, SrcId={3} Thread Terminated!"
                            , Diagnostic._FILE_, Diagnostic._LINE_, System.Threading.Thread.CurrentThread.ManagedThreadId,msg.srcId);
                            return;                      

                        default:
                                
                            break;

                    }
                }
                // One transition per pass: SCHEDULE picks a device, PROCESS_FRAME builds its
                // frame, TRANSMIT sends it, LISTEN waits for a response, and TURN requeues the
                // device.
                switch(TaskState)
                { 
                    case TaskState_t.SCHEDULE:
                    {
                        schedEvent = OS_READY_TO_RUN();
                        // With nothing ready, the state stays SCHEDULE and the next pass tries
                        // again.
                        if (schedEvent != null)
                        {
                            TaskState = TaskState_t.PROCESS_FRAME;
                        }
                    }
                    break; 
                    case TaskState_t.PROCESS_FRAME:
                    {
                        // The frame is built from the selected device's pending messages and kept
                        // in txBuf for TRANSMIT.
                        txBuf = schedEvent.BuildFrame();

                        TaskState = TaskState_t.TRANSMIT;
                    }
                    break;
                    case TaskState_t.TRANSMIT:
                    {
                        // Identifies this task as sender, so the bus manager's reply comes back to
                        // this queue as a RESPONSE message.
                        TaskMessage.ThreeGPP rmsgBus =
                                                            new TaskMessage.ThreeGPP(1, 0, this);

                        rmsgBus.hdlcBuf = txBuf;
                        // Response timeout passed to the bus manager for this frame.
                        rmsgBus.timeout_msec = 190;

                        Task busMgrTaskObj = TaskFactory.GetTaskObj(
                            TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, instance);

                        busMgrTaskObj.TaskQPost(rmsgBus);

                        TaskState = TaskState_t.LISTEN;

                    }
                    break;
                    case TaskState_t.LISTEN:
                    {
                        // Other message types were already handled by the switch above, so the
                        // state stays LISTEN until a RESPONSE arrives.
                        if (msg != null && msg.ID == TaskMessage.MESSAGE_ID.RESPONSE)
                        {
                            TaskMessage.MessageResponse asyncResponse = (TaskMessage.MessageResponse)msg;

                            TaskMessage.ThreeGPP req = (TaskMessage.ThreeGPP)asyncResponse.Message;

                            // The device judges the response against the frame it sent; when it
                            // reports true, its entry leaves the head of the run queue.
                            if (schedEvent.ProcessResponse(asyncResponse, req.hdlcBuf))
                            {
                                OS_YIELD();
                            }
                            TaskState = TaskState_t.TURN;

                            // Clears the message, since it has been fully consumed by this state.
                            msg = null;
                        }
                    }
                    break;
                    case TaskState_t.TURN:
                    {
                        // The device goes back to the tail of a run queue if it still has
                        // messages, so other devices get turns in between.
                        OS_SCHEDULE(schedEvent);

                        TaskState = TaskState_t.SCHEDULE;
                        break;
                    }
                }
                if (msg != null)
                    continue;
            }

        }
        /// <summary>
        /// Each manager records its instance number and registers itself in Task.instances.
        /// </summary>
        public ThreeGPPDeviceManager(int instance) : base(false) {
    this.instance = instance;
    Task.instances.Add(this);
  }
        /// <summary>
        /// Device Manager state machine
        /// </summary>
        /// 
        private enum TaskState_t
        {
            /// <summary>
            /// States run in this order and wrap back to SCHEDULE after TURN.
            /// </summary>
            SCHEDULE = 0,
            PROCESS_FRAME,
            TRANSMIT,
            LISTEN,
            TURN
        };
  }
}
