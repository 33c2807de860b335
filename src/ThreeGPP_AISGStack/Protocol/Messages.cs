/*
 * Defines the request objects the stack sends to devices and the parsing of their replies. Every
 * message derives from ProtocolBase. ProtocolBase carries the target address and device ID,
 * priority, retry count, response timeout and two multicast callbacks: one for completion, one for
 * raw response frames. Application-layer requests derive from LAYER7_common, which adds a command
 * code and return-code list. Each request type sets its command code in its constructors.
 * Serialize overrides build the payload bytes. Deserialize overrides parse the reply into a data
 * object that GetThreeGPPData hands back. Vendor requests go through VendorSpecificMessage, which
 * wraps a vendor command behind a fixed two-byte prefix. The production-date query is split into
 * states that each select a different vendor command.
 */
using System;
using System.Linq;
using System.Text;


namespace ThreeGPP_AISGStack.Protocol
{

    public class ProtocolMessage
    { 

        public delegate void InvokeEventDelegate(Object sender, InvokeEventArgs args);

        public ProtocolMessage() { }

        /// <summary>
        /// Keeps a reference to the list it is given, so later changes to that list show through
        /// paramList.
        /// </summary>
        public class InvokeEventArgs : EventArgs
        {
            public System.Collections.Generic.List<Object> paramList { get; protected set; }
            public InvokeEventArgs(System.Collections.Generic.List<Object> argv)
            {
                paramList = argv;
            }
        }

        public enum Priority_t
        {
            NORMAL = 0,
            HIGH = 1
        }

        /// <summary>
        /// Selects which vendor command an ASHGetProductionDateMessage carries and whether its
        /// reply is parsed for a date. STATE_NONE selects no command.
        /// </summary>
        public enum STATE_GETPRODUCT_DATE
        {
            STATE_NONE = 0,
            STATE_UNLOCK = 1,
            STATE_GETPRODUCT_DATE = 2
        }

        public delegate void ResponseEventDelegate(ProtocolMessage.ProtocolBase message, HDLCBuf frame);
        //common class for all our protocol messages.
        public class ProtocolBase
        {
            private InvokeEventDelegate m_invokeDelegate;
            private ResponseEventDelegate m_responseDelegate;

            public Priority_t priority { get; set; }
            private bool m_ownResponse;

            public int retries { get; set; }

            /// <summary>
            /// Shared defaults for every message: normal priority, a 1000 ms response timeout and 3
            /// retries. Subclass constructors run after this and may override these values, as
            /// LAYER2_reset does with retries and the long-running commands do with the timeout.
            /// </summary>
            private void base_init()
            {
                priority = ProtocolMessage.Priority_t.NORMAL;
                m_invokeDelegate = null;
                Timeout_msec = 1000;
                m_ownResponse = false;
                retries = 3;
            }
            
            
            /// <summary>
            /// Raises the completion callback. It does nothing when no one has subscribed.
            /// </summary>
            public void InvokeEventHandler(Object sender, InvokeEventArgs args)
            {
                if (m_invokeDelegate != null)
                    m_invokeDelegate(sender, args);
            }
            
            

            /// <summary>
            /// The hdlcLink argument is not passed on. Subscribers receive this message object and
            /// the frame.
            /// </summary>
            public void ResponseHandlerCallback(HDLCLink hdlcLink, HDLCBuf frame)
            {
                if (m_responseDelegate != null)
                    m_responseDelegate(this, frame);
            }

            public int Timeout_msec { get; protected set; }        
            /// <summary>
            /// One-shot timer that is armed only by ResponseTimerFire. It must be armed before
            /// ResponseTimerExpired is polled.
            /// </summary>
            ThreeGPPEngine.OS_Timer m_responseTimer = new ThreeGPPEngine.OS_Timer(ThreeGPPEngine.OS_Timer.Mode.ONE_SHOT);
            public bool OwnResponse()
            {
                return m_ownResponse;
            }
            /// <summary>
            /// Arms the timer with the current Timeout_msec, so it uses the value a subclass
            /// constructor set, such as 120000 for SetTilt. It also marks the message as owning the
            /// response, which OwnResponse reports from then on.
            /// </summary>
            public void ResponseTimerFire()
            {
                m_responseTimer.SetExpiry(Timeout_msec);
                m_ownResponse = true;
            }
            public bool ResponseTimerExpired()
            {
                return (m_responseTimer.HasExpired());
            }
            
            /// <summary>
            /// The default payload is empty. Messages without parameters send only their command.
            /// </summary>
            public virtual byte[] Serialize()
            {
                byte[] ret = new byte[0];
                return ret;
            }

