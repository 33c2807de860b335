/*
 * Extends the generic device for a multi-antenna device addressed by sub-unit. It registers three
 * antenna message handlers, marks its link as MRET, and adds SRET_SITE_DATA as the only
 * subscribable event id. Each handler caches the last tilt or device-data field and publishes a
 * DeviceOnDataChange notification built from the link state. Alarm frames that arrive unasked are
 * acknowledged and published with the sub-unit number they name.
 */
namespace ThreeGPP_AISGStack.Protocol {
	using ThreeGPPEngine;
	using ThreeGPPEngine.Tasks;
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	/// <summary>
	/// Last values reported by the device; each is set only by the matching response handler below.
	/// </summary>
	public class ThreeGPPMRET : ThreeGPPDevice {
		public ThreeGPPData.TiltData tiltData { get; protected set; }
		public ThreeGPPData.FieldData.FieldAntennaModelType antennaModelData { get; protected set; }
		public ThreeGPPData.FieldData.FieldMaxTiltType maxTiltData { get; protected set; }
		public ThreeGPPData.FieldData.FieldMinTiltType minTiltData { get; protected set; }
		/// <summary>
		/// Starts at sub-unit 0.
		/// </summary>
		public ThreeGPPData.SubUnitNoData subUnitNoData { get; protected set; }


		/// <summary>
		/// Calls the base first so the generic handlers exist, then adds the antenna message types.
		/// </summary>
		protected override void initializeRspDict() {
			base.initializeRspDict();
			rspDict.Add(typeof(ProtocolMessage.AntennaGetNumberOfAntennas), ProcessAntennaGetNumberOfAntennas);
			rspDict.Add(typeof(ProtocolMessage.AntennaGetTilt), ProcessAntennaGetTilt);
			rspDict.Add(typeof(ProtocolMessage.AntennaGetDeviceData), ProcessAntennaGetDeviceData);
		}

		/// <summary>
		/// Only SRET_SITE_DATA can be subscribed through SubscribeDataChangedEvent; the slot starts
		/// with no delegate.
		/// </summary>
		protected override void initializeEvtDict() {
			evtDict = new Dictionary<DEVICE_DATAID, DataChangedDelegate>();
			evtDict.Add(DEVICE_DATAID.SRET_SITE_DATA, null);
		}

		/// <summary>
		/// The base constructor has already run both initializers; the device type is set
		/// afterwards.
		/// </summary>
		public ThreeGPPMRET(int threeGPPDeviceManagerInstance) : base(threeGPPDeviceManagerInstance) {
			hdlcLink.DeviceType = ThreeGPPType.THREEGPPDEVICE_TYPE.MRET;

			subUnitNoData = new ThreeGPPData.SubUnitNoData();
			subUnitNoData.SubUnitNo = 0x00;
		}

		/// <summary>
		/// Always returns false with null args. Frames other than an ANTENNA_ALARM_INDICATION
		/// I-frame are ignored and left unacknowledged.
		/// </summary>
		protected override bool ProcessAutonomousAlarmResponse(HDLCBuf frame, ref HDLCLink hdlcLink, out List<object> returnArgs) {
			bool returnValue = false;

			returnArgs = null;

			if ((frame.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.I_FRAME) && (frame.iframe.ep == EP.AISG20.ANTENNA_ALARM_INDICATION)) {
				// hdlcLink here is the ref parameter, which ProcessResponse binds to the device's
				// own link field, so the acknowledgement lands on the real link.
				hdlcLink.AckNo = hdlcLink.nextAckNo();

				var notification = new NotificationMessage.DeviceOnAutomonousAlarmResponse();
				notification.Status = HDLCLink.ConvertToString(hdlcLink.Status);
				notification.Addr = hdlcLink.Address;
				notification.BusNr = hdlcLink.BusNr;
				notification.DeviceID = hdlcLink.DeviceID;
				notification.DeviceType = hdlcLink.DeviceType;
				notification.SubUnitNoData = new ThreeGPPData.SubUnitNoData();
				// The first octet names the sub-unit that raised the alarm, and the remaining
				// bytes are the alarm data.
				notification.SubUnitNoData.SubUnitNo = frame.GetOctet();

				var rBuf = new Byte[frame.bytes_left];
				frame.GetOctets(rBuf, rBuf.Length);
				notification.AlarmStateData = new ThreeGPPData.AlarmStatusData();
				notification.AlarmStateData.DeserializeAutonomousAlarm(rBuf, rBuf.Length);

				// Fire Notification
				EventLoop.Notification.Fire(notification);
			}
			return returnValue;
		}

