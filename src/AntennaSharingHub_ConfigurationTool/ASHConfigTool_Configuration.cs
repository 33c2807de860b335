/*
 * The tool's user preferences, kept as .NET user settings (user.config in the user's local
 * application data folder): the COM port of the hub, the mapping editor's options, the password
 * flag and the report's PDF page settings.
 */
using System.Configuration;

namespace AntennaSharingHub_ConfigurationTool
{
    public sealed class ASHConfigTool_Configuration : ApplicationSettingsBase
    {
        /// <summary>Loads the stored values; the defaults below stand for any never saved.</summary>
        public void Initialize()
        {
            Reload();
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string connect_COMPortName
        {
            get { return (string)this[nameof(connect_COMPortName)]; }
            set { this[nameof(connect_COMPortName)] = value; }
        }

        /// <summary>One RET may be given to several AISG ports.</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsAllowConfigMultiAISG
        {
            get { return (bool)this[nameof(IsAllowConfigMultiAISG)]; }
            set { this[nameof(IsAllowConfigMultiAISG)] = value; }
        }

        /// <summary>A RET may be given read only to a port.</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsAllowReadOnlyRETs
        {
            get { return (bool)this[nameof(IsAllowReadOnlyRETs)]; }
            set { this[nameof(IsAllowReadOnlyRETs)] = value; }
        }

        /// <summary>A map with no access at all may be saved or sent.</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsAllowEmptyConfig
        {
            get { return (bool)this[nameof(IsAllowEmptyConfig)]; }
            set { this[nameof(IsAllowEmptyConfig)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsSecurity_PasswordEnable
        {
            get { return (bool)this[nameof(IsSecurity_PasswordEnable)]; }
            set { this[nameof(IsSecurity_PasswordEnable)] = value; }
        }

        /// <summary>A name from PDF_SettingData.PDF_PageSizeList.</summary>
        [UserScopedSetting, DefaultSettingValue("Letter")]
        public string PDF_Setting_PageSize
        {
            get { return (string)this[nameof(PDF_Setting_PageSize)]; }
            set { this[nameof(PDF_Setting_PageSize)] = value; }
        }

        /// <summary>"Portrait" or "Landscape".</summary>
        [UserScopedSetting, DefaultSettingValue("Portrait")]
        public string PDF_Setting_PageOrient
        {
            get { return (string)this[nameof(PDF_Setting_PageOrient)]; }
            set { this[nameof(PDF_Setting_PageOrient)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PDF_Setting_AddHeader
        {
            get { return (bool)this[nameof(PDF_Setting_AddHeader)]; }
            set { this[nameof(PDF_Setting_AddHeader)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PDF_Setting_AddFooter
        {
            get { return (bool)this[nameof(PDF_Setting_AddFooter)]; }
            set { this[nameof(PDF_Setting_AddFooter)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("10")]
        public int PDF_Setting_LeftMargin
        {
            get { return (int)this[nameof(PDF_Setting_LeftMargin)]; }
            set { this[nameof(PDF_Setting_LeftMargin)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("10")]
        public int PDF_Setting_RightMargin
        {
            get { return (int)this[nameof(PDF_Setting_RightMargin)]; }
            set { this[nameof(PDF_Setting_RightMargin)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("10")]
        public int PDF_Setting_TopMargin
        {
            get { return (int)this[nameof(PDF_Setting_TopMargin)]; }
            set { this[nameof(PDF_Setting_TopMargin)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("10")]
        public int PDF_Setting_BottomMargin
        {
            get { return (int)this[nameof(PDF_Setting_BottomMargin)]; }
            set { this[nameof(PDF_Setting_BottomMargin)] = value; }
        }
    }
}