            /// <summary>
            /// By default, any reply is accepted without parsing.
            /// </summary>
            public virtual bool Deserialize( byte[] buff, int size)  
            {
                return true;
            }

            /// <summary>
            /// Messages that do not address an antenna subunit report subunit 0. The Antenna*
            /// requests override this with their own number.
            /// </summary>
            public virtual int GetSubUnitNr()
            {
                return 0;
            }

            public virtual Object GetThreeGPPData()
            {
                return null;
            }

            public bool NonBlocking { get; set; }
            /// <summary>
            /// A null delegate is ignored. Later delegates are combined into a multicast chain, so
            /// adding the same handler twice makes it run twice on each completion.
            /// </summary>
            public void SubscribeInvokeComplete(InvokeEventDelegate newDelegate)
            {
                if (newDelegate != null)
                {
                    if (m_invokeDelegate == null)
                    {
                        m_invokeDelegate = newDelegate;
                    }
                    else
                    {
                        m_invokeDelegate = m_invokeDelegate + newDelegate;
                    }
                }
            }

            /// <summary>
            /// Same chaining rules as SubscribeInvokeComplete, applied to the raw-response
            /// callback.
            /// </summary>
            public void SubscribeResponseHandler(ResponseEventDelegate newDelegate)
            {
                if (newDelegate != null)
                {
                    if (m_responseDelegate == null)
                    {
                        m_responseDelegate = newDelegate;
                    }
                    else
                    {
                        m_responseDelegate = m_responseDelegate + newDelegate;
                    }
                }
            }         
            public byte address {get;set;}
            public string deviceID { get; set; }

            /// <summary>
            /// Runs the defaults first and then subscribes, so the callback survives base_init
            /// clearing the completion delegate.
            /// </summary>
            public ProtocolBase(InvokeEventDelegate newDelegate)
            {
                
                base_init();
                //subscribe for event
                SubscribeInvokeComplete(newDelegate);
            }

            public ProtocolBase()
            {
                base_init();                                
            }

        }

        /// <summary>
        /// The parameterless base constructor runs first, so the defaults apply. The address and
        /// device ID are then set, and the callback is subscribed afterwards.
        /// </summary>
        public class assignAddress : ProtocolBase
        {
            public assignAddress(string deviceID,byte address,InvokeEventDelegate newDelegate)            
            {
                this.address = address;
                this.deviceID = deviceID;
                SubscribeInvokeComplete(newDelegate);
            }            
        }

        public class LAYER2_reset : ProtocolBase
        {   
            public LAYER2_reset()
            {
            }

            /// <summary>
            /// retries is set to 0 after the defaults run, so a reset request is attempted once and
            /// not repeated.
            /// </summary>
            public LAYER2_reset(byte address)
            {                                
                this.address = address;
                retries = 0;
            }
            public LAYER2_reset(byte address, InvokeEventDelegate newDelegate)
            {
                
                this.address = address;
                retries = 0;
                SubscribeInvokeComplete(newDelegate);
            }            
        }

        public class SNRM : ProtocolBase
        {
            public SNRM() { }
        }

        public class Disconnect : ProtocolBase
        {
            public Disconnect(string deviceID)
            {
                this.deviceID = deviceID;
            }

            public Disconnect(string deviceID,InvokeEventDelegate newDelegate) :base(newDelegate)
            {
                this.deviceID = deviceID;
            }
        }

        /// <summary>
        /// DeviceTypeToAddress starts at 0. Callers set it after construction to choose which
        /// device type the address is meant for.
        /// </summary>
        public class AssignAddressWType : ProtocolBase
        {
            public byte DeviceTypeToAddress = 0x00;
            public AssignAddressWType()
                : base()
            {
                this.deviceID = string.Empty;
                this.address = 0;
            }

            public AssignAddressWType(byte _address, InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                this.deviceID = string.Empty;
                this.address = _address;

            }


        }
        
        public class Poll : ProtocolBase
        {

            /// <summary>
            /// The priority is raised after the defaults run, so a poll is marked HIGH instead of
            /// NORMAL.
            /// </summary>
            public Poll()
                : base() { base.priority = Priority_t.HIGH; }
        }

        public class LAYER7_common : ProtocolBase
        {
            public byte Command { get; set; }
            public System.Collections.Generic.List<RETCODE> RCS_Codes { get; set; }
            public LAYER7_common() : base() { }
            
            public LAYER7_common(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
            }

