/*
 * Defines the messages that tasks post to each other's queues with TaskQPost and read back with
 * TaskQPend. Each subclass sets its MESSAGE_ID in its constructor. The receiving task switches on
 * that ID and casts to the subclass, as EventLoop.Main does for NOTIFY. The base fields srcId,
 * mgrId and sender travel with every message, and MessageResponse copies them from the request it
 * answers.
 */
using System;

/*
 * MESSAGE GROUPS: SEND AND RECEIVE : Use this to send message to any manager
 * 
 *  - CommPortManager 
 *  - ThreeGPPManager / DeviceManager / xxxManagers...
 *  - EventLoop
 *  
 *  - notification     
 *  - protocol         
 *  - response         
 */

namespace ThreeGPPEngine.Tasks
{
    public class TaskMessage
    {
        /* Main Message */
        public enum MESSAGE_ID
        {
            ECHO = 0,
            NOTIFY = 1,
            SYS_LOG = 2,        /* Reporting to Event Log Table */
            THREEGPP = 3,
            APP_EXIT = 4,
            OS_SCHEDULE = 5, /* Yield() scheduling */
            RESPONSE = 6,
                /// <summary>
                /// The values after RESPONSE are numbered implicitly: SCAN_START is 7, SCAN_CANCEL
                /// 8, COMMISSION_DEVICE 9, CLEAR_DEVICE_TABLE 10, PROTOCOL 11 and AISG_DOWNLOAD 12.
                /// </summary>
                SCAN_START,
                SCAN_CANCEL,
                COMMISSION_DEVICE,
                CLEAR_DEVICE_TABLE,
                PROTOCOL,
                AISG_DOWNLOAD
        };

        
        /// <summary>
        /// The failure codes are separate bits, so they combine; for example, RCS_TimeOut |
        /// RCS_Fail is 10. RCS_OK and RCS_DoneOK are both 0, and since every value contains flag 0,
        /// HasFlag(RCS_OK) is true for any code, so success has to be tested by comparing with
        /// RCS_OK.
        /// </summary>
        [Flags]
        public enum RESPONSE_CODE {
            RCS_OK = 0,
            RCS_DoneOK = RCS_OK,
            RCS_TimeOut = 2,
            RCS_FormatError = 4,
            RCS_Fail = 8
        };

        public TaskMessage()
        {

        }

        /* [BASE] TASK MESSAGE */
        public class MessageBase
        {
            /// <summary>
            /// Set only by the constructor and exposed read-only through sender.
            /// </summary>
            Task m_sender = null;

            /// <summary>
            /// Not set by this constructor, so a bare MessageBase has ID 0, which is ECHO;
            /// subclasses assign their own.
            /// </summary>
            public MESSAGE_ID ID { get; set; }
            public int srcId { get; set; }
            public int mgrId { get; set; }
            public Task sender { get { return m_sender; } }

            public MessageBase(int srcId, int mgrId, Task sender)
            {
                this.srcId = srcId;
                this.mgrId = mgrId;
                this.m_sender = sender;
            }
        }

        public class MessageResponse : MessageBase
        {
            public RESPONSE_CODE ResponseCode { get; set; }

            public MessageBase Message { get; protected set; }

            /// <summary>
            /// Copies srcId, mgrId and sender from the request, and message is dereferenced in the
            /// base call, so it must not be null.
            /// </summary>
            public MessageResponse(RESPONSE_CODE responseCode, MessageBase message):
                base(message.srcId, message.mgrId, message.sender)
            {
                ID = MESSAGE_ID.RESPONSE;
                ResponseCode = responseCode;
                Message = message;
            }

            /// <summary>
            /// For replies that answer no request: addressing is zero, and sender and Message are
            /// null.
            /// </summary>
            public MessageResponse(RESPONSE_CODE responseCode):
                base(0, 0, null)
            {
                ID = MESSAGE_ID.RESPONSE;
                ResponseCode = responseCode;
                Message = null;
            }

        }

        public class ThreeGPP : MessageBase
        {
            public  ThreeGPP_AISGStack.Protocol.HDLCBuf hdlcBuf { get; set; }

            /// <summary>
            /// No constructor sets this, so it stays 0 unless the sender assigns it.
            /// </summary>
            public int timeout_msec { get; set; }
            
            /// <summary>
            /// Shared by all three constructors so that each one stamps THREEGPP.
            /// </summary>
            void Init(ThreeGPP_AISGStack.Protocol.HDLCBuf hdlcBuf)
            {
                ID = MESSAGE_ID.THREEGPP;
                this.hdlcBuf = hdlcBuf;
            }