	/* response handler : It is called by ProcessResponse */

		public void ProcessAntennaGetNumberOfAntennas(ProtocolMessage.ProtocolBase message, HDLCBuf frame)
		{
			// A reply to this request also ends reconnection, the same as AlarmSubscribe does in
			// the base.
			if (hdlcLink.Status == HDLCLink.Status_t.RECONNECTING) {
				hdlcLink.Status = HDLCLink.Status_t.CONNECTED;
			}

			// The notification carries link state only; the antenna count is not passed on.
			EventLoop.Notification.Fire(new NotificationMessage.DeviceOnDataChange() {
				Status = HDLCLink.ConvertToString(hdlcLink.Status),
				Addr = hdlcLink.Address,
				BusNr = hdlcLink.BusNr,
				DeviceID = hdlcLink.DeviceID,
				DeviceType = hdlcLink.DeviceType,
				ThreeGPPData = null,
			});
		}

		public void ProcessAntennaGetTilt(ProtocolMessage.ProtocolBase message, HDLCBuf frame)
		{
			// Enqueue attaches this handler only to AntennaGetTilt messages, so the as-cast yields
			// a non-null message.
			ProtocolMessage.AntennaGetTilt antennaGetTiltMessage = message as ProtocolMessage.AntennaGetTilt;
			tiltData = antennaGetTiltMessage.tiltData;

			EventLoop.Notification.Fire(new NotificationMessage.DeviceOnDataChange() {
				Status = HDLCLink.ConvertToString(hdlcLink.Status),
				Addr = hdlcLink.Address,
				BusNr = hdlcLink.BusNr,
				DeviceID = hdlcLink.DeviceID,
				DeviceType = hdlcLink.DeviceType,
				ThreeGPPData = antennaGetTiltMessage.tiltData,
			});
		}

		public void ProcessAntennaGetDeviceData(ProtocolMessage.ProtocolBase message, HDLCBuf frame)
		{
			// Caches the field by its id; each cast expects fieldData's runtime type to match that
			// id. Other field ids are published but not cached.
			ProtocolMessage.AntennaGetDeviceData antennaGetDeviceDataMessage = message as ProtocolMessage.AntennaGetDeviceData;

			// save individually
			if (antennaGetDeviceDataMessage.fieldData.Field_ID == ThreeGPPData.FieldData.FIELD_ID.ANTENNA_MODEL) {
				antennaModelData = (ThreeGPPData.FieldData.FieldAntennaModelType)antennaGetDeviceDataMessage.fieldData;
			}
			else if (antennaGetDeviceDataMessage.fieldData.Field_ID == ThreeGPPData.FieldData.FIELD_ID.ANTENNA_MAX_TILT) {
				maxTiltData = (ThreeGPPData.FieldData.FieldMaxTiltType)antennaGetDeviceDataMessage.fieldData;
			}
			else if (antennaGetDeviceDataMessage.fieldData.Field_ID == ThreeGPPData.FieldData.FIELD_ID.ANTENNA_MIN_TILT) {
				minTiltData = (ThreeGPPData.FieldData.FieldMinTiltType)antennaGetDeviceDataMessage.fieldData;
			}

			// Published for every field id, cached or not.
			EventLoop.Notification.Fire(new NotificationMessage.DeviceOnDataChange() {
				Status = HDLCLink.ConvertToString(hdlcLink.Status),
				Addr = hdlcLink.Address,
				BusNr = hdlcLink.BusNr,
				DeviceID = hdlcLink.DeviceID,
				DeviceType = hdlcLink.DeviceType,
				ThreeGPPData = antennaGetDeviceDataMessage.fieldData
			});
		}

	}
}