            /// <summary>
            /// Uses the parameterless base and then subscribes. The result matches the
            /// delegate-only constructor except that the device ID is also stored.
            /// </summary>
            public LAYER7_common(string deviceID, InvokeEventDelegate newDelegate) 
                :base()
            {
                this.deviceID = deviceID;
                SubscribeInvokeComplete(newDelegate);
            }

        }

        /// <summary>
        /// Stands alone and is not a base of ProtocolBase. It offers the same empty Serialize and
        /// accept-all Deserialize defaults.
        /// </summary>
        public class MessageBase
        {
            public byte Command
            {
                get;
                protected set;
            }

            public System.Collections.Generic.List<RETCODE> RCS_Codes;

            public virtual byte[] Serialize()
            {
                return new byte[0];
            }

            public virtual bool Deserialize(byte[] buff, int size)
            {
                return true;
            }
            public MessageBase()
            {

            }
        }

        public class GetInfo : LAYER7_common
        {
            public ThreeGPPData.InfoData Info
            {
                get;
                set;
            }

            public GetInfo()
            {
                Info = new ThreeGPPData.InfoData();
                Command = (byte)ThreeGPPMessageTypes.GET_INFO;
            }

            public GetInfo(InvokeEventDelegate newDelegate)
                :base(newDelegate)
            {
                Info = new ThreeGPPData.InfoData();
                Command = (byte)ThreeGPPMessageTypes.GET_INFO;
            }

            public GetInfo(string deviceID, InvokeEventDelegate newDelegate)
                : base(deviceID,newDelegate)
            {
                Info = new ThreeGPPData.InfoData();
                Command = (byte)ThreeGPPMessageTypes.GET_INFO;
            }

            /// <summary>
            /// Expects four length-prefixed fields in a row, each a length byte followed by that
            /// many bytes. They are read in order as product number, serial number, hardware
            /// version and software version.
            /// </summary>
            public override bool Deserialize(byte[] buff, int size)
            {
                bool ret = false;
                int index = 0;
                int count = 0;
                //Just run a check
                if (buff == null || size > buff.Length)
                {
                    return false;
                }
                // Counts fields by jumping over each length byte plus its data, stopping at 5
                // fields or at size. For [2,a,b,1,c,0,1,d] with size 8, the index goes 0, 3, 5, 6,
                // 8, giving 4 fields.
                for (count = 0; index < size && count < 5; index += (buff[index]+1), count++) { }
                // The reply is accepted when a fifth field was reached, or when exactly four were
                // found and the fourth ends inside size. In the example above, count 4 and index 8
                // <= 8 passes. A fifth field is never read.
                if( count >= 5 || (count == 4 && index <= size))
                {
                    // Re-walks from the start with the same length-byte stepping. It reads each
                    // string from just after its length byte, buff[start] bytes long.
                    int start = 0;
                    Info.ProdNr = ThreeGPP_AISGStack.Utility.Utils.bytesToString(buff, start + 1, buff[start]);
                    start += buff[start] + 1;
                    Info.SerialNr = ThreeGPP_AISGStack.Utility.Utils.bytesToString(buff, start + 1, buff[start]);
                    start += buff[start] + 1;
                    Info.HwVer = ThreeGPP_AISGStack.Utility.Utils.bytesToString(buff, start + 1, buff[start]);
                    start += buff[start] + 1;
                    Info.SwVer = ThreeGPP_AISGStack.Utility.Utils.bytesToString(buff, start + 1, buff[start]);                    
                    ret = true;
                }
                return ret;                
            }

            public override Object GetThreeGPPData()
            {
                return Info;
            }
        }

        public class AlarmSubscribe : LAYER7_common
        {
            public AlarmSubscribe()
            {
                Command = (byte)ThreeGPPMessageTypes.ALARM_SUB;
            }

            public AlarmSubscribe ( string deviceID, InvokeEventDelegate newDelegate) 
                : base(deviceID, newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.ALARM_SUB;
            }

            public AlarmSubscribe(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.ALARM_SUB;
            }
        }

        public class GetAlarmStatus : LAYER7_common
        {
            public ThreeGPPData.AlarmStatusData Status
            {
                get;
                protected set;
            }

            public GetAlarmStatus(string deviceID, InvokeEventDelegate newDelegate)
                : base(deviceID, newDelegate)
            {
                Status = new ThreeGPPData.AlarmStatusData();
                Command = (byte)ThreeGPPMessageTypes.GET_ALARM_STATUS;
            }

