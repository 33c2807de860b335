/*
 * Runs the request and response cycle of one AISG device over an HDLC link. Callers queue protocol
 * messages with Enqueue, which also attaches the handler that rspDict holds for the message's
 * type. BuildFrame serializes the head of pmsgQ through ThreeGPPAdapter.SerializeMessage and
 * stamps it with the link's address and sequence counters. ProcessResponse passes each reply to
 * ThreeGPPAdapter.DeserializeMessage and dequeues the head only once it is answered or its retries
 * are used up. A one-shot keep-alive timer is re-armed after each finished exchange; it then
 * either polls a connected device or starts the assignAddress, SNRM, GetInfo, AlarmSubscribe chain
 * that the Process* handlers step through while the link is RECONNECTING.
 */
namespace ThreeGPP_AISGStack.Protocol {
	using Utility;
	using ThreeGPPEngine;
	using ThreeGPPEngine.Tasks;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;

	/// <summary>
	/// Base for concrete device types. Subclasses extend rspDict and evtDict through the two
	/// virtual initializers and supply ProcessAutonomousAlarmResponse.
	/// </summary>
	public class ThreeGPPDevice : IDisposable {
		// sub-class	
		public class EP {

			public EP() { }

			/// <summary>
			/// Command bytes for the I-frame ep field. SerializeMessage writes a LAYER7_common
			/// Command there, and the subclasses compare an incoming ep with ALARM_INDICATION or
			/// ANTENNA_ALARM_INDICATION to recognise autonomous alarms.
			/// </summary>
			public class AISG20 {
				// Layer 7 Common messages
				public const Byte RESET = 0x03;
				public const Byte GET_ALARM_STATUS = 0x04;
				public const Byte GET_INFO = 0x05;
				public const Byte CLEAR_ACTIVE_ALARMS = 0x06;
				public const Byte ALARM_INDICATION = 0x07;
				public const Byte SELF_TEST = 0x0A;
				public const Byte SET_DEVICE_DATA = 0x0E;
				public const Byte GET_DEVICE_DATA = 0x0F;
				public const Byte ALARM_SUBSCRIBE = 0x12;

				// ChangeSoftware messages - reserved for future use
				public const Byte DOWNLOAD_START = 0x40;
				public const Byte DOWNLOAD_APPLICATION = 0x41;
				public const Byte DOWNLOAD_END = 0x42;

				// ALD Messages
				public const Byte CALIBRATE = 0x31;
				public const Byte SET_TILT = 0x33;
				public const Byte GET_TILT = 0x34;

				// MRET Messages
				public const Byte ANTENNA_GET_NUMBER_OF_ANTENNAS = 0x88;
				public const Byte ANTENNA_GET_TILT = 0x82;
				public const Byte ANTENNA_SET_DEVICE_DATA = 0x83;
				public const Byte ANTENNA_GET_DEVICE_DATA = 0x84;
				public const Byte ANTENNA_ALARM_INDICATION = 0x85;
				public const Byte ANTENNA_GET_ALARM_STATUS = 0x87;
				
				// TMA Messages
				public const Byte SET_TMA_MODE = 0x00;
				public const Byte GET_TMA_MODE = 0x00;
				public const Byte SET_TMA_GAIN = 0x00;
				public const Byte GET_TMA_GAIN = 0x00;
				public const Byte GET_TMA_SUPPORTED_FUNCTIONS = 0x00;
				public const Byte GET_TMA_ALARM_STATUS = 0x00;
				public const Byte TMA_GET_NUMBER_SUBUNITS = 0x00;
				public const Byte SET_TMA_DEVICE_DATA = 0x00;
				public const Byte TMA_CLEAR_ACTIVE_ALARMS = 0x00;
				public const Byte GET_TMA_DEVICE_DATA = 0x00;

				// Vendor specific Messages
				public const Byte VENDOR_SPECIFIC = 0x90;
			}
		}

/* Implementation */

		// collection of Event's data
		protected Dictionary<DEVICE_DATAID, DataChangedDelegate> evtDict;    // Event
		// event delegate synchronization object
		protected static readonly object _evtDict_locker = new object();

