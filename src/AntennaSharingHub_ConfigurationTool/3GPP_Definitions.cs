/*
 * Defines the enums for share-map access levels, tab view kinds, and the message type codes named
 * for hub events and requests.
 */
using System.Windows;

namespace AntennaSharingHub_ConfigurationTool
{
    public enum ANT_SHARE_MAP_VALUE
    {
        NO_ACCESS,
        FULL_ACCESS,
        READ_ONLY
    }

    public enum TAB_VIEWTYPE
    {
        TAB_TYPE_HUB,
        TAB_TYPE_HUB_ACTIVE = TAB_TYPE_HUB,
        TAB_TYPE_FILES
    }

    /// <summary>
    /// Members take implicit values from MSG_NONE = 0 up to MSG_ASH_SET_APPEND_ARRAY_ID_STATUS =
    /// 16. Inserting a member shifts every value after it.
    /// </summary>
    public enum AISG_COMM_MSG_TYPE : int
    {
        MSG_NONE,
        MSG_ASH_GHOST_DEVICE_FOUND,
        MSG_ASH_GHOST_DEVICE_NOT_FOUND,
        MSG_ASH_GHOST_DEVICE_DISCONNECTED,
        MSG_SEND_ASH_CONFIG_DATA,
        MSG_RECV_ASH_CONFIG_DATA,
        MSG_UPDATE_ASH_CONFIG_DATA_STATUS,
        MSG_ASH_GHOST_STATUS_CHANGE,
        MSG_ASH_AISG_DOWNLOAD_STATUS,
        MSG_ASH_AISG_DOWNLOAD_COMPLETE,
        MSG_ASH_GET_INFO_UPDATE,
        MSG_VIEWLIST_SHOW_AMODEL,
        MSG_VIEWLIST_DELETE_AMODEL,
        MSG_VIEWLIST_RESET_MAPPING,
        MSG_ASH_ACTIVE_PROTO_MODES_STATUS,
        MSG_ASH_GET_APPEND_ARRAY_ID_STATUS,
        MSG_ASH_SET_APPEND_ARRAY_ID_STATUS
    }
}