            public GetAlarmStatus(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                Status = new ThreeGPPData.AlarmStatusData();
                Command = (byte)ThreeGPPMessageTypes.GET_ALARM_STATUS;
            }

            /// <summary>
            /// Always reports success. An empty reply leaves the alarm data unchanged, and the
            /// result of Status.Deserialize is not used.
            /// </summary>
            public override bool Deserialize(byte[] buff, int size)
            {
                if (size > 0)
                {
                    Status.Deserialize(buff, size);
                }

                return true;
            }

            public override Object GetThreeGPPData()
            {
                return Status;
            }
        }

        public class ClearActiveAlarms : LAYER7_common
        {
            public ClearActiveAlarms(string deviceID, InvokeEventDelegate newDelegate)
                : base(deviceID, newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.CLEAR_ACTIVE_ALARMS;
            }

            public ClearActiveAlarms(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.CLEAR_ACTIVE_ALARMS;
            }
        }

        public class GetTilt : LAYER7_common
        {
            public ThreeGPPData.TiltData tiltData { get; protected set; }

            public GetTilt(string deviceID, InvokeEventDelegate newDelegate)
                : base(deviceID, newDelegate)
            {
                tiltData = new ThreeGPPData.TiltData();
                Command = (byte)ThreeGPPMessageTypes.GET_TILT;
            }

            public GetTilt(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                tiltData = new ThreeGPPData.TiltData();
                Command = (byte)ThreeGPPMessageTypes.GET_TILT;
            }

            /// <summary>
            /// The tilt is two little-endian bytes in tenths, read as a signed value. For
            /// example, [0x2C, 0x01] gives 0x012C = 300, which is stored as 30.0. Any other size
            /// returns false and leaves tiltData untouched.
            /// </summary>
            public override bool Deserialize(byte[] buff, int size)
            {
                bool ret = false;
                if (size == 2)
                {
                    tiltData.TiltValue = (short)((buff[0] & 0x00FF) | (buff[1] << 8 & 0xFF00));
                    tiltData.TiltValue = tiltData.TiltValue * 0.1;
                    ret = true;
                }

                return ret;
            }

            public override object GetThreeGPPData()
            {
                return tiltData;
            }
        }

        public class SetTilt : LAYER7_common
        {
            
            public ThreeGPPData.TiltData tiltData { get; set; }

            public SetTilt(string deviceID, InvokeEventDelegate newDelegate)
                : base(deviceID, newDelegate)
            {
                tiltData = new ThreeGPPData.TiltData();
                Command = (byte)ThreeGPPMessageTypes.SET_TILT;
                // Replaces the 1000 ms default, so ResponseTimerFire waits up to 120000 ms for
                // this command.
                Timeout_msec = 120000;
            }

            public SetTilt(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                tiltData = new ThreeGPPData.TiltData();
                Command = (byte)ThreeGPPMessageTypes.SET_TILT;
                Timeout_msec = 120000;
            }

            /// <summary>
            /// Encodes the tilt in tenths as two little-endian bytes. For example, 4.5 becomes 45,
            /// giving [0x2D, 0x00]. The conversion to short drops any fraction, so 4.57 also sends
            /// 45.
            /// </summary>
            public override byte[] Serialize()
            {
               
                if (tiltData != null)
                {
                    return new byte[] { (byte)((short)(tiltData.TiltValue * 10) & 0x00FF),
                                        (byte)((((short)(tiltData.TiltValue * 10)) >> 8) & 0x00FF)};
                } 

                // Reached only when tiltData has been set to null after construction. The request
                // then carries no tilt bytes.
                return base.Serialize();
            }
        }

        public class SelfTest : LAYER7_common
        {
            public SelfTest(string deviceID, InvokeEventDelegate newDelegate)
                : base(deviceID, newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.SELF_TEST;
                // SelfTest and Calibrate both wait up to 240000 ms instead of the 1000 ms default.
                Timeout_msec = 240000;
            }

            public SelfTest(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.SELF_TEST;
                Timeout_msec = 240000;
            }
        }

        public class Calibrate : LAYER7_common
        {
            public Calibrate(string deviceID, InvokeEventDelegate newDelegate)
                : base(deviceID, newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.CALIBRATE;
                Timeout_msec = 240000;
            }

            public Calibrate( InvokeEventDelegate newDelegate)
                : base( newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.CALIBRATE;
                Timeout_msec = 240000;
            }
        }

        public class GetDeviceData : LAYER7_common
        {
            public ThreeGPPData.FieldData.FieldBaseType fieldData { get; set; }

