/*
 * One cell of an antenna model's sharing map: the access of one RET on one AISG port of the hub.
 * UIRow/UICol are the cell's place in the mapping editor's grid (RET rows start at
 * ASHConfigTool_Helper.UI_ROW_START, ports are columns 1..6).
 */
namespace AntennaSharingHub_ConfigurationTool
{
    public class AntennaShareMapData
    {
        public int UIRow { get; private set; }
        public int UICol { get; private set; }

        /// <summary>AISG port of the hub, 1..6 (A..F).</summary>
        public int AISGPortNum { get; set; }
        /// <summary>RET of the antenna model, 1..n.</summary>
        public int RETBandNum { get; set; }
        public ANT_SHARE_MAP_VALUE MapAccessValue { get; set; } = ANT_SHARE_MAP_VALUE.NO_ACCESS;

        public AntennaShareMapData(int uiRow, int uiCol)
        {
            UIRow = uiRow;
            UICol = uiCol;
        }
    }
}
