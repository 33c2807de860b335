/*
 * Holds the link state for one device on the control bus: its identifier, type, bus number,
 * address, status and two modulo-8 counters for sent and acknowledged frames. Changing Address,
 * BusNr or Status to a new value posts a DeviceStatusChanged notification through the engine's
 * event loop. The notification carries a snapshot of the other link fields, so listeners get the
 * whole device picture on any change. Setting a property to the value it already holds posts
 * nothing. The sequence helpers advance the counters with wrap-around and can realign SeqNo to an
 * acknowledgment number from the device.
 */
using System;
using ThreeGPPEngine.Tasks;

namespace ThreeGPP_AISGStack.Protocol
{
    public class HDLCLink
    {
        public string DeviceID
        {
            get;
            set;
        }

        public ThreeGPP_AISGStack.Protocol.ThreeGPPType.THREEGPPDEVICE_TYPE DeviceType
        {
            get;
            set;
        }

        public byte SeqNo
        {
            get;
            set;
        }

        public byte AckNo
        {
            get;
            set;
        }

        byte m_Address;
        public byte Address
        {
            get
            {
                return m_Address;
            }
            set
            {
                // The comparison runs against the stored value before it is overwritten, so only a
                // real change notifies. The event carries the new address with the current status
                // text and bus number.
                if (m_Address != value)
                {
                    ThreeGPPEngine.Tasks.NotificationMessage.DeviceStatusChanged devEvent = new ThreeGPPEngine.Tasks.NotificationMessage.DeviceStatusChanged();
                    devEvent.Status = ConvertToString(m_Status);
                    devEvent.Addr = value;
                    devEvent.BusNr = m_BusNr;
                    devEvent.DeviceID = DeviceID;
                    devEvent.DeviceType = this.DeviceType;
                    ThreeGPPEngine.Tasks.EventLoop.Notification.Fire(devEvent);
                }
                m_Address = value;
            }
        }

        byte m_BusNr;
        public byte BusNr
        {
            get
            {
                return m_BusNr;
            } 
            set
            {
                // Works like the Address setter: the event pairs the new bus number with the
                // current address and status, and repeated writes of the same number stay silent.
                if (m_BusNr != value)
                {
                    ThreeGPPEngine.Tasks.NotificationMessage.DeviceStatusChanged devEvent = new ThreeGPPEngine.Tasks.NotificationMessage.DeviceStatusChanged();
                    devEvent.Status = ConvertToString(m_Status);
                    devEvent.Addr = m_Address;
                    devEvent.BusNr = value;
                    devEvent.DeviceID = DeviceID;
                    devEvent.DeviceType = this.DeviceType;

                    ThreeGPPEngine.Tasks.EventLoop.Notification.Fire(devEvent);
                }
                m_BusNr = value;
            }
        }        

        [Flags]
        public enum Status_t
        {
            IDLE = 0,
            BUSY = 1,
            NOT_RESPONDING = 2,
            RECONNECTING = 3,
            CONNECTED = 4,
            RETRIEVING = 5,
            DOWNLOADING = 6,
            CALIBRATING = 7,
            SELFTEST = 8,
            MOVING = 9

        }

        Status_t m_Status;
        public Status_t Status
        {
            get
            {
                return m_Status;
            }
            set
            {
                // Unlike the Address and BusNr events, this one also fills the enum field
                // Status_t, so listeners get the raw value as well as its display text.
                if (m_Status != value)
                {
                    //notify device status changed
                    ThreeGPPEngine.Tasks.NotificationMessage.DeviceStatusChanged devEvent= new ThreeGPPEngine.Tasks.NotificationMessage.DeviceStatusChanged();
                    devEvent.Status = ConvertToString(value);
                    devEvent.Addr = this.Address;
                    devEvent.BusNr = BusNr;
                    devEvent.DeviceID = DeviceID;                    
                    devEvent.DeviceType = this.DeviceType;
                    devEvent.Status_t = value;
                    ThreeGPPEngine.Tasks.EventLoop.Notification.Fire(devEvent);
                }
                    m_Status = value;
            }
        }

        /// <summary>
        /// IDLE, and any value outside the listed cases, falls through to an empty string, so an
        /// idle device shows a blank status text.
        /// </summary>
        public static string ConvertToString(Status_t status)
        {
            switch (status)
            {
                case Status_t.BUSY:                    
                    return "Busy"; 
                case Status_t.CONNECTED:                    
                    return "Connected";
                case Status_t.NOT_RESPONDING:
                    return "Not Responding";
                case Status_t.RECONNECTING:
                    return "Reconnecting";
                case Status_t.RETRIEVING:
                    return "Retrieving";
                case Status_t.DOWNLOADING:
                    return "Downloading";
                case Status_t.CALIBRATING:
                    return "Calibrating";
                case Status_t.SELFTEST:
                    return "SelfTest";
                case Status_t.MOVING:
                    return "Moving";
            }
            return string.Empty;
        }

        /// <summary>
        /// The counter wraps modulo 8 by masking the low three bits, for example 6 gives 7 and 7
        /// gives (8 &amp; 7) = 0.
        /// </summary>
        private byte nextVrVs(byte VrVs)
        {
            return (byte)((VrVs + 1) & 7);
        }

        /// <summary>
        /// Advances a caller-held counter in place. nextSeqNo and nextAckNo only return the
        /// following value and leave SeqNo and AckNo unchanged.
        /// </summary>
        public void updateVrVs( ref byte VrVs)
        {
            VrVs = nextVrVs(VrVs);
        }

        public byte nextSeqNo()
        {
            return nextVrVs(SeqNo);
        }

        public byte nextAckNo()
        {
            return nextVrVs(AckNo);
        }

        /// <summary>
        /// Returns 0 when ackNo is already the next send number. Otherwise it sets SeqNo one step
        /// behind ackNo so that nextSeqNo() yields ackNo, and returns 1. For example, SeqNo 3 with
        /// ackNo 6 sets SeqNo to 5. With ackNo 0, SeqNo becomes 7, which wraps to 0.
        /// </summary>
        public int syncSeqNo(byte ackNo){
            if( nextVrVs(SeqNo) != ackNo) {
                SeqNo = 7;
                if( 0 < ackNo) {
                    SeqNo = (byte)(ackNo - 1);                    
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The backing fields already start at zero and IDLE equals 0, so none of these setter
        /// calls changes a value and no notification fires on construction. DeviceID is left null.
        /// </summary>
        public HDLCLink()
        {            
            Address = 0;
            BusNr = 0;
            AckNo = SeqNo = 0;      
            Status = Status_t.IDLE;
        }
    }
}