            public GetDeviceData(string deviceID, InvokeEventDelegate newDelegate) :
                base(deviceID, newDelegate)
            {
                // The caller must assign fieldData before sending. Otherwise the payload is empty
                // and every reply is rejected.
                fieldData = null;
                Command = (byte)ThreeGPPMessageTypes.GET_DEVICE_DATA;
            }

            public override byte[] Serialize()
            {
                if (fieldData != null)
                {
                    return fieldData.Serialize();
                }

                return base.Serialize();
            }

            /// <summary>
            /// Parsing is delegated to the assigned field object. The result is false when no field
            /// object is set.
            /// </summary>
            public override bool Deserialize(byte[] buff, int size)
            {
                bool ret = false;
                if (fieldData != null)
                {
                    ret = fieldData.Deserialize(buff, size);
                }
                return ret;
            }

            public override Object GetThreeGPPData()
            {
                return fieldData;
            }

        }

        /// <summary>
        /// There is no Deserialize override, so the inherited default accepts any reply without
        /// parsing.
        /// </summary>
        public class SetDeviceData : LAYER7_common
        {
            public ThreeGPPData.FieldData.FieldBaseType fieldData { get; set; }

            public SetDeviceData(string deviceID,InvokeEventDelegate newDelegate)
                :base(deviceID,newDelegate)
            {
                fieldData = null;
                Command = (byte)ThreeGPPMessageTypes.SET_DEVICE_DATA;
            }

            public override byte[] Serialize()
            {
                if( fieldData != null) 
                {
                    return fieldData.Serialize();
                } 

                return base.Serialize();
            }

            public override object GetThreeGPPData()
            {
                return fieldData;
            }
        }

        public class AntennaGetNumberOfAntennas : LAYER7_common
        {
            public ThreeGPPData.SubUnitNoData subUnitNoData { get; protected set; }
            public AntennaGetNumberOfAntennas()
                :base()
            {
                subUnitNoData = new ThreeGPPData.SubUnitNoData();
                Command = (byte)ThreeGPPMessageTypes.ANTENNA_GET_NO_SUBUNITS;
            }

            public AntennaGetNumberOfAntennas(string deviceID,InvokeEventDelegate newDelegate)
                : base(deviceID,newDelegate)
            {
                subUnitNoData = new ThreeGPPData.SubUnitNoData();
                Command = (byte)ThreeGPPMessageTypes.ANTENNA_GET_NO_SUBUNITS;
            }
            public AntennaGetNumberOfAntennas(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                subUnitNoData = new ThreeGPPData.SubUnitNoData();
                Command = (byte)ThreeGPPMessageTypes.ANTENNA_GET_NO_SUBUNITS;
            }

            /// <summary>
            /// The reply must be exactly one byte, which becomes the subunit count. Any other
            /// length returns false and keeps the previous count.
            /// </summary>
            public override bool Deserialize(byte[] buff, int size)
            {
                bool ret = false;
                if (size == 1)
                {
                    subUnitNoData.SubUnitNo = buff[0];
                    ret = true;
                }
                return ret;
            }

            public override object GetThreeGPPData()
            {
                return subUnitNoData;
            }
        }

        public class AntennaGetTilt : LAYER7_common
        {
            
            public ThreeGPPData.TiltData tiltData { get; protected set; }

            public int SubUnitNr { get; protected set; }

            public AntennaGetTilt(string deviceID, int subunitNr, InvokeEventDelegate newDelegate) :
                base(deviceID, newDelegate)
            {
                tiltData = new ThreeGPPData.TiltData();
                Command = (byte)ThreeGPPMessageTypes.ANTENNA_GET_TILT;
                SubUnitNr = subunitNr;
            }

            public AntennaGetTilt(int subunitNr, InvokeEventDelegate newDelegate) :
                base(newDelegate)
            {
                tiltData = new ThreeGPPData.TiltData();
                Command = (byte)ThreeGPPMessageTypes.ANTENNA_GET_TILT;
                SubUnitNr = subunitNr;
            }

            /// <summary>
            /// Only the low 8 bits of SubUnitNr are sent. For example, subunit 258 is sent as 2.
            /// </summary>
            public override Byte[] Serialize()
            {
                return new byte[] { (byte)(SubUnitNr & 0x00FF) };
            }

            /// <summary>
            /// Same two-byte little-endian tenths decoding as GetTilt.Deserialize, for the selected
            /// subunit.
            /// </summary>
            public override bool Deserialize(byte[] buff, int size)
            {
                bool ret = false;
                if (size == 2)
                {
                    tiltData.TiltValue = (short)((buff[0] & 0x00FF) | (buff[1] << 8 & 0xFF00));
                    tiltData.TiltValue = tiltData.TiltValue * 0.1;
                    ret = true;
                }

                return ret;
            }

