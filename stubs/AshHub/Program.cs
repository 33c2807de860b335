/*
 * STAND-IN, not the product: a plain Antenna Sharing Hub that answers on a serial line, so the
 * configuration tool's AISG stack can be run without the device. It speaks HDLC (FCS-16, octet
 * stuffing) with XID address assignment and scan, SNRM/DISC/RR, the standard procedures the tool
 * sends (GetInfo, AlarmSubscribe, software download) and the hub's vendor commands (0x90).
 * Its identity and the attached antenna devices come from an ini file (hub.ini) and key=value
 * options. State is kept for the run: configuration objects per model name, system config values,
 * factory mode, the downloaded byte count.
 *
 *   mono AshHub.exe <serial port> [hub.ini] [key=value ...]
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace AshHub
{
    class Device
    {
        public Dictionary<string, string> Keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string this[string key] { get { string v; return Keys.TryGetValue(key, out v) ? v : ""; } }
        public bool Mret { get { return this["mode"].ToUpperInvariant() == "MRET"; } }
    }

    class Program
    {
        const byte FLAG = 0x7E, ESC = 0x7D;
        const byte RC_OK = 0x00, RC_FAIL = 0x0B;
        const byte OUT_OF_RANGE = 0x13, UNKNOWN_PROCEDURE = 0x19, INVALID_FILE_CONTENT = 0x22,
            FORMAT_ERROR = 0x24, UNSUPPORTED_PROCEDURE = 0x25, INVALID_PROCEDURE_SEQUENCE = 0x26;

        readonly Device hub = new Device();
        readonly List<Device> devices = new List<Device>();
        SerialPort port;

        // link state
        byte address;            // 0 = none assigned
        bool connected;
        int vs, vr;              // send and receive sequence numbers
        byte[] heldReply;        // reply owed after an alarm indication was sent in its place

        // hub state
        bool factoryMode, alarmSubscribed;
        Queue<byte> pendingAlarms = new Queue<byte>();
        readonly List<byte[]> configObjects = new List<byte[]>();   // one per model name
        readonly Dictionary<byte, int> cursor = new Dictionary<byte, int>();
        readonly Dictionary<byte, byte[]> systemConfig = new Dictionary<byte, byte[]>();
        MemoryStream download;

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AshHub <serial port> [hub.ini] [key=value ...]");
                return 2;
            }
            var p = new Program();
            string ini = args.Skip(1).FirstOrDefault(a => !a.Contains("="))
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hub.ini");
            p.Load(ini);
            foreach (var kv in args.Skip(1).Where(a => a.Contains("=")))
                p.hub.Keys[kv.Substring(0, kv.IndexOf('='))] = kv.Substring(kv.IndexOf('=') + 1);
            p.Init();
            return p.Run(args[0]);
        }

        void Load(string file)
        {
            Device section = null;
            foreach (var raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#") || line.StartsWith(";")) continue;
                if (line == "[hub]") section = hub;
                else if (line == "[device]") devices.Add(section = new Device());
                else if (section != null && line.Contains("="))
                    section.Keys[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        static byte Num(string s, byte dflt = 0)
        {
            if (string.IsNullOrEmpty(s)) return dflt;
            return s.StartsWith("0x") ? Convert.ToByte(s.Substring(2), 16) : byte.Parse(s);
        }

        void Init()
        {
            systemConfig[0x04] = new[] { Num(hub["protocol_modes"]) };
            systemConfig[0x0B] = new[] { Num(hub["append_array_id"]) };
            foreach (var code in hub["alarms"].Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                pendingAlarms.Enqueue(byte.Parse(code, NumberStyles.HexNumber));
            // one configuration object per model on the ports, with no RET rows (not configured):
            // AISG mode bit n set = the model's device on port n is MRET
            foreach (var model in devices.GroupBy(d => d["model"]))
                configObjects.Add(Concat((byte)0xFB, (byte)0x04, (byte)1,
                    (byte)model.Where(d => d.Mret).Aggregate(0, (bits, d) => bits | (1 << PortNumber(d["port"]))),
                    (byte)0x01, model.Key, (byte)0x05, (byte)0));
        }

        int Run(string portName)
        {
            port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One) { Handshake = Handshake.None };
            port.Open();
            Console.WriteLine("AshHub {0} listening on {1}", hub["unique_id"], portName);
            var frame = new List<byte>();
            bool inFrame = false, escaped = false;
            var buf = new byte[256];
            while (true)
            {
                int n;
                try { n = port.Read(buf, 0, buf.Length); }
                catch (TimeoutException) { continue; }
                catch (IOException) { return 0; }
                for (int i = 0; i < n; i++)
                {
                    byte b = buf[i];
                    if (b == FLAG)
                    {
                        if (inFrame && frame.Count > 0) Receive(frame.ToArray());
                        frame.Clear(); inFrame = true; escaped = false;
                    }
                    else if (!inFrame) { }
                    else if (b == ESC) escaped = true;
                    else { frame.Add(escaped ? (byte)(b ^ 0x20) : b); escaped = false; }
                }
            }
        }

        // ---- HDLC ----

        static ushort Fcs(IEnumerable<byte> data)
        {
            ushort fcs = 0xFFFF;
            foreach (byte b in data)
            {
                fcs ^= b;
                for (int i = 0; i < 8; i++)
                    fcs = (ushort)((fcs & 1) != 0 ? (fcs >> 1) ^ 0x8408 : fcs >> 1);
            }
            return fcs;
        }

        void Send(byte addr, byte ctl, byte[] info = null)
        {
            var body = new List<byte> { addr, ctl };
            if (info != null) body.AddRange(info);
            ushort fcs = (ushort)~Fcs(body);
            body.Add((byte)fcs); body.Add((byte)(fcs >> 8));
            var wire = new List<byte> { FLAG };
            foreach (byte b in body)
            {
                if (b == FLAG || b == ESC) { wire.Add(ESC); wire.Add((byte)(b ^ 0x20)); }
                else wire.Add(b);
            }
            wire.Add(FLAG);
            port.Write(wire.ToArray(), 0, wire.Count);
            Console.WriteLine("TX {0}", BitConverter.ToString(body.ToArray()));
        }

        void Receive(byte[] f)
        {
            if (f.Length < 4 || Fcs(f) != 0xF0B8) return;   // too short or bad FCS: ignore
            Console.WriteLine("RX {0}", BitConverter.ToString(f));
            byte addr = f[0], ctl = f[1];
            var info = f.Skip(2).Take(f.Length - 4).ToArray();
            if ((ctl & 0xEF) == 0xAF) { if (addr == 0xFF || (addr == address && address != 0)) Xid(info); return; }
            if (address == 0 || addr != address) return;
            if ((ctl & 0xEF) == 0x83) { connected = true; vs = vr = 0; heldReply = null; Send(address, 0x73); }
            else if ((ctl & 0xEF) == 0x43) { connected = false; Send(address, 0x73); }
            else if (!connected) Send(address, 0x1F);                         // DM
            else if ((ctl & 0x01) == 0)                                       // I-frame
            {
                // The stub accepts every I-frame it receives: it sets its receive count to the
                // frame's N(S) plus one without comparing N(S) with the count it expects, and it
                // never reads N(R). A standard HDLC secondary checks N(S) against its receive
                // count and discards an out-of-sequence I-frame without advancing that count.
                vr = ((ctl >> 1) + 1) & 7;
                byte[] reply = Procedure(info);
                if (alarmSubscribed && pendingAlarms.Count > 0)
                {
                    heldReply = reply;
                    var alarm = new List<byte>();
                    while (pendingAlarms.Count > 0) { alarm.Add(pendingAlarms.Dequeue()); alarm.Add(0x01); }
                    SendI(Layer7(0x07, alarm.ToArray()));
                }
                else SendI(reply);
            }
            else if ((ctl & 0x0F) == 0x01)                                    // RR
            {
                if (heldReply != null) { var r = heldReply; heldReply = null; SendI(r); }
                else Send(address, (byte)(0x11 | (vr << 5)));
            }
        }

        void SendI(byte[] info)
        {
            Send(address, (byte)(0x10 | (vs << 1) | (vr << 5)), info);
            vs = (vs + 1) & 7;
        }

        // XID: parameters of the user group (FI 0x81, GI 0xF0)
        void Xid(byte[] info)
        {
            if (info.Length < 3 || info[0] != 0x81 || info[1] != 0xF0 || info[2] != info.Length - 3) return;
            var pi = new Dictionary<byte, byte[]>();
            for (int i = 3; i + 1 < info.Length && i + 2 + info[i + 1] <= info.Length; i += 2 + info[i + 1])
                pi[info[i]] = info.Skip(i + 2).Take(info[i + 1]).ToArray();
            byte[] myId = Encoding.ASCII.GetBytes(hub["unique_id"]);
            byte myType = Num(hub["device_type"], 202);
            if (pi.ContainsKey(0x07)) { address = 0; connected = false; return; }   // reset: no reply
            if (pi.ContainsKey(0x04) && pi[0x04].Length == 1 && pi[0x04][0] != myType) return;
            if (pi.ContainsKey(0x01))
            {
                byte[] id = pi[0x01];
                byte[] mask = pi.ContainsKey(0x03) ? pi[0x03] : null;
                if (mask == null && !id.SequenceEqual(myId)) return;
                if (mask != null && !Matches(myId, id, mask)) return;
            }
            else if (!pi.ContainsKey(0x04)) return;
            if (pi.ContainsKey(0x02) && pi[0x02].Length == 1)
            {
                address = pi[0x02][0]; connected = false;
                Console.WriteLine("address {0} assigned", address);
            }
            var reply = new List<byte> { 0x81, 0xF0, 0, 0x01, (byte)myId.Length };
            reply.AddRange(myId);
            reply.AddRange(new byte[] { 0x04, 0x01, myType });
            reply[2] = (byte)(reply.Count - 3);
            Send(address, 0xBF, reply.ToArray());
        }

        // Scan: the given unique ID and bit mask are compared with the last octets of our unique ID.
        static bool Matches(byte[] myId, byte[] id, byte[] mask)
        {
            if (id.Length != mask.Length || id.Length > myId.Length) return false;
            int off = myId.Length - id.Length;
            for (int i = 0; i < id.Length; i++)
                if (((myId[off + i] ^ id[i]) & mask[i]) != 0) return false;
            return true;
        }

        // ---- layer 7: procedure code, length (LE), data ----

        static byte[] Layer7(byte proc, params byte[] data)
        {
            var r = new List<byte> { proc, (byte)data.Length, (byte)(data.Length >> 8) };
            r.AddRange(data);
            return r.ToArray();
        }

        static byte[] Concat(params object[] parts)
        {
            var r = new List<byte>();
            foreach (var p in parts)
            {
                if (p is byte[]) r.AddRange((byte[])p);
                else if (p is string) { var s = Encoding.ASCII.GetBytes((string)p); r.Add((byte)s.Length); r.AddRange(s); }
                else r.Add(Convert.ToByte(p));
            }
            return r.ToArray();
        }

        byte[] Procedure(byte[] info)
        {
            if (info.Length < 3) return Layer7(0x00, RC_FAIL, FORMAT_ERROR);
            byte proc = info[0];
            byte[] data = info.Skip(3).Take(info[1] | (info[2] << 8)).ToArray();
            switch (proc)
            {
                case 0x05:   // GetInfo
                    return Layer7(proc, Concat(RC_OK, hub["product_number"], hub["serial"], hub["hw_version"], hub["sw_version"]));
                case 0x12:   // AlarmSubscribe
                    alarmSubscribed = true;
                    return Layer7(proc, RC_OK);
                case 0x40:   // DownloadStart
                    download = new MemoryStream();
                    return Layer7(proc, RC_OK);
                case 0x41:   // DownloadApplication
                    if (download == null) return Layer7(proc, RC_FAIL, INVALID_PROCEDURE_SEQUENCE);
                    download.Write(data, 0, data.Length);
                    return Layer7(proc, RC_OK);
                case 0x42:   // DownloadEnd
                    {
                        if (download == null) return Layer7(proc, RC_FAIL, INVALID_PROCEDURE_SEQUENCE);
                        long count = download.Length;
                        download = null;
                        long max = long.Parse(hub["max_firmware_bytes"] == "" ? "1048576" : hub["max_firmware_bytes"]);
                        Console.WriteLine("download end: {0} bytes", count);
                        if (count == 0 || count > max) return Layer7(proc, RC_FAIL, INVALID_FILE_CONTENT);
                        return Layer7(proc, RC_OK);
                    }
                case 0x90:
                    if (data.Length < 3 || data[0] != 0x41 || data[1] != 0x4E) return Layer7(proc, RC_FAIL, FORMAT_ERROR);
                    return Layer7(proc, Concat(data.Take(3).ToArray(), Vendor(data[2], data.Skip(3).ToArray())));
                default:
                    return Layer7(proc, RC_FAIL, UNKNOWN_PROCEDURE);
            }
        }

        // Reply data after "41 4E cmd".
        byte[] Vendor(byte cmd, byte[] p)
        {
            switch (cmd)
            {
                case 0x40: factoryMode = true; return new[] { RC_OK };
                case 0x41: factoryMode = false; return new[] { RC_OK };
                case 0xB7: return Concat(RC_OK, hub["hw_production_date"], hub["production_date"]);
                case 0xE4:   // count of ASH data objects
                case 0xE5:   // first
                case 0xE6:   // next
                    {
                        if (p.Length < 1) return new[] { (byte)0, FORMAT_ERROR };
                        byte type = p[0];
                        if (!factoryMode) return new[] { type, RC_FAIL, INVALID_PROCEDURE_SEQUENCE };
                        var objects = DataObjects(type);
                        if (objects == null) return new[] { type, OUT_OF_RANGE };
                        if (cmd == 0xE4) return new[] { type, RC_OK, (byte)objects.Count };
                        int c = cmd == 0xE5 ? 0 : (cursor.ContainsKey(type) ? cursor[type] + 1 : objects.Count);
                        cursor[type] = c;
                        if (c >= objects.Count) return new[] { type, OUT_OF_RANGE };
                        return Concat(type, RC_OK, objects[c]);
                    }
                case 0xE3:   // set ASH data: type 1 configuration only
                    {
                        if (p.Length < 1) return new[] { (byte)0, FORMAT_ERROR };
                        if (!factoryMode) return new[] { p[0], RC_FAIL, INVALID_PROCEDURE_SEQUENCE };
                        if (p[0] != 0x01) return new[] { p[0], UNSUPPORTED_PROCEDURE };
                        return new[] { p[0], SetConfig(p.Skip(1).ToArray()) };
                    }
                case 0xE7:   // get system config
                    {
                        if (p.Length < 1 || !systemConfig.ContainsKey(p[0])) return new[] { RC_FAIL, UNSUPPORTED_PROCEDURE };
                        var v = systemConfig[p[0]];
                        return Concat(RC_OK, p[0], (byte)v.Length, v);
                    }
                case 0xE8:   // set system config: PI, length, value
                    {
                        if (!factoryMode) return new[] { RC_FAIL, INVALID_PROCEDURE_SEQUENCE };
                        if (p.Length < 2 || p.Length != 2 + p[1]) return new[] { RC_FAIL, FORMAT_ERROR };
                        if (!systemConfig.ContainsKey(p[0]) || systemConfig[p[0]].Length != p[1]) return new[] { RC_FAIL, UNSUPPORTED_PROCEDURE };
                        systemConfig[p[0]] = p.Skip(2).ToArray();
                        Console.WriteLine("system config PI {0} = {1}", p[0], BitConverter.ToString(systemConfig[p[0]]));
                        return new[] { RC_OK };
                    }
                default:
                    return new[] { RC_FAIL, UNKNOWN_PROCEDURE };
            }
        }

        // Configuration object: key FB, then tag/length/value records; tag 01 is the model name.
        // It replaces the one held for that model (the tool deletes by sending one with no RET rows).
        byte SetConfig(byte[] obj)
        {
            string model = ModelName(obj);
            if (model == null) return INVALID_FILE_CONTENT;
            configObjects.RemoveAll(o => ModelName(o) == model);
            configObjects.Add(obj);
            Console.WriteLine("configuration {0} stored; {1} kept", model, configObjects.Count);
            return RC_OK;
        }

        static string ModelName(byte[] obj)
        {
            if (obj.Length < 1 || obj[0] != 0xFB) return null;
            for (int i = 1; i + 1 < obj.Length && i + 2 + obj[i + 1] <= obj.Length; i += 2 + obj[i + 1])
                if (obj[i] == 0x01 && obj[i + 1] > 0) return Encoding.ASCII.GetString(obj, i + 2, obj[i + 1]);
            return null;
        }

        // Types 1 configuration, 2 device info, 3 device details (layout: protocol.md of the project notes).
        List<byte[]> DataObjects(byte type)
        {
            switch (type)
            {
                case 1: return configObjects;
                case 2:
                    return devices.Select(d => Concat((byte)0xFB,
                        (byte)0x01, d["model"], (byte)0x02, d["unique_id"], (byte)0x03, d["product_number"],
                        (byte)0x04, (byte)1, (byte)(d.Mret ? 0x11 : 0x01),
                        (byte)0x05, (byte)1, Num(d["subunits"], 1),
                        (byte)0x06, (byte)1, Num(d["array_id_weight"]),
                        (byte)0x07, (byte)1, PortNumber(d["port"]))).ToList();
                case 3:
                    return devices.Select(d => Concat((byte)0xFB,
                        (byte)0x02, d["unique_id"], (byte)0x08, d["hw_version"], (byte)0x09, d["sw_version"],
                        (byte)0x01, d["model"])).ToList();
                default: return null;
            }
        }

        static byte PortNumber(string s)
        {
            s = s.Trim().ToUpperInvariant();
            return s.Length == 1 && s[0] >= 'A' && s[0] <= 'F' ? (byte)(s[0] - 'A') : Num(s);
        }
    }
}