	/* Methods: Event stuff */
		public bool SubscribeDataChangedEvent(DEVICE_DATAID dataId, DataChangedDelegate newDelegate) {
			// Only ids that initializeEvtDict already added as keys can be subscribed, and an
			// unknown id returns false. A null slot takes the new delegate directly; otherwise it
			// is combined into the multicast chain. The lock object is static, so every device
			// instance shares it.
			bool returnValue = false;
			lock (_evtDict_locker) {
				if (evtDict.ContainsKey(dataId)) {
					DataChangedDelegate currentDelegate = evtDict[dataId];
					if (currentDelegate == null) {
						evtDict[dataId] = newDelegate;
					}
					else {
						currentDelegate += newDelegate;
						evtDict[dataId] = currentDelegate;
					}
					returnValue = true;
				}
			}

			return returnValue;
		}
		/// <summary>
		/// Returns true whenever the id is a key, even when the slot is null or the delegate was
		/// never added. Removing the last subscriber leaves the slot null, and the key stays in the
		/// dictionary.
		/// </summary>
		public bool UnsubscribeDataChangedEvent(DEVICE_DATAID dataId , DataChangedDelegate removedDelegate) {
			bool returnValue = false;
			lock (_evtDict_locker) {
				if (evtDict.ContainsKey(dataId)) {
					DataChangedDelegate currentDelegate = evtDict[dataId];
					if (currentDelegate != null) {
						currentDelegate -= removedDelegate;
						evtDict[dataId] = currentDelegate;
					}
					returnValue = true;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// ProcessResponse passes the backing field m_hdlcLink by ref to the adapter, so the link
		/// read here is the one the adapter updates.
		/// </summary>
		public HDLCLink hdlcLink {
			get { return m_hdlcLink; }
			set { m_hdlcLink = value; }
		}

		/// <summary>
		/// Filled by ProcessGetInfo from each GetInfo reply.
		/// </summary>
		public ThreeGPPData.InfoData infoData {
			get;
			protected set;
		}

		/// <summary>
		/// Turning this off stops the timer at once. Turning it on does not start the timer;
		/// ProcessResponse arms it after the next finished exchange.
		/// </summary>
		public bool KeepAlive {
			get { return m_KeepAlive; }
			set {
				m_KeepAlive = value;
				if (value == false) {
					keepAliveTimer.Stop();
				}
			}
		}

		public bool IsExpireKeepAliveNow { get; set; }


		/// <summary>
		/// The head of the queue is the message in flight. It stays queued while BuildFrame
		/// re-serializes it for each send, and only ProcessResponse removes it.
		/// </summary>
		public Queue<ProtocolMessage.ProtocolBase> pmsgQ = new Queue<ProtocolMessage.ProtocolBase>();

		private HDLCLink m_hdlcLink;
		/// <summary>
		/// Holds the head that BuildFrame last serialized.
		/// </summary>
		private ProtocolMessage.ProtocolBase message = null;
		/// <summary>
		/// One-shot, so it fires once per SetExpiry. ProcessResponse calls SetExpiry(5000) after
		/// every completed reply or abandoned message.
		/// </summary>
		private OS_Timer keepAliveTimer;
		private bool m_KeepAlive;


	/* Methods: *.ctor, BuildFrame, ProcessResponse */

		// ThreeGPP message set
		public ThreeGPPDevice(int threeGPPDeviceManagerInstance) {
			// The virtual initializers are called from this constructor. Subclass overrides
			// therefore run before the subclass constructor body, and they cannot rely on anything
			// that body sets.
			hdlcLink = new HDLCLink();

			// assign handler to specific protocol message
			initializeRspDict();
			initializeEvtDict();

			// save Task Instance from Factory
			ThreeGPPDeviceManagerInstance = threeGPPDeviceManagerInstance;			

			// Initialize keepAliveTimer
			keepAliveTimer = new OS_Timer(OS_Timer.Mode.ONE_SHOT);
			// Expiry drives both the periodic Poll and the start of reconnection; see
			// keepAliveTimer_Expired.
			keepAliveTimer.Elapsed += keepAliveTimer_Expired;

			// That is the main purpose of Periodic Device
			KeepAlive = true;
		}

		public int ThreeGPPDeviceManagerInstance { get; protected set; }

		/// <summary>
		/// Returns null when nothing is queued. The head is peeked, not removed, so repeated calls
		/// before a reply rebuild the same message.
		/// </summary>
		public HDLCBuf BuildFrame() {
			HDLCBuf hdlcTxbuf = null;

			// let application feed messages into pmsgQ
			if (pmsgQ.Count >0) {
				message = pmsgQ.Peek();
				hdlcTxbuf = ThreeGPPAdapter.SerializeMessage(message);

				// A zero address in the serialized frame means "use the link's address". The
				// assign-address frames set 0xff explicitly, so they keep it.
				hdlcTxbuf.address = (hdlcTxbuf.address == 0) ? hdlcLink.Address : hdlcTxbuf.address;

				// For an I-frame whose message reports OwnResponse, the frame is sent as RR and
				// the current SeqNo is reused. Every other I-frame advances SeqNo first. Both
				// cases carry the link's AckNo.
				if (hdlcTxbuf.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.I_FRAME) {
					if (message.OwnResponse()) {
						hdlcTxbuf.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.S_FRAME_RR;
					}
					else {
						hdlcLink.SeqNo = hdlcLink.nextSeqNo();
					}
					hdlcTxbuf.ctl.seqNo = hdlcLink.SeqNo;
					hdlcTxbuf.ctl.ackNo = hdlcLink.AckNo;
				}
				else if (hdlcTxbuf.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.S_FRAME_RR) {
					// RR frames, such as the one a Poll serializes to, carry the current counters
					// without advancing them.
					hdlcTxbuf.ctl.seqNo = hdlcLink.SeqNo;
					hdlcTxbuf.ctl.ackNo = hdlcLink.AckNo;
				}
			}

			return hdlcTxbuf;
		}

		/// <summary>
		/// The lookup uses the exact runtime type, so a subclass of a registered message type gets
		/// no handler unless it is registered itself.
		/// </summary>
		public void Enqueue(ProtocolMessage.ProtocolBase message) {
			if (rspDict.ContainsKey(message.GetType())) {
				message.SubscribeResponseHandler(rspDict[message.GetType()]);
			}
			pmsgQ.Enqueue(message);	
		}

		// 1. process Response and call Response delegate
		// 2. RSP_TIMEOUT retransmit
		// returns true if the queued message is finished
		public bool ProcessResponse(TaskMessage.MessageResponse response, HDLCBuf hdlcRxBuf) {
			// Expects a message at the head of pmsgQ, because both branches Peek, and Queue.Peek
			// throws on an empty queue. Response codes other than DoneOK and TimeOut return false
			// and leave everything untouched.
			bool isFinished = false;

			if (response.ResponseCode == TaskMessage.RESPONSE_CODE.RCS_DoneOK) {
				List<object> args = null;
				ProtocolMessage.ProtocolBase message = pmsgQ.Peek();
				if (ThreeGPPAdapter.DeserializeMessage(hdlcRxBuf, ref m_hdlcLink, message, out args) == true) {
					// DeserializeMessage can set NOT_RESPONDING when a LAYER7 response timer has
					// expired. In that case the head is still dequeued, but its event handler is
					// not invoked.
					if (hdlcLink.Status != HDLCLink.Status_t.NOT_RESPONDING) {
						message.InvokeEventHandler(this, new ProtocolMessage.InvokeEventArgs(args));
					}
					pmsgQ.Dequeue();
					isFinished = true;
				}
				else { // for POLLING from ATCC
					// The frame did not answer the head, so it is offered to the subclass as an
					// autonomous alarm. The head stays queued, and isFinished stays false.
					ProcessAutonomousAlarmResponse(hdlcRxBuf, ref m_hdlcLink, out args);
				}

				if (KeepAlive) {
					// Restarts the one-shot keep-alive after each answered exchange, and also
					// after an alarm frame.
					keepAliveTimer.SetExpiry(5000);
				}
			}
			else if (response.ResponseCode == TaskMessage.RESPONSE_CODE.RCS_TimeOut) {
				// Worked example: with retries at 2, the first timeout leaves 1 and returns false.
				// The second timeout leaves 0, and the same call gives up. A message queued with
				// retries at 0 gives up on its first timeout.
				ProtocolMessage.ProtocolBase message = pmsgQ.Peek();
				if (message.retries > 0) { //keep sending
					message.retries--;
					isFinished = false;	// NO, retry....
				}
				
				if (message.retries == 0) { //NG, give up
					message = pmsgQ.Dequeue();
					hdlcLink.Status = HDLCLink.Status_t.NOT_RESPONDING;
					// A null args object tells the message's handlers that no answer arrived.
					message.InvokeEventHandler(this, null);
					isFinished = true;	// YES, leave....

					if (KeepAlive) {
						keepAliveTimer.SetExpiry(5000);
					}
				}
			}

			return isFinished;
		}

/* protected Methods */

		protected Dictionary<Type, ProtocolMessage.ResponseEventDelegate> rspDict;

		// This message will be invoked by each delegate
		// If any inherited class adds a new protocol message, then it should override this.
		// Since base class use this rspDict in ProcessResponse()
		protected virtual void initializeRspDict() {
			// Maps each message type to the handler that Enqueue attaches. Duplicate keys make
			// Dictionary.Add throw, so an override must not re-add these five types.
			rspDict = new Dictionary<Type, ProtocolMessage.ResponseEventDelegate>();
			rspDict.Add(typeof(ProtocolMessage.assignAddress), ProcessAssignAddress);
			rspDict.Add(typeof(ProtocolMessage.SNRM), ProcessSNRM);
			rspDict.Add(typeof(ProtocolMessage.GetInfo), ProcessGetInfo);
			rspDict.Add(typeof(ProtocolMessage.AlarmSubscribe), ProcessAlarmSubscribe);
			rspDict.Add(typeof(ProtocolMessage.Poll), ProcessPoll);
		}

		/// <summary>
		/// The base adds no keys. Subscriptions work only for ids that a subclass override inserts
		/// here.
		/// </summary>
		protected virtual void initializeEvtDict() {
		}

		/// <summary>
		/// ProcessResponse calls this for every DoneOK frame that does not answer the queued
		/// message, so any concrete device type that receives such frames needs an override.
		/// </summary>
		protected virtual bool ProcessAutonomousAlarmResponse(HDLCBuf frame, ref HDLCLink hdlcLink, out List<object> returnArgs) {
			throw new Exception("ProcessAutomonousAlarmResponse(): Sub-class should override");
		}


/* delegate callback after protocol layer process */

		public delegate void RequestOnCompleteEventDelegate(object sender, RequestEventArgs args);
		/// <summary>
		/// Carries the same List&lt;object&gt; payload that DeserializeMessage builds for
		/// InvokeEventArgs.
		/// </summary>
		public class RequestEventArgs : ProtocolMessage.InvokeEventArgs {
			public RequestEventArgs(List<object> args) : base(args) {}
		}

		/// <summary>
		/// The type of the per-id delegates stored in evtDict.
		/// </summary>
		public delegate void DataChangedDelegate(ThreeGPPDevice sender, DataChangedArgs args);
		public class DataChangedArgs : EventArgs {
			public DEVICE_DATAID dataId {
				get;
				set;
			}
		}
	
	/* Methods: Event handlers for internal message exchanges */

		public void ProcessAssignAddress(ProtocolMessage.ProtocolBase message, HDLCBuf frame) {
			// Reconnection chain, step 1: once the address is reassigned, send SNRM. Outside
			// RECONNECTING, the reply only leaves DeviceID set by DeserializeMessage.
			if (hdlcLink.Status == HDLCLink.Status_t.RECONNECTING) {
				// re-transmit..
				Enqueue(new ProtocolMessage.SNRM());
			}
			// do nothing in BOOTING state			
		}

		public void ProcessSNRM(ProtocolMessage.ProtocolBase message, HDLCBuf frame) {
			// Step 2: SNRM has reset the sequence counters, so request GetInfo next.
			if (hdlcLink.Status == HDLCLink.Status_t.RECONNECTING) {
				// re-transmit..
				Enqueue(new ProtocolMessage.GetInfo());
			}
			// do nothing in BOOTING state
		}

		public void ProcessGetInfo(ProtocolMessage.ProtocolBase message, HDLCBuf frame) {
			// The cast holds because Enqueue attaches this handler only to GetInfo messages.
			ProtocolMessage.GetInfo getInfo = (ProtocolMessage.GetInfo)message;
			infoData = getInfo.Info;

			// Step 3: queue AlarmSubscribe. The info notification below fires on every GetInfo
			// reply, whether or not the link is reconnecting.
			if (hdlcLink.Status == HDLCLink.Status_t.RECONNECTING) {
				// re-transmit..
				Enqueue(new ProtocolMessage.AlarmSubscribe());
			}

			EventLoop.Notification.Fire(new NotificationMessage.DeviceGetInfo_Update() {
				DeviceID = hdlcLink.DeviceID,
				DeviceInfoData = getInfo.Info,
			});
		}

		public void ProcessAlarmSubscribe(ProtocolMessage.ProtocolBase message, HDLCBuf frame) {
			// The last step of the reconnection chain marks the link usable again, which lets the
			// next keep-alive expiry send Poll instead of assignAddress.
			if (hdlcLink.Status == HDLCLink.Status_t.RECONNECTING) {
				hdlcLink.Status = HDLCLink.Status_t.CONNECTED;
			}

			// ASH devices get a production-date request after every AlarmSubscribe reply, not only
			// after a reconnection.
			if (this is ThreeGPPASH) {
				Enqueue(new ProtocolMessage.ASHGetProductionDateMessage(ProtocolMessage.STATE_GETPRODUCT_DATE.STATE_UNLOCK));
			}
		}
		
		/// <summary>
		/// Needs no action. ProcessResponse has already re-armed the keep-alive when the Poll is
		/// answered.
		/// </summary>
		public void ProcessPoll(ProtocolMessage.ProtocolBase message, HDLCBuf frame) {
		}


		/// <summary>
		/// Runs on the timer's callback and only queues work. A CONNECTED link gets a Poll; a
		/// NOT_RESPONDING link gets a fresh assignAddress built from the stored DeviceID and
		/// Address, and the link moves to RECONNECTING so the Process* handlers continue the chain.
		/// Any other status queues nothing.
		/// </summary>
		private void keepAliveTimer_Expired(object sender, EventArgs e) {
			if (hdlcLink.Status == HDLCLink.Status_t.CONNECTED) {
				Enqueue(new ProtocolMessage.Poll());
			}
			else if (hdlcLink.Status == HDLCLink.Status_t.NOT_RESPONDING) {
				Enqueue(new ProtocolMessage.assignAddress(hdlcLink.DeviceID, hdlcLink.Address, null));
				hdlcLink.Status = HDLCLink.Status_t.RECONNECTING;
			}

			// wakeup own task
			ThreeGPPDeviceManager deviceManager = (ThreeGPPDeviceManager)TaskFactory.GetTaskObj(TaskFactory.TASK_ID.THREEGPP_DEVICE_MANAGER, ThreeGPPDeviceManagerInstance);
			// The device manager task that owns this device is then scheduled to run, so it can
			// send the new message; without that the queued message could sit unsent. If the task
			// cannot be found, nothing is scheduled.
			if (deviceManager != null) {
				deviceManager.OS_SCHEDULE(this);
			}
		}

	/* own methods */

		public virtual void Dispose() {
			// Only the timer is released. Queued messages and the link are left as they are.
			keepAliveTimer.Dispose();
		}

	/* adapt layer: message serialization and de-serialization */

		// provide interface to ThreeGPPDevice.ProcessResponse
		public static class ThreeGPPAdapter {
			 /// <summary>
			 /// True for the same type or any derived type. Because of this, the first matching
			 /// branch below wins for a message that derives from more than one listed type.
			 /// </summary>
			 private static bool IsSameOrSubclass(Type potentialBase, Type potentialDescendant) {
				 return potentialDescendant.IsSubclassOf(potentialBase) || potentialDescendant == potentialBase;
			  }

			// bi-directional conversion between Serialized Message (<-> Hdlc Basic Frame) + <-> DeSerialized Message Data
			public static HDLCBuf SerializeMessage(ProtocolMessage.ProtocolBase protocolMessage) {
				// Branches are tested in order, and only the first match applies. Only
				// LAYER7_common messages carry a command byte and payload; the other kinds differ
				// in frame type and XID parameters.
				HDLCBuf message = new HDLCBuf();

				message.Rewind();
				message.parameters = new HDLCBuf.Identifier();
				message.address = protocolMessage.address;

				// Assign-address goes out as an XID frame to address 0xff. It carries the device's
				// unique id, the new HDLC address, and a device type fixed to ASH.
				if (IsSameOrSubclass(typeof(ProtocolMessage.assignAddress), protocolMessage.GetType())) {
					message.address = 0xff;
					message.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.U_FRAME_XID;
					message.parameters.user = new HDLCBuf.Identifier.USER_GROUP();
					message.parameters.user.unique_id = Utils.stringToBytes(protocolMessage.deviceID);
					message.parameters.user.hdlc_address = protocolMessage.address;
					message.parameters.user.device_type = (byte)ThreeGPPType.THREEGPPDEVICE_TYPE.ASH;
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.AssignAddressWType), protocolMessage.GetType())) {
					// Like assignAddress, but the device type comes from the message, and no
					// unique id is added.
					var assignAddressWType = protocolMessage as ProtocolMessage.AssignAddressWType;
					message.address = 0xff;
					message.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.U_FRAME_XID;
					message.parameters.user = new HDLCBuf.Identifier.USER_GROUP();
					message.parameters.user.hdlc_address = protocolMessage.address;
					message.parameters.user.device_type = assignAddressWType.DeviceTypeToAddress;
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.LAYER2_reset), protocolMessage.GetType())) {
					// Layer-2 reset is an XID frame with only the reset flag set. It keeps the
					// message's own address, or the link address when that is zero.
					message.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.U_FRAME_XID;
					message.parameters.user = new HDLCBuf.Identifier.USER_GROUP();
					message.parameters.user.reset_device = true;
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.SNRM), protocolMessage.GetType())) {
					// SNRM, RR (Poll) and DISC carry no payload, only the frame type.
					message.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.U_FRAME_SNRM;
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.Poll), protocolMessage.GetType())) {
					message.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.S_FRAME_RR;
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.Disconnect), protocolMessage.GetType())) {
					message.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.U_FRAME_DISC;
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.LAYER7_common), protocolMessage.GetType())) {
					// The command byte goes into ep, and the message's serialized bytes follow as
					// the I-frame payload. Sequence numbers are added later by BuildFrame.
					message.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.I_FRAME;
					message.iframe.ep = ((ProtocolMessage.LAYER7_common)protocolMessage).Command;
					byte[] data = protocolMessage.Serialize();
					message.iframe.AddOctets(data,data.Length, 0);
				}

				return message;
			}

			// returnValue : true(=> Required to run ProtocolMessage.InvokeEventArgs)
			// returnValue : false(=> self response and no need to response)
			public static bool DeserializeMessage(HDLCBuf frame, ref HDLCLink hdlcLink, ProtocolMessage.ProtocolBase protocolMessage, out List<object> returnArgs) {
				// Checks the reply against the outgoing message's kind and updates the link. When
				// the result is true, the frame answered the message and its callback has run.
				// Non-LAYER7 kinds always return true with null args.
				bool returnValue = true;
				returnArgs = null;
				if (IsSameOrSubclass(typeof(ProtocolMessage.assignAddress), protocolMessage.GetType())) {
					// The device id is taken from the unique id that the device returns in its XID
					// reply.
					hdlcLink.DeviceID = Utils.Parser.ToString(frame.parameters.user.unique_id);
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.AssignAddressWType), protocolMessage.GetType())) {
					hdlcLink.DeviceID = Utils.Parser.ToString(frame.parameters.user.unique_id);
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.SNRM), protocolMessage.GetType())) {
					// During reconnection the status stays RECONNECTING, so the handler chain can
					// continue; ProcessAlarmSubscribe sets CONNECTED at the end.
					if (hdlcLink.Status != HDLCLink.Status_t.RECONNECTING) {
						hdlcLink.Status = HDLCLink.Status_t.CONNECTED;
					}

					// A new SNRM connection restarts both HDLC counters.
					hdlcLink.SeqNo = 7;
					hdlcLink.AckNo = 0;
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.Disconnect), protocolMessage.GetType())) {
					hdlcLink.Status = HDLCLink.Status_t.IDLE;
				}
				else if (IsSameOrSubclass(typeof(ProtocolMessage.LAYER7_common), protocolMessage.GetType())) {
					// A LAYER7 reply counts as an answer only in the cases below.
					returnValue = false;
					// An I-frame for another command, or a bare RR, does not answer the queued
					// command. If the message does not report OwnResponse, its response timer is
					// started. If it does and that timer has expired, the link is marked
					// NOT_RESPONDING and the exchange ends.
					if (((frame.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.I_FRAME) && (frame.iframe.ep != ((ProtocolMessage.LAYER7_common)protocolMessage).Command)) ||
						((frame.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.S_FRAME_RR))) {
						if (((ProtocolMessage.LAYER7_common)protocolMessage).OwnResponse() == false) {
							((ProtocolMessage.LAYER7_common)protocolMessage).ResponseTimerFire();
						}
						else if (((ProtocolMessage.LAYER7_common)protocolMessage).ResponseTimerExpired()) {
							hdlcLink.Status = HDLCLink.Status_t.NOT_RESPONDING;
							returnValue = true;
						}
					}
					else if (frame.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.I_FRAME) {
						// The device's I-frame is acknowledged by advancing AckNo before its body
						// is read.
						hdlcLink.AckNo = hdlcLink.nextAckNo();

						returnArgs = new List<object>();
						// Only types whose direct base is VendorSpecificMessage skip the sub-unit
						// and return-code octets. A deeper subclass takes the general branch.
						if (protocolMessage.GetType().BaseType == typeof(VendorSpecificMessage)) {
							var rBuf = new Byte[frame.bytes_left];
							frame.GetOctets(rBuf, rBuf.Length);

							protocolMessage.Deserialize(rBuf, rBuf.Length);
							returnArgs.Add(protocolMessage.GetThreeGPPData());
						}
						else {
							// The sub-unit octet is read only when the message expects one.
							// Otherwise actualSubUnitNo equals expectedSubUnitNo, so the
							// comparison below passes.
							int expectedSubUnitNo = protocolMessage.GetSubUnitNr();
							int actualSubUnitNo = (expectedSubUnitNo > 0) ? frame.GetOctet() : expectedSubUnitNo;
							RETCODE retcode = (RETCODE)frame.GetOctet();

							var rBuf = new Byte[frame.bytes_left];
							frame.GetOctets(rBuf, rBuf.Length);

							// When present, the SubUnitNoData always comes first in returnArgs and
							// holds the expected value, not the one received.
							if (expectedSubUnitNo > 0) {
								var subUnitNoData = new ThreeGPPData.SubUnitNoData();
								subUnitNoData.SubUnitNo = expectedSubUnitNo;
								returnArgs.Add(subUnitNoData);
							}

							// Example: the message expects sub-unit 2, and the frame carries 2
							// then OK, so args are [SubUnitNoData 2, data]. If the frame says 3,
							// args are [SubUnitNoData 2, FailureData FAIL]. A return code other
							// than OK or Fail adds nothing after the sub-unit entry.
							if (expectedSubUnitNo == actualSubUnitNo) {
								if (retcode == RETCODE.OK) {
									protocolMessage.Deserialize(rBuf, rBuf.Length);
									returnArgs.Add(protocolMessage.GetThreeGPPData());
								}
								else if (retcode == RETCODE.Fail) {
									var failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
									failureData.Deserialize(rBuf, rBuf.Length);
									returnArgs.Add(failureData);
								}
							}
							else {
								var failureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.FAIL);
								returnArgs.Add(failureData);
							}
						}						
						returnValue = true;
					}
					else if (frame.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.U_FRAME_DM) {
								// A DM reply also ends the exchange, with null args.
								returnValue = true;
					}
				}

				if (returnValue == true) {
					// The callback gets the updated link and the frame before ProcessResponse
					// invokes the event handler.
					protocolMessage.ResponseHandlerCallback(hdlcLink, frame);
				}
				return returnValue;
			}
		}
	}
}