            public override int GetSubUnitNr()
            {
                return SubUnitNr;
            }

            public override Object GetThreeGPPData()
            {
                return tiltData;
            }
        }

        public class AntennaGetDeviceData : LAYER7_common
        {
            public ThreeGPPData.FieldData.FieldBaseType fieldData { get; set; }

            public int SubUnitNr { get; protected set; }

            public AntennaGetDeviceData(string deviceID, int subunitNr,InvokeEventDelegate newDelegate)
                : base(deviceID, newDelegate)
            {
                fieldData = null;
                Command = (byte)ThreeGPPMessageTypes.ANTENNA_GET_DEVICE_DATA;
                SubUnitNr = subunitNr;                
            }

            /// <summary>
            /// Puts the subunit byte first, then passes the field bytes and that array by reference
            /// to appendToArray, and returns the resulting array. Without a field object, the
            /// payload is empty and no subunit byte is sent.
            /// </summary>
            public override byte[] Serialize()
            {
                if (fieldData != null)
                {
                    Byte[] tmp = new byte[1];
                    Byte[] data = fieldData.Serialize();

                    tmp[0] = (byte)(SubUnitNr & 0x00FF);
                    ThreeGPP_AISGStack.Utility.Utils.appendToArray(data, ref tmp);
                    return tmp;
                }

                return base.Serialize();
            }

            public override bool Deserialize(byte[] buff, int size)
            {
                bool ret = false;
                if (fieldData != null)
                {
                    // Passes the field object a new array holding a copy of the whole buffer, not
                    // the caller's array. The size is passed on unchanged.
                    Byte[] toSend = buff.ToList().GetRange(0, buff.Length).ToArray();
                    ret = fieldData.Deserialize(toSend, size);
                }
                return ret;
            }

            public override int GetSubUnitNr()
            {
                return SubUnitNr;
            }

            public override object GetThreeGPPData()
            {
                return fieldData;
            }

        }

        public class AntennaGetAlarmStatus : LAYER7_common
        {
            public ThreeGPPData.AlarmStatusData Status
            {
                get;
                protected set;
            }

            public int SubUnitNr { get; protected set; }

            public AntennaGetAlarmStatus(string deviceID,int subunitNr, InvokeEventDelegate newDelegate)
                : base(deviceID, newDelegate)
            {
                Status = new ThreeGPPData.AlarmStatusData();
                Command = (byte)ThreeGPPMessageTypes.ANTENNA_GET_ALARM_STATUS;
                SubUnitNr = subunitNr;
            }

            public AntennaGetAlarmStatus(int subunitNr, InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                Status = new ThreeGPPData.AlarmStatusData();
                Command = (byte)ThreeGPPMessageTypes.ANTENNA_GET_ALARM_STATUS;
                SubUnitNr = subunitNr;
            }

            /// <summary>
            /// Sends one byte, the low 8 bits of SubUnitNr, as in AntennaGetTilt.
            /// </summary>
            public override Byte[] Serialize()
            {
                return new byte[] { (byte)(SubUnitNr & 0x00FF) };
            }

            /// <summary>
            /// Always reports success. An empty reply leaves the previous alarm data in place.
            /// </summary>
            public override bool Deserialize(byte[] buff, int size)
            {
                if (size > 0)
                {
                    Status.Deserialize(buff, size);
                }

                return true;
            }

            public override int GetSubUnitNr()
            {
                return SubUnitNr;
            }

            public override Object GetThreeGPPData()
            {
                return Status;
            }
        }

        public class AntennaSetDeviceData : LAYER7_common
        {
            public ThreeGPPData.FieldData.FieldBaseType fieldData { get; set; }

            public int SubUnitNr { get; protected set; }

            public AntennaSetDeviceData(string deviceID, int subunitNr, InvokeEventDelegate newDelegate) :
                base(deviceID, newDelegate)
            {
                fieldData = null;
                Command = (byte)ThreeGPPMessageTypes.ANTENNA_SET_DEVICE_DATA;
                SubUnitNr = subunitNr;
            }

            /// <summary>
            /// Builds the same layout as AntennaGetDeviceData: the subunit byte followed by the
            /// field bytes.
            /// </summary>
            public override byte[] Serialize()
            {
                if (fieldData != null)
                {
                    Byte[] tmp = new byte[1];
                    Byte[] data = fieldData.Serialize();
                    tmp[0] = (byte)(SubUnitNr & 0x00FF);
                    ThreeGPP_AISGStack.Utility.Utils.appendToArray(data, ref tmp);
                     return tmp;
                }

                return base.Serialize();
            }

