/*
 * Models an ASH device on an HDLC link. It adds response handlers for download start and
 * production date, and decodes autonomous alarm frames into notifications. A firmware download is
 * driven by completion callbacks: START reads the file, each APPLICATION completion advances the
 * shared DownloadRunData and enqueues the next segment of at most 69 octets, and the last
 * completion enqueues END. hdlcLink.Status moves from CONNECTED to DOWNLOADING and back, and the
 * callbacks use it to detect a lost link. The production date is fetched in two requests, the
 * second sent only after the unlock-state reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ThreeGPP_AISGStack.Protocol.ASHMessage;
using static ThreeGPP_AISGStack.Protocol.ThreeGPPData;
using ThreeGPPEngine.Tasks;
using static ThreeGPPEngine.Tasks.TaskMessage;

namespace ThreeGPP_AISGStack.Protocol
{
    public class ThreeGPPASH : ThreeGPPDevice
    {
        /// <summary>
        /// Largest number of file octets carried by one APPLICATION message.
        /// </summary>
        private const int FW_UPDATE_20_MAX_SEGMENT_LEN = 69;
        /// <summary>
        /// Shared by all download callbacks and handed by reference to progress notifications, so
        /// its values keep changing after each one is fired.
        /// </summary>
        public ThreeGPPData.DownloadData DownloadRunData = new DownloadData();
        public string ASHProductionSWDate = string.Empty;

        public ThreeGPPASH(int threeGPPDeviceManagerInstance)
            : base(threeGPPDeviceManagerInstance)
        {
            hdlcLink.DeviceType = ThreeGPPType.THREEGPPDEVICE_TYPE.ASH;
        }
        
        protected override void initializeRspDict()
        {
            // The base entries are added first. Dictionary.Add throws if the base already
            // registered either of these types.
            base.initializeRspDict();
            rspDict.Add(typeof(ProtocolMessage.AISGDownloadSTART), ProcessAISGDownloadSTART);
            rspDict.Add(typeof(ProtocolMessage.ASHGetProductionDateMessage), ProcessASHGetProductionDateMessage);
        }

        protected override void initializeEvtDict()
        {
            // Replaces rather than extends the base dictionary, so this device registers no
            // data-change events.
            evtDict = new Dictionary<DEVICE_DATAID, DataChangedDelegate>();
        }
        
        /// <summary>
        /// Always returns false with null returnArgs. The alarm is only reported through a
        /// notification.
        /// </summary>
        protected override bool ProcessAutonomousAlarmResponse(HDLCBuf frame, ref HDLCLink hdlcLink, out List<object> returnArgs)
        {
            bool returnValue = false;
            returnArgs = null;

            if (frame.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.I_FRAME && frame.iframe.ep == EP.AISG20.ALARM_INDICATION)
            {
                // The alarm I-frame is acknowledged by advancing the link's ack number before the
                // payload is decoded.
                hdlcLink.AckNo = hdlcLink.nextAckNo();
                ThreeGPPEngine.Tasks.NotificationMessage.DeviceOnAutomonousAlarmResponse notificationMessage =
                    new NotificationMessage.DeviceOnAutomonousAlarmResponse
                    {
                        Status = HDLCLink.ConvertToString(hdlcLink.Status),
                        Addr = hdlcLink.Address,
                        BusNr = hdlcLink.BusNr,
                        DeviceID = hdlcLink.DeviceID,
                        DeviceType = hdlcLink.DeviceType,
                        SubUnitNoData = null
                    };

                // The alarm payload is whatever remains unread in the frame after the header.
                byte[] buff = new byte[frame.bytes_left];
                frame.GetOctets(buff, buff.Length);

                notificationMessage.AlarmStateData = new AlarmStatusData();
                notificationMessage.AlarmStateData.DeserializeAutonomousAlarm(buff, buff.Length);

                EventLoop.Notification.Fire(notificationMessage);
            }

            return returnValue;
        }
        
        public void ProcessAISGDownloadSTART(ProtocolMessage.ProtocolBase message, HDLCBuf frame)
        {
            if (hdlcLink.Status == HDLCLink.Status_t.CONNECTED)
            {
                // The status changes only from CONNECTED, so starting a download from another
                // state leaves that state alone.
                hdlcLink.Status = HDLCLink.Status_t.DOWNLOADING;
            }

            DownloadRunData.downloadFileData = null;
            try
            {
                // A read error is swallowed and leaves the data null, which is reported below as
                // invalid file content.
                DownloadRunData.downloadFileData = File.ReadAllBytes(DownloadRunData.downloadFileName);
            }
            catch (Exception)
            {
            }
            if (DownloadRunData.downloadFileData == null)
            {
                hdlcLink.Status = HDLCLink.Status_t.CONNECTED;
                EventLoop.Notification.Fire(new NotificationMessage.AISGDownload_Complete { FailureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.INVALID_FILE_CONTENT) });
                return;
            }
            DownloadRunData.totalBytes = DownloadRunData.downloadFileData.Length;
            DownloadRunData.bytesTransferred = 0;
            DownloadRunData.idx = 0;
            // For example, a 150-octet file is sent as segments of 69, 69 and 12 octets, followed
            // by END. An empty file sends one zero-length segment, whose completion goes straight
            // to END.
            DownloadRunData.SegmentLength = Math.Min((DownloadRunData.downloadFileData.Length - DownloadRunData.bytesTransferred), FW_UPDATE_20_MAX_SEGMENT_LEN);

            //Application
            ProtocolMessage.AISGDownloadAPPLICATION appCmd = new ProtocolMessage.AISGDownloadAPPLICATION(On_Complete_AISGDownloadAPPLICATION);
            appCmd.DataBuffer = new byte[DownloadRunData.SegmentLength];
            Array.Copy(DownloadRunData.downloadFileData, DownloadRunData.idx, appCmd.DataBuffer, 0, DownloadRunData.SegmentLength);
            
            Enqueue(appCmd);
        }

        private void On_Complete_AISGDownloadAPPLICATION(object sender, ProtocolMessage.InvokeEventArgs args)
        {
            // Completions whose sender is not an ASH device are ignored entirely, including
            // failures.
            if (!(sender is ThreeGPPASH))
                return;

            if (args != null && args.paramList != null && args.paramList.Count == 1 && args.paramList[0] != null)
            {
                if (args.paramList[0] is ThreeGPPData.FailureData)
                {
                    EventLoop.Notification.Fire(new ThreeGPPEngine.Tasks.NotificationMessage.AISGDownload_Complete
                    {
                        FailureData = (ThreeGPPData.FailureData)args.paramList[0]
                    });

                    // After a reported failure the link returns to CONNECTED, so a new download
                    // can start.
                    hdlcLink.Status = HDLCLink.Status_t.CONNECTED;
                    return;
                }
            }

            // If something else changed the status during the transfer, the download ends as
            // DISCONNECTED and the status is left as found.
            if (hdlcLink.Status != HDLCLink.Status_t.DOWNLOADING)
            {
                EventLoop.Notification.Fire(new ThreeGPPEngine.Tasks.NotificationMessage.AISGDownload_Complete
                {
                    FailureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.DISCONNECTED)
                });
                return;
            }

            // idx and bytesTransferred advance together and stay equal. idx is the copy offset
            // into the file.
            DownloadRunData.idx += DownloadRunData.SegmentLength;
            DownloadRunData.bytesTransferred += DownloadRunData.SegmentLength;

            EventLoop.Notification.Fire(new ThreeGPPEngine.Tasks.NotificationMessage.AISGDownload_Progress
            {
                downloadData = DownloadRunData
            });

            // Uses the remaining octet count both to choose the next step and, through Math.Min,
            // to size the last, shorter segment.
            if ((DownloadRunData.totalBytes - DownloadRunData.bytesTransferred) > 0)
            {
                //Application
                ProtocolMessage.AISGDownloadAPPLICATION appCmd = new ProtocolMessage.AISGDownloadAPPLICATION(On_Complete_AISGDownloadAPPLICATION);
                DownloadRunData.SegmentLength = Math.Min((DownloadRunData.downloadFileData.Length - DownloadRunData.bytesTransferred), FW_UPDATE_20_MAX_SEGMENT_LEN);
                appCmd.DataBuffer = new byte[DownloadRunData.SegmentLength];
                Array.Copy(DownloadRunData.downloadFileData, DownloadRunData.idx, appCmd.DataBuffer, 0, DownloadRunData.SegmentLength);

                Enqueue(appCmd);
            }
            else
            {
                //END
                ProtocolMessage.AISGDownloadEND endCmd = new ProtocolMessage.AISGDownloadEND(On_Complete_AISGDownloadEND);
                Enqueue(endCmd);
                
            }
        }

        private void On_Complete_AISGDownloadEND(object sender, ProtocolMessage.InvokeEventArgs args)
        {
            // The status is restored before the reply is examined. So when args is null the branch
            // below always reports DISCONNECTED.
            if (hdlcLink.Status == HDLCLink.Status_t.DOWNLOADING)
            {
                hdlcLink.Status = HDLCLink.Status_t.CONNECTED;
            }

            if (args != null && args.paramList != null && args.paramList.Count == 1)
            {
                // Only a single FailureData argument counts as failure. Any other non-null args
                // fall through to a success notification without FailureData.
                if (args.paramList[0] is ThreeGPPData.FailureData)
                {
                    EventLoop.Notification.Fire(new ThreeGPPEngine.Tasks.NotificationMessage.AISGDownload_Complete
                    {
                        FailureData = (ThreeGPPData.FailureData)args.paramList[0]
                    });
                    return;
                }
            }
            else if (args == null && hdlcLink.Status != HDLCLink.Status_t.DOWNLOADING)
            {
                EventLoop.Notification.Fire(new ThreeGPPEngine.Tasks.NotificationMessage.AISGDownload_Complete
                {
                    FailureData = new ThreeGPPData.FailureData(ThreeGPPData.FailureData.FAILURE_CODE.DISCONNECTED)
                });
                return;
            }

            EventLoop.Notification.Fire(new ThreeGPPEngine.Tasks.NotificationMessage.AISGDownload_Complete());
        }

        public void ProcessASHGetProductionDateMessage(ProtocolMessage.ProtocolBase message, HDLCBuf frame)
        {
            ProtocolMessage.ASHGetProductionDateMessage request = message as ProtocolMessage.ASHGetProductionDateMessage;
            // Replies in other states are ignored here. The follow-up request is sent only after
            // the unlock-state reply, which chains the two steps.
            if (request != null && request.MessageState == ProtocolMessage.STATE_GETPRODUCT_DATE.STATE_UNLOCK)
            {
                ProtocolMessage.ASHGetProductionDateMessage getDateManual = new ProtocolMessage.ASHGetProductionDateMessage(ProtocolMessage.STATE_GETPRODUCT_DATE.STATE_GETPRODUCT_DATE, OnComplete_ASHGetProductionDate);
                
                Enqueue(getDateManual);
            }

        }

        private void OnComplete_ASHGetProductionDate(object sender, ProtocolMessage.InvokeEventArgs args)
        {
            ThreeGPPData.GetProductDateData producDateObj = null;
            if (args != null && args.paramList != null && args.paramList.Count == 1 && args.paramList[0] != null && args.paramList[0] is ThreeGPPData.GetProductDateData)
            {
                producDateObj = args.paramList[0] as ThreeGPPData.GetProductDateData;
            }

            // The stored date and the notification change only for a date-state result. Anything
            // else leaves ASHProductionSWDate as it was.
            if (producDateObj != null && producDateObj.MessageState == ProtocolMessage.STATE_GETPRODUCT_DATE.STATE_GETPRODUCT_DATE)
            {
                ASHProductionSWDate = producDateObj.ProductionDateStr;
                EventLoop.Notification.Fire(new NotificationMessage.DeviceGet_ProductionDate
                {
                    DeviceID = hdlcLink.DeviceID,
                    ProductionDate = producDateObj.ProductionDateStr,
                });
            }
        }
    }
}