            public ThreeGPP(int srcId, int mgrId, Task sender) : base(srcId, mgrId, sender)
            {
                Init(null);
            }

            public ThreeGPP(int srcId, int mgrId, Task sender, ThreeGPP_AISGStack.Protocol.HDLCBuf hdlcBuf) : base(srcId, mgrId, sender)
            {
                Init(hdlcBuf);
            }
            
            /// <summary>
            /// Leaves sender null, so a MessageResponse built from this message has no sender
            /// either.
            /// </summary>
            public ThreeGPP(int srcId, int mgrId) : base(srcId, mgrId, null)
            {
                Init(null);
            }
        }

        public class AppExit : MessageBase
        {
            /// <summary>
            /// Task.ExitThread posts this from Dispose to wake a worker that is blocked in
            /// TaskQPend.
            /// </summary>
            public AppExit(int srcId, int mgrId, Task sender) : base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.APP_EXIT;
            }
        }

        public class OS_Schedule : MessageBase
        {
            public object Obj { get; set; }
            public OS_Schedule(int srcId, int mgrId, Task sender) : base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.OS_SCHEDULE;
            }
        }

        public class Notify : MessageBase
        {
            public NotificationMessage.NotificationBase notification { get; set; }
            public Notify(int srcId, int mgrId, Task sender) : base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.NOTIFY;
                // A placeholder that Notification.Fire replaces with the real payload before
                // posting.
                notification = new NotificationMessage.NotificationBase();
            }
        }
        public class Commission : MessageBase
        {
            public string uniqueID { get; set; }
            public byte deviceType { get; set; }
            public Commission(int srcId, int mgrId, Task sender)
                :base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.COMMISSION_DEVICE;
            }
        }

        public class ScanStart : MessageBase
        {
            public ScanStart(int srcId, int mgrId, Task sender) : base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.SCAN_START;
            }
        }

        public class ClearDeviceTable : MessageBase
        {
            public ClearDeviceTable(int srcId, int mgrId, Task sender)
                :base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.CLEAR_DEVICE_TABLE;
            }
        }
        public class AISGDownloadTask : MessageBase
        {
            public string HubDeviceID { get; set; }
            public string FWFileName { get; set; }
            public AISGDownloadTask(int srcId, int mgrId, Task sender)
                : base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.AISG_DOWNLOAD;
            }
            /// <summary>
            /// Casts the TASK_ID to its enum number; for example, THREEGPP_DEVICE_MANAGER becomes
            /// srcId 2.
            /// </summary>
            public AISGDownloadTask(TaskFactory.TASK_ID srcId, int mgrId, Task sender) : this((int)srcId, mgrId, sender) { }
        }
        public class Protocol: MessageBase
        {
            public ThreeGPP_AISGStack.Protocol.ProtocolMessage.ProtocolBase protocol { get; set; }
            public Protocol(int srcId, int mgrId, Task sender)
                :base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.PROTOCOL;
                // With no protocol given, an empty ProtocolBase is created, so protocol is not
                // null after this constructor.
                protocol = new ThreeGPP_AISGStack.Protocol.ProtocolMessage.ProtocolBase();
            }
            public Protocol(int srcId, int mgrId, Task sender, ThreeGPP_AISGStack.Protocol.ProtocolMessage.ProtocolBase protocol)
                : base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.PROTOCOL;
                this.protocol = protocol;
            }
            /// <summary>
            /// Same cast as in AISGDownloadTask: THREEGPP_BUS_MANAGER becomes srcId 0 and
            /// THREEGPP_SCANNER becomes 1.
            /// </summary>
            public Protocol(TaskFactory.TASK_ID srcId, int mgrId, Task sender, ThreeGPP_AISGStack.Protocol.ProtocolMessage.ProtocolBase protocol)
                : this((int)srcId, mgrId, sender, protocol) { }
        }

        public class SysLog : MessageBase
        {
            public string text { get; set; }
            public ThreeGPP_AISGStack.Diagnostic.TextboxTraceListener.enumCategory category { get; set; }
            /// <summary>
            /// Leaves text null and category at its default; the second constructor sets both.
            /// </summary>
            public SysLog(int srcId, int mgrId, Task sender) : base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.SYS_LOG;
            }
            public SysLog(int srcId, int mgrId, Task sender, 
                ThreeGPP_AISGStack.Diagnostic.TextboxTraceListener.enumCategory category, 
                string txt) : base(srcId, mgrId, sender)
            {
                ID = MESSAGE_ID.SYS_LOG;
                text = txt;
                this.category = category;
            }
        }
    }
}
