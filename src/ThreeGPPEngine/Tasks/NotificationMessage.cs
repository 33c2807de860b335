/*
 * Defines the notification IDs and the payload classes that EventLoop carries from the managers to
 * subscribers. Each payload class stamps its own NOTIFICATION_ID in its constructor, and
 * EventLoop.Main picks callbacks by that ID alone. A callback therefore receives a
 * NotificationBase and has to cast it to the class that matches the ID it subscribed to.
 * Device-related payloads share their addressing fields through DeviceNotificationBase.
 */
using System;
using System.Linq;

namespace ThreeGPPEngine.Tasks
{
    /*
     * EventLoop task sends any incoming message from each Managers to
     * any task that subsribed to the incoming message. 
     * 
     */
    public class NotificationMessage
    {
        /// <summary>
        /// Explicit values run from 0 to 16; the order differs from EventLoop.initializeEvtDict,
        /// which does not matter because that table is keyed by value.
        /// </summary>
        public enum NOTIFICATION_ID
        {
            THREAD_ON_UPDATE = 0,
            REPL_ON_PRINT = 1,
            CODE_HIGHLIGHT = 2,
            DEVICE_STATUS_CHANGED = 3,
            DEVICE_TABLE_CHANGED = 4,
            SCAN_ON_BEGIN = 5,
            SCAN_ON_UPDATE = 6,
            SCAN_ON_END = 7,
            MUTEX_RELEASED = 8,
            DEVICE_ON_AUTONOMOUS_ALARM_RESPONSE = 9,
            DEVICE_ON_DATA_CHANGE = 10,
            ASSIGN_ADDRESSWTYPE_COMPLETE = 11,
            DEVICE_DISCONNECT_COMPLETE = 12,
            AISG_DOWNLOAD_PROGRESS = 13,
            AISG_DOWNLOAD_COMPLETE = 14,
            DEVICE_GETINFO_UPDATE = 15,
            DEVICE_GET_PRODUCTION_DATE = 16,
        };

        /// <summary>
        /// Derives from EventArgs to fit the (sender, args) shape of NotificationEventDelegate. A
        /// bare instance keeps ID at its default 0, which is THREAD_ON_UPDATE, so each subclass
        /// below sets ID in its constructor.
        /// </summary>
        public class NotificationBase : EventArgs
        {
            public NOTIFICATION_ID ID { get; set; }

            public NotificationBase() { }
        }

        /*
         * Notification Message
         */

        public class ThreadOnUpdate : NotificationBase
        {
            /// <summary>
            /// Task.NotifyThreadStatus fills these with the current managed thread ID and the given
            /// name, instance and status; EventLoop reports its ToString(), instance 0 and IDLE.
            /// </summary>
            public int ThreadID { get; set; }
            public int Instance { get; set; }
            public string Status { get; set; }
            public string Name { get; set; }

            public ThreadOnUpdate()
            {
                ID = NOTIFICATION_ID.THREAD_ON_UPDATE;
            }
        }

        public class REPLOnPrint : NotificationBase
        {
            public string OutStream { get; set; }

            public REPLOnPrint()
            {
                ID = NOTIFICATION_ID.REPL_ON_PRINT;
            }
        }

        /// <summary>
        /// Built by EventLoop.Notification.CodeHighlight from its three arguments.
        /// </summary>
        public class CodeOnHighlight : NotificationBase
        {
            public int documentID { get; set; }
            public int f_lineno { get; set; }
            public System.Windows.Media.Color color { get; set; }

            public CodeOnHighlight()
            {
                ID = NOTIFICATION_ID.CODE_HIGHLIGHT;
            }
        }

        /// <summary>
        /// Carries no data, so the ID alone is the signal.
        /// </summary>
        public class ScanBegin : NotificationBase
        {
            public ScanBegin()
            {
                ID = NOTIFICATION_ID.SCAN_ON_BEGIN;
            }
        }

        public class ScanEnd : NotificationBase
        {
            public int ScanTime_sec { get; set; }
            public int Instance { get; set; }
            public ScanEnd()
            {
                ID = NOTIFICATION_ID.SCAN_ON_END;
            }
        }

        public class ScanOnUpdate : NotificationBase
        {
            public int BusNr { get; set; }
            public string DeviceID { get; set; }
            public ThreeGPP_AISGStack.Protocol.ThreeGPPType.THREEGPPDEVICE_TYPE DeviceType { get; set; }
            public ScanOnUpdate()
            {
                ID = NOTIFICATION_ID.SCAN_ON_UPDATE;
            }
        }

        public class MutexReleased : NotificationBase
        {
            /// <summary>
            /// Typed as object, so subscribers have to compare or cast it themselves.
            /// </summary>
            public object Resource { get; set; }
            public MutexReleased()
            {
                ID = NOTIFICATION_ID.MUTEX_RELEASED;
            }
        }

