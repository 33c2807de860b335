/*
 * Extends the generic device for a single-antenna device. It adds handlers for GetTilt and
 * GetDeviceData, marks its link as SRET, and adds SRET_SITE_DATA as the only subscribable event
 * id. The handlers cache the last tilt and selected device-data fields and publish
 * DeviceOnDataChange notifications. Alarm frames that arrive unasked are acknowledged and
 * published with no sub-unit.
 */
namespace ThreeGPP_AISGStack.Protocol {
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	using ThreeGPPEngine;
	using ThreeGPPEngine.Tasks;
	
	/// <summary>
	/// Last values reported by the device; each is set only by the matching response handler below.
	/// </summary>
	public class ThreeGPPSRET : ThreeGPPDevice {
		public ThreeGPPData.TiltData tiltData { get; protected set; }
		public ThreeGPPData.FieldData.FieldAntennaModelType antennaModelData { get; protected set; }
		public ThreeGPPData.FieldData.FieldMaxTiltType maxTiltData { get; protected set; }
		public ThreeGPPData.FieldData.FieldMinTiltType minTiltData { get; protected set; }

		/// <summary>
		/// Calls the base first so the generic handlers exist, then adds the tilt and device-data
		/// types.
		/// </summary>
		protected override void initializeRspDict() {
			base.initializeRspDict();
			rspDict.Add(typeof(ProtocolMessage.GetTilt), ProcessGetTilt);
			rspDict.Add(typeof(ProtocolMessage.GetDeviceData), ProcessGetDeviceData);
		}

		/// <summary>
		/// The slot starts with no delegate until someone subscribes.
		/// </summary>
		protected override void initializeEvtDict() {
			evtDict = new Dictionary<DEVICE_DATAID, DataChangedDelegate>();
			evtDict.Add(DEVICE_DATAID.SRET_SITE_DATA, null);
		}

		/// <summary>
		/// Runs after the base constructor, so the link already exists when its type is set.
		/// </summary>
		public ThreeGPPSRET(int threeGPPDeviceManagerInstance) : base(threeGPPDeviceManagerInstance) {
			hdlcLink.DeviceType = ThreeGPPType.THREEGPPDEVICE_TYPE.SRET;
		}

		/// <summary>
		/// Always returns false with null args. Only an I-frame carrying ALARM_INDICATION is
		/// acknowledged and published; any other frame is dropped.
		/// </summary>
		protected override bool ProcessAutonomousAlarmResponse(HDLCBuf frame, ref HDLCLink hdlcLink, out List<object> returnArgs) {
			bool returnValue = false;

			returnArgs = null;

			if ((frame.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.I_FRAME) && (frame.iframe.ep == EP.AISG20.ALARM_INDICATION)) {
				hdlcLink.AckNo = hdlcLink.nextAckNo();

				NotificationMessage.DeviceOnAutomonousAlarmResponse msg = new NotificationMessage.DeviceOnAutomonousAlarmResponse();
				msg.Status = HDLCLink.ConvertToString(hdlcLink.Status);
				msg.Addr = hdlcLink.Address;
				msg.BusNr = hdlcLink.BusNr;
				msg.DeviceID = hdlcLink.DeviceID;
				msg.DeviceType = hdlcLink.DeviceType;
				// This device has no sub-units, so the whole remaining payload is alarm data.
				msg.SubUnitNoData = null;

				var rBuf = new Byte[frame.bytes_left];
				frame.GetOctets(rBuf, rBuf.Length);
				msg.AlarmStateData = new ThreeGPPData.AlarmStatusData();
				msg.AlarmStateData.DeserializeAutonomousAlarm(rBuf, rBuf.Length);

				// Fire Notification
				EventLoop.Notification.Fire(msg);
			}
			return returnValue;
		}

	/* response handler : It is called by ProcessResponse */

		public void ProcessGetTilt(ProtocolMessage.ProtocolBase message, HDLCBuf frame) {
			// The cast relies on Enqueue attaching this handler only to GetTilt messages.
			ProtocolMessage.GetTilt getTiltMessage = (ProtocolMessage.GetTilt)message;
			tiltData = getTiltMessage.tiltData;

			EventLoop.Notification.Fire(new NotificationMessage.DeviceOnDataChange() {
				Status = HDLCLink.ConvertToString(hdlcLink.Status),
				Addr = hdlcLink.Address,
				BusNr = hdlcLink.BusNr,
				DeviceID = hdlcLink.DeviceID,
				DeviceType = hdlcLink.DeviceType,
				ThreeGPPData = getTiltMessage.tiltData,
			});
		}

		public void ProcessGetDeviceData(ProtocolMessage.ProtocolBase message, HDLCBuf frame) {
			// Caches only the model, maximum and minimum tilt fields. Each cast expects
			// fieldData's runtime type to match its Field_ID.
			ProtocolMessage.GetDeviceData getDeviceDataMessage = (ProtocolMessage.GetDeviceData)message;
			// save individually
			if (getDeviceDataMessage.fieldData.Field_ID == ThreeGPPData.FieldData.FIELD_ID.ANTENNA_MODEL) {
				antennaModelData = (ThreeGPPData.FieldData.FieldAntennaModelType)getDeviceDataMessage.fieldData;
			}
			else if (getDeviceDataMessage.fieldData.Field_ID == ThreeGPPData.FieldData.FIELD_ID.ANTENNA_MAX_TILT) {
				maxTiltData = (ThreeGPPData.FieldData.FieldMaxTiltType)getDeviceDataMessage.fieldData;
			}
			else if (getDeviceDataMessage.fieldData.Field_ID == ThreeGPPData.FieldData.FIELD_ID.ANTENNA_MIN_TILT) {
				minTiltData = (ThreeGPPData.FieldData.FieldMinTiltType)getDeviceDataMessage.fieldData;
			}

			// Other field ids are still published here, just not cached.
			EventLoop.Notification.Fire(new NotificationMessage.DeviceOnDataChange() {
				Status = HDLCLink.ConvertToString(hdlcLink.Status),
				Addr = hdlcLink.Address,
				BusNr = hdlcLink.BusNr,
				DeviceID = hdlcLink.DeviceID,
				DeviceType = hdlcLink.DeviceType,
				ThreeGPPData = getDeviceDataMessage.fieldData,
			});
		}
	}
}