            public override int GetSubUnitNr()
            {
                return SubUnitNr;
            }

            public override object GetThreeGPPData()
            {
                return fieldData;
            }            
        }

        public class AISGDownloadSTART : LAYER7_common
        {
            public AISGDownloadSTART()
                :base()
            {
                Command = (byte)ThreeGPPMessageTypes.AISG_DOWNLOAD_START;
            }
            public AISGDownloadSTART(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.AISG_DOWNLOAD_START;
            }
        }

        public class AISGDownloadAPPLICATION : LAYER7_common
        {
            public Byte[] DataBuffer;
            public AISGDownloadAPPLICATION()
                :base()
            {
                Command = (byte)ThreeGPPMessageTypes.AISG_DOWNLOAD_APP;
            }
            public AISGDownloadAPPLICATION(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.AISG_DOWNLOAD_APP;
            }

            /// <summary>
            /// Returns DataBuffer itself, not a copy, so changing the buffer before the frame is
            /// built changes what is sent. A null or empty buffer gives an empty payload.
            /// </summary>
            public override byte[] Serialize()
            {
                if (DataBuffer != null && DataBuffer.Length > 0)
                {
                    return DataBuffer;
                }

                return base.Serialize();
            }
        }

        public class AISGDownloadEND : LAYER7_common
        {
            public AISGDownloadEND()
                :base()
            {
                Command = (byte)ThreeGPPMessageTypes.AISG_DOWNLOAD_END;
            }
            public AISGDownloadEND(InvokeEventDelegate newDelegate)
                : base(newDelegate)
            {
                Command = (byte)ThreeGPPMessageTypes.AISG_DOWNLOAD_END;
            }
        }

        public class ASHGetProductdateStartMessage : VendorSpecificMessage
        {
            public ASHGetProductdateStartMessage()
                : base()
            {
                // Sets the same vendor command that ASHGetProductionDateMessage uses for its
                // unlock state.
                VendorCommand = (byte)ASHMessage.VENDOR_COMMAND.UNLOCK_MANUFACTURING_MODE; 
            }
        }

        public class ASHGetProductionDateMessage : VendorSpecificMessage
        {
            private STATE_GETPRODUCT_DATE currentState;
            /// <summary>
            /// Stays null until Deserialize runs, so GetThreeGPPData returns null for a message
            /// that has had no reply.
            /// </summary>
            Object retDataObj;
            /// <summary>
            /// The same instance is filled on each reply. A failed parse keeps the date string from
            /// any earlier reply.
            /// </summary>
            ThreeGPPData.GetProductDateData productionDateData = new ThreeGPPData.GetProductDateData();

            public STATE_GETPRODUCT_DATE MessageState
            {
                get
                {
                    return currentState;
                }
            }

            public ASHGetProductionDateMessage(STATE_GETPRODUCT_DATE stateValue)
                : base()
            {
                currentState = stateValue;

                // STATE_NONE matches neither branch and leaves VendorCommand at its default of 0.
                if (stateValue == STATE_GETPRODUCT_DATE.STATE_UNLOCK)
                {
                    VendorCommand = (byte)ASHMessage.VENDOR_COMMAND.UNLOCK_MANUFACTURING_MODE;
                }
                else if (stateValue == STATE_GETPRODUCT_DATE.STATE_GETPRODUCT_DATE)
                {
                    VendorCommand = (byte)ASHMessage.VENDOR_COMMAND.GET_PRODUCTION_DATES;
                }
            }

            public ASHGetProductionDateMessage(STATE_GETPRODUCT_DATE stateValue, InvokeEventDelegate newDelegate) 
                :base(newDelegate)
            {
                currentState = stateValue;

                if (stateValue == STATE_GETPRODUCT_DATE.STATE_UNLOCK)
                {
                    VendorCommand = (byte)ASHMessage.VENDOR_COMMAND.UNLOCK_MANUFACTURING_MODE;
                }
                else if (stateValue == STATE_GETPRODUCT_DATE.STATE_GETPRODUCT_DATE)
                {
                    VendorCommand = (byte)ASHMessage.VENDOR_COMMAND.GET_PRODUCTION_DATES;
                }
            }

