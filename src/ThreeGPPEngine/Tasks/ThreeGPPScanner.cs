using System;
using System.Diagnostics;
using ThreeGPP_AISGStack.Protocol;
using ThreeGPP_AISGStack.Utility;
using ThreeGPPEngine.Managers;

/*
 * CLASS : ThreeGPPScanner
 *
 * Purpose: the bus scan. On SCAN_START it clears the device table through the device manager,
 *          then walks the XID scan tree: each leaf is a unique-ID pattern and a bit mask of the
 *          same length (the seed holds both, pattern first). Silence means no device under the
 *          leaf, a clean XID reply means exactly one, and a garbled reply means several, so the
 *          leaf is split on its next mask bit. Every device found is reported (ScanOnUpdate) and
 *          commissioned through the device manager. SCAN_CANCEL ends the walk, APP_EXIT the task.
 */
namespace ThreeGPPEngine.Tasks
{
    public class ThreeGPPScanner : Task
    {
        private const int MAX_ID_LEN = 19;      // longest unique ID the mask can grow to

        private bool _cancel;
        private bool _exit;

        public ThreeGPPScanner(int instance) : base(false)
        {
            this.instance = instance;
        }

        public override void Main()
        {
            while (!_exit)
            {
                TaskMessage.MessageBase msg = TaskQPend(0);
                if (msg.ID == TaskMessage.MESSAGE_ID.APP_EXIT)
                    return;
                if (msg.ID == TaskMessage.MESSAGE_ID.SCAN_START)
                    Scan();
            }
        }

        // Waits for the next response; SCAN_CANCEL and APP_EXIT are noted on the way.
        private TaskMessage.MessageResponse WaitResponse()
        {
            while (!_exit)
            {
                TaskMessage.MessageBase msg = TaskQPend(0);
                if (msg.ID == TaskMessage.MESSAGE_ID.RESPONSE)
                    return (TaskMessage.MessageResponse)msg;
                _cancel |= msg.ID == TaskMessage.MESSAGE_ID.SCAN_CANCEL;
                _exit |= msg.ID == TaskMessage.MESSAGE_ID.APP_EXIT;
            }
            return null;
        }

        private void Scan()
        {
            Stopwatch sw = Stopwatch.StartNew();
            _cancel = false;
            EventLoop.Notification.Fire(new NotificationMessage.ScanBegin());

            Task devMgr = TaskFactory.GetTaskObj(TaskFactory.TASK_ID.THREEGPP_DEVICE_MANAGER, instance);
            ThreeGPPBusManager bus = (ThreeGPPBusManager)TaskFactory.GetTaskObj(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, instance);
            devMgr.TaskQPost(new TaskMessage.ClearDeviceTable(0, instance, this));
            WaitResponse();

            ScanTree tree = new ScanTree();
            tree.setType(ScanTree.ScanTree_t.DEVICE, ScanTree.MaskOrder_t.RIGHT);
            tree.newLeaf(new byte[2]);      // empty mask: every device answers
            ScanLeaf leaf;
            while (!_cancel && !_exit && (leaf = tree.iterate()) != null)
            {
                byte[] seed = null;
                leaf.getSeed(ref seed);
                HDLCBuf xid = ScanFrame(seed);
                bus.TaskQPost(new TaskMessage.ThreeGPP(0, instance, this, xid) { timeout_msec = 190 });
                TaskMessage.MessageResponse resp = WaitResponse();
                if (resp == null)
                    break;
                HDLCBuf rx = ((TaskMessage.ThreeGPP)resp.Message).hdlcBuf;

                if (resp.ResponseCode == TaskMessage.RESPONSE_CODE.RCS_OK
                    && rx.ctl.frameType == HDLCBuf.CtlOctet.FrameType_t.U_FRAME_XID && rx.parameters.user != null)
                {
                    string uid = Utils.Parser.ToString(rx.parameters.user.unique_id);
                    EventLoop.Notification.Fire(new NotificationMessage.ScanOnUpdate
                    {
                        BusNr = bus.BusNr,
                        DeviceID = uid,
                        DeviceType = (ThreeGPP_AISGStack.Protocol.ThreeGPPType.THREEGPPDEVICE_TYPE)rx.parameters.user.device_type
                    });
                    devMgr.TaskQPost(new TaskMessage.Commission(0, instance, this) { uniqueID = uid, deviceType = rx.parameters.user.device_type });
                    WaitResponse();
                }
                else if (rx != xid)     // something answered, but garbled: more than one device
                {
                    foreach (byte[] child in Split(seed))
                        tree.newLeaf(child);
                }
            }

            EventLoop.Notification.Fire(new NotificationMessage.ScanEnd { ScanTime_sec = (int)sw.Elapsed.TotalSeconds, Instance = instance });
        }

        // XID broadcast with the leaf's unique-ID pattern (PI 1) and bit mask (PI 3).
        internal static HDLCBuf ScanFrame(byte[] seed)
        {
            int n = seed.Length / 2;
            HDLCBuf xid = new HDLCBuf();
            xid.address = 0xFF;
            xid.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.U_FRAME_XID;
            xid.parameters.user = new HDLCBuf.Identifier.USER_GROUP();
            xid.parameters.user.unique_id = new byte[n];
            xid.parameters.user.bit_mask = new byte[n];
            Array.Copy(seed, 0, xid.parameters.user.unique_id, 0, n);
            Array.Copy(seed, n, xid.parameters.user.bit_mask, 0, n);
            return xid;
        }

        // The two leaves below a seed: the next mask bit, counted from the right (LSB of the last
        // octet), set, with the pattern bit 0 and 1. The seed grows by one octet on the left when
        // its mask is full; none is left once it spans the longest unique ID.
        internal static byte[][] Split(byte[] seed)
        {
            int n = seed.Length / 2;
            int bit = 0;
            while (bit < 8 * n && (seed[2 * n - 1 - bit / 8] & (1 << (bit % 8))) != 0)
                bit++;
            if (bit == 8 * n)
            {
                if (n == MAX_ID_LEN)
                    return new byte[0][];
                byte[] wider = new byte[2 * n + 2];
                Array.Copy(seed, 0, wider, 1, n);
                Array.Copy(seed, n, wider, n + 2, n);
                seed = wider;
                n++;
            }
            byte[] zero = (byte[])seed.Clone();
            zero[2 * n - 1 - bit / 8] |= (byte)(1 << (bit % 8));
            byte[] one = (byte[])zero.Clone();
            one[n - 1 - bit / 8] |= (byte)(1 << (bit % 8));
            return new[] { zero, one };
        }
    }
}
