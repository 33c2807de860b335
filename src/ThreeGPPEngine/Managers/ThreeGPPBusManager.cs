using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ThreeGPP_AISGStack;
using ThreeGPP_AISGStack.Hardware;
using ThreeGPP_AISGStack.Protocol;
using ThreeGPP_AISGStack.Utility;
using ThreeGPPEngine.Tasks;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ASH.Tests")]

/*
 * CLASS : ThreeGPPBusManager
 *
 * Purpose: the task that owns one serial AISG bus (9600 8N1). Each TaskMessage.ThreeGPP is one
 *          transaction: the frame is HDLC-encoded (FCS-16, octet stuffing, flags) and sent, one
 *          reply is collected within the request's window plus the transmit time, and the request
 *          goes back to its sender in a MessageResponse: RCS_OK with hdlcBuf set to the decoded
 *          reply, or RCS_TimeOut when nothing valid came back. A reply that arrived but failed
 *          the FCS or decoding is handed on in hdlcBuf with garbled set (the scanner reads that
 *          as a collision). Every request is answered exactly once.
 */
namespace ThreeGPPEngine.Managers
{
    public class ThreeGPPBusManager : Task
    {
        private CommPort _port;
        private string _commPortName;

        public string CommPortName
        {
            get { return _commPortName; }
            set
            {
                _commPortName = value;
                try { BusNr = Utils.COMPortNameToBusNr(value); }
                catch (Exception) { BusNr = 0; }    // not a "COMn" name, e.g. /dev/ttyUSB0
            }
        }

        public byte BusNr { get; private set; }

        public ThreeGPPBusManager(int instance) : base(false)
        {
            this.instance = instance;
        }

        public override void Main()
        {
            try
            {
                _port = new CommPort();
                _port.Open(CommPortName, CommPort.BaudRate.BPS_9600);
            }
            catch (Exception)
            {
                _port = null;   // every request is then answered with RCS_TimeOut
            }

            while (true)
            {
                TaskMessage.MessageBase msg = TaskQPend(0);
                switch (msg.ID)
                {
                    case TaskMessage.MESSAGE_ID.THREEGPP:
                        Transact((TaskMessage.ThreeGPP)msg);
                        break;
                    case TaskMessage.MESSAGE_ID.APP_EXIT:
                        if (_port != null)
                            _port.Close();
                        return;
                }
            }
        }

        private void Transact(TaskMessage.ThreeGPP req)
        {
            HDLCBuf rx = null;
            try
            {
                if (_port != null)
                {
                    byte[] tx = EncodeFrame(req.hdlcBuf);
                    _port.Purge();
                    _port.Write(tx, 0, tx.Length);
                    rx = Receive(req.timeout_msec + CommPort.GetTimeFromBaudrate(_port.Baudrate, tx.Length));
                }
            }
            catch (Exception)
            {
                rx = null;      // a port that fails answers like a silent bus
            }

            if (rx != null)
                req.hdlcBuf = rx;
            if (req.sender != null)
                req.sender.TaskQPost(new TaskMessage.MessageResponse(
                    (rx != null && !rx.garbled) ? TaskMessage.RESPONSE_CODE.RCS_OK : TaskMessage.RESPONSE_CODE.RCS_TimeOut, req));
        }

        // Collects octets until the first complete frame, for window_msec; while a frame is
        // arriving the window is stretched by the time a few more octets take.
        private HDLCBuf Receive(int window_msec)
        {
            byte[] acc = new byte[0];
            Stopwatch sw = Stopwatch.StartNew();
            long deadline = window_msec;
            while (sw.ElapsedMilliseconds < deadline)
            {
                if (!_port.GetChars(ref acc))
                {
                    Thread.Sleep(1);
                    continue;
                }
                byte[] frame = ExtractFrame(acc);
                if (frame != null)
                    return DecodeFrame(frame);
                if (Array.IndexOf(acc, Config.FLAG) >= 0)
                    deadline = Math.Max(deadline, sw.ElapsedMilliseconds + CommPort.GetTimeFromBaudrate(_port.Baudrate, 16));
            }
            return null;
        }

        /// <summary>
        /// Wire form of a frame: FLAG | stuffed(address, control, I-field, FCS lo, FCS hi) | FLAG.
        /// </summary>
        internal static byte[] EncodeFrame(HDLCBuf frame)
        {
            byte[] wire = new byte[] { Config.FLAG };
            int fcs = Utils.ByteBuffer.AppendToBuffer(ref wire, frame.encode(), Checksum.FCS_INITIAL);
            fcs = ~fcs & 0xFFFF;
            Utils.ByteBuffer.AppendToBuffer(ref wire, new byte[] { (byte)fcs, (byte)(fcs >> 8) }, 0);
            Utils.ByteBuffer.AppendToBuffer(ref wire, Config.FLAG);
            return wire;
        }

        /// <summary>
        /// The un-stuffed octets (FCS included) of the first complete frame in rx, or null while
        /// no frame is complete.
        /// </summary>
        internal static byte[] ExtractFrame(byte[] rx)
        {
            int start = Array.IndexOf(rx, Config.FLAG);
            if (start < 0)
                return null;
            while (start + 1 < rx.Length && rx[start + 1] == Config.FLAG)
                start++;
            int end = Array.IndexOf(rx, Config.FLAG, start + 1);
            if (end < 0)
                return null;

            List<byte> frame = new List<byte>();
            bool escaped = false;
            for (int i = start + 1; i < end; i++)
            {
                if (rx[i] == Config.CE)
                    escaped = true;
                else
                {
                    frame.Add(escaped ? (byte)(rx[i] ^ Config.TAG) : rx[i]);
                    escaped = false;
                }
            }
            return frame.ToArray();
        }

        /// <summary>
        /// Checks the FCS, strips it and decodes the rest. A frame that fails comes back with
        /// garbled set.
        /// </summary>
        internal static HDLCBuf DecodeFrame(byte[] frame)
        {
            HDLCBuf rx = new HDLCBuf();
            if (frame.Length < 4 || !Checksum.fcsCheck(frame))
                return rx;
            for (int i = 0; i < frame.Length - 2; i++)
                rx.WriteOctet(frame[i]);
            try
            {
                rx.decode();
            }
            catch (IndexOutOfRangeException)
            {
                rx.garbled = true;      // shorter than its frame type needs
            }
            return rx;
        }
    }
}
