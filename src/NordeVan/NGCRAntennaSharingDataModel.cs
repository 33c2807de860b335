using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace NordeVan
{
    /// <summary>
    /// Antenna sharing: the bands' drive rods (A-F) assigned to AISG connectors 1-3, with the
    /// unassigned ones left in DriveRodList, and the protocol mode of each AISG port.
    /// ANTENNA_SHARING block layout, per connector 1..3: protocol mode, rod count, rod letters (ASCII).
    /// </summary>
    public class NGCRAntennaSharingDataModel
    {
        public ObservableCollection<string> Col1_DriveRodList { get; set; }
        public ObservableCollection<string> Col2_DriveRodList { get; set; }
        public ObservableCollection<string> Col3_DriveRodList { get; set; }
        public ObservableCollection<string> DriveRodList { get; set; }
        public byte Port1ProtoMode { get; set; }
        public byte Port2ProtoMode { get; set; }
        public byte Port3ProtoMode { get; set; }
        public bool IsFWDaisyChain { get; set; }

        public NGCRAntennaSharingDataModel()
        {
            Col1_DriveRodList = new ObservableCollection<string>();
            Col2_DriveRodList = new ObservableCollection<string>();
            Col3_DriveRodList = new ObservableCollection<string>();
            DriveRodList = new ObservableCollection<string>();
            Port1ProtoMode = Port2ProtoMode = Port3ProtoMode = 1;
        }

        public bool IsSharing
        {
            get { return Col1_DriveRodList.Count > 0 || Col2_DriveRodList.Count > 0 || Col3_DriveRodList.Count > 0; }
        }

        /// <summary>
        /// A connector is active when rods are assigned to it; without sharing, or in a firmware
        /// daisy chain, connector 1 carries the bus and is always active.
        /// </summary>
        public void GetIsActiveForConnectors(ref bool isConn1Active, ref bool isConn2Active, ref bool isConn3Active, bool isFWDaisyChain)
        {
            isConn1Active = !IsSharing || isFWDaisyChain || Col1_DriveRodList.Count > 0;
            isConn2Active = Col2_DriveRodList.Count > 0;
            isConn3Active = Col3_DriveRodList.Count > 0;
        }

        public void GetEachPortPortocolModes(ref byte port1Proto, ref byte port2Proto, ref byte port3Proto)
        {
            port1Proto = Port1ProtoMode;
            port2Proto = Port2ProtoMode;
            port3Proto = Port3ProtoMode;
        }

        /// <summary>Returns null (no ANTENNA_SHARING block) when no rod is assigned to a connector.</summary>
        public byte[] SerializeAntennaSharingconfig()
        {
            if (!IsSharing)
            {
                return null;
            }
            ObservableCollection<string>[] cols = { Col1_DriveRodList, Col2_DriveRodList, Col3_DriveRodList };
            byte[] modes = { Port1ProtoMode, Port2ProtoMode, Port3ProtoMode };
            byte[] data_bytes = new byte[6 + cols.Sum(c => c.Count)];
            int index = 0;
            for (int i = 0; i < cols.Length; i++)
            {
                data_bytes[index++] = modes[i];
                data_bytes[index++] = (byte)cols[i].Count;
                foreach (string rod in cols[i])
                {
                    data_bytes[index++] = (byte)(string.IsNullOrEmpty(rod) ? 0 : rod[0]);
                }
            }
            return data_bytes;
        }

        public void DeSerializeAntennaSharing(byte[] data_bytes, byte numBands, bool isFWDaisyChain)
        {
            ObservableCollection<string>[] cols = { Col1_DriveRodList, Col2_DriveRodList, Col3_DriveRodList };
            byte[] modes = { 1, 1, 1 };
            IsFWDaisyChain = isFWDaisyChain;
            DriveRodList.Clear();
            int index = 0;
            for (int i = 0; i < cols.Length; i++)
            {
                cols[i].Clear();
                if (data_bytes == null || index + 2 > data_bytes.Length)
                {
                    continue;
                }
                modes[i] = data_bytes[index++];
                int count = data_bytes[index++];
                for (int jj = 0; jj < count && index < data_bytes.Length; jj++, index++)
                {
                    if (jj < numBands)
                    {
                        cols[i].Add(Encoding.ASCII.GetString(data_bytes, index, 1));
                    }
                }
            }
            Port1ProtoMode = modes[0];
            Port2ProtoMode = modes[1];
            Port3ProtoMode = modes[2];
        }
    }
}