            public ASHGetProductionDateMessage(STATE_GETPRODUCT_DATE stateValue, string deviceID, InvokeEventDelegate newDelegate)
                :base( deviceID,newDelegate)
            {
                currentState = stateValue;

                if (stateValue == STATE_GETPRODUCT_DATE.STATE_UNLOCK)
                {
                    VendorCommand = (byte)ASHMessage.VENDOR_COMMAND.UNLOCK_MANUFACTURING_MODE;
                }
                else if (stateValue == STATE_GETPRODUCT_DATE.STATE_GETPRODUCT_DATE)
                {
                    VendorCommand = (byte)ASHMessage.VENDOR_COMMAND.GET_PRODUCTION_DATES;
                }
            }
            /// <summary>
            /// Sends the vendor prefix and the command chosen by the state, through
            /// VendorSpecificMessage.Serialize.
            /// </summary>
            public override Byte[] Serialize()
            {
                return base.Serialize();
            }

            public override bool Deserialize(byte[] buff, int size)
            {
                // The base vendor check decides the return value. The date parse below never
                // changes it.
                bool ret = base.Deserialize(buff,size);

                productionDateData.MessageState = currentState;
                
                // Only the GETPRODUCT_DATE state parses a date. The first three bytes are skipped,
                // and the bounds checks keep the copy inside both size and the array.
                if (currentState != STATE_GETPRODUCT_DATE.STATE_UNLOCK &&
                      currentState == STATE_GETPRODUCT_DATE.STATE_GETPRODUCT_DATE &&
                      buff != null && size > 3 && size <= buff.Length)
                {
                    byte[] payload = new byte[size - 3];
                    Array.Copy(buff, 3, payload, 0, size - 3);

                    // The remaining bytes must start with 0, then a count byte and that many bytes
                    // to skip, then a length byte and the ASCII date text. For example,
                    // [0,1,z,3,a,b,c] gives byteCount 1 and nextLen 3 < 7. It then reads resultLen
                    // 3 at offset 3 and copies "abc" from offset 4, because 3 <= 7 - 4.
                    if (payload.Length > 1 && payload[0] == 0)
                    {
                        byte byteCount = payload[1];
                        int nextLen = byteCount + 2;
                        if (nextLen < payload.Length)
                        {
                            byte resultLen = payload[nextLen];
                            nextLen += 1;

                            if (resultLen <= payload.Length - nextLen)
                            {
                                Byte[] val = new Byte[resultLen];
                                Array.Copy(payload, nextLen, val, 0, resultLen);
                                productionDateData.ProductionDateStr = Encoding.ASCII.GetString(val);
                            }
                        }
                    }
                }

                // MessageState is copied on every reply, so the returned object always shows which
                // step produced it, even when no date was parsed.
                retDataObj = productionDateData;
                return ret;
            }
            public override object GetThreeGPPData()
            {
                return retDataObj;
            }
        }
      
    }

    public class VendorSpecificMessage : ProtocolMessage.LAYER7_common
    {        
        public byte VendorCommand { get; set; }
        /// <summary>
        /// A fixed two-byte prefix that starts every vendor payload sent and must start every reply
        /// that is accepted.
        /// </summary>
        static readonly byte[] VENDOR_ID_CODE = new byte[] {0x41,0x4E};
        public VendorSpecificMessage()
            : base()
        {
            Command = (byte)ThreeGPPMessageTypes.VENDOR_SPECIFIC;
        }

        public VendorSpecificMessage( ProtocolMessage.InvokeEventDelegate newDelegate)
            :base(newDelegate)
        {
            Command = (byte)ThreeGPPMessageTypes.VENDOR_SPECIFIC;
        }

        public VendorSpecificMessage( string deviceID, ProtocolMessage.InvokeEventDelegate newDelegate)
            :base(deviceID,newDelegate)
        {
            Command = (byte)ThreeGPPMessageTypes.VENDOR_SPECIFIC;
        }

        /// <summary>
        /// Always three bytes: the two prefix bytes, then VendorCommand.
        /// </summary>
        public override byte[] Serialize()
        {
            return new byte[] { VENDOR_ID_CODE[0], VENDOR_ID_CODE[1], VendorCommand };
        }

        /// <summary>
        /// A reply needs at least 4 bytes and must begin with the same two prefix bytes. The
        /// remaining bytes are not examined here.
        /// </summary>
        public override bool Deserialize(byte[] buff, int size)
        {
            return ( size >= 4 &&  buff[0] == VENDOR_ID_CODE[0] && buff[1] == VENDOR_ID_CODE[1]);
        }
        
        public override Object GetThreeGPPData()
        {
            return null;
        }
    }
}