        /// <summary>
        /// Has no constructor that sets ID, so a plain instance reports THREAD_ON_UPDATE; the
        /// device notifications derive from it and set their own.
        /// </summary>
        public class DeviceNotificationBase : NotificationBase
        {
            public string DeviceID { get; set; }
            public ThreeGPP_AISGStack.Protocol.ThreeGPPType.THREEGPPDEVICE_TYPE DeviceType { get; set; }
            public Int32 Addr { get; set; }
            public Int32 BusNr { get; set; }
            public string Status { get; set; }
        }

        public class DeviceStatusChanged : DeviceNotificationBase
        {
            /// <summary>
            /// A public field rather than a property, alongside the Status string inherited from
            /// DeviceNotificationBase; the two are set independently.
            /// </summary>
            public ThreeGPP_AISGStack.Protocol.HDLCLink.Status_t Status_t;
            
            public DeviceStatusChanged()
            {
                ID = NOTIFICATION_ID.DEVICE_STATUS_CHANGED;
            }
        }

        /// <summary>
        /// Like ScanBegin, carries no data beyond its ID.
        /// </summary>
        public class DeviceTableChanged : NotificationBase
        {
            public DeviceTableChanged()
            {
                ID = NOTIFICATION_ID.DEVICE_TABLE_CHANGED;
            }
        }

        public class DeviceOnAutomonousAlarmResponse : DeviceNotificationBase
        {
            /// <summary>
            /// Alarm and sub-unit data arrive together with the device addressing inherited from
            /// DeviceNotificationBase.
            /// </summary>
            public ThreeGPP_AISGStack.Protocol.ThreeGPPData.AlarmStatusData AlarmStateData { get; set; }
            public ThreeGPP_AISGStack.Protocol.ThreeGPPData.SubUnitNoData SubUnitNoData { get; set; }

            public DeviceOnAutomonousAlarmResponse()
            {
                ID = NOTIFICATION_ID.DEVICE_ON_AUTONOMOUS_ALARM_RESPONSE;
            }
        }
        public class DeviceOnDataChange : DeviceNotificationBase
        {
            /// <summary>
            /// Typed as object, so the subscriber must know or test the concrete data type before
            /// using it.
            /// </summary>
            public object ThreeGPPData { get; set; }

            public DeviceOnDataChange()
            {
                ID = NOTIFICATION_ID.DEVICE_ON_DATA_CHANGE;
            }
            
        }

        public class AssignAddressWType_Complete : NotificationBase
        {
            public string DeviceID { get; set; }
            /// <summary>
            /// Holds the device object as well as its DeviceID string, unlike
            /// DeviceDisConnect_Complete, which carries only the ID.
            /// </summary>
            public ThreeGPP_AISGStack.Protocol.ThreeGPPDevice DeviceObject { get; set; }

            public AssignAddressWType_Complete()
            {
                ID = NOTIFICATION_ID.ASSIGN_ADDRESSWTYPE_COMPLETE;
            }
        }

        public class DeviceDisConnect_Complete : NotificationBase
        {
            public string DeviceID { get; set; }

            public DeviceDisConnect_Complete()
            {
                ID = NOTIFICATION_ID.DEVICE_DISCONNECT_COMPLETE;
            }
        }
        public class DeviceGetInfo_Update : NotificationBase
        {
            public string DeviceID { get; set; }
            public ThreeGPP_AISGStack.Protocol.ThreeGPPData.InfoData DeviceInfoData { get; set; }

            public DeviceGetInfo_Update()
            {
                ID = NOTIFICATION_ID.DEVICE_GETINFO_UPDATE;
            }
        }
        public class DeviceGet_ProductionDate : NotificationBase
        {
            public string DeviceID { get; set; }
            /// <summary>
            /// The date travels as a string, and nothing here parses it.
            /// </summary>
            public string ProductionDate { get; set; }

            public DeviceGet_ProductionDate()
            {
                ID = NOTIFICATION_ID.DEVICE_GET_PRODUCTION_DATE;
            }
        }
        public class AISGDownload_Complete : NotificationBase
        {
            public string DeviceID { get; set; }

            public string DownloadStatus { get; set; }
            public ThreeGPP_AISGStack.Protocol.ThreeGPPData.FailureData FailureData { get; set; }
            
            public AISGDownload_Complete()
            {
                ID = NOTIFICATION_ID.AISG_DOWNLOAD_COMPLETE;
            }
        }

        public class AISGDownload_Progress : NotificationBase
        {
            public string DeviceID { get; set; }
            /// <summary>
            /// Raw counts only, so a subscriber that shows progress computes the ratio itself; for
            /// example, 2048 of 8192 bytes is 25 percent.
            /// </summary>
            public int TotalBytes { get; set; }
            public int BytesTransferred { get; set; }
            public ThreeGPP_AISGStack.Protocol.ThreeGPPData.DownloadData downloadData { get; set; }
            
            public AISGDownload_Progress()
            {
                ID = NOTIFICATION_ID.AISG_DOWNLOAD_PROGRESS;
            }
        }
    }
}
