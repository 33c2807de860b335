/*
 * Editor of one antenna model's sharing map: the RET rows of the model's band data against AISG
 * ports A-F, one ANT_SHARE_MAP_VALUE per cell and SRET/MRET per port. Edits go into the shown
 * AntennaSharingHub_ConfigData and are reported with MSG_UPDATE_ASH_CONFIG_DATA_STATUS;
 * Execute_SaveConfigurationData writes the .dat file or hands the hub buffer to the window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Microsoft.Win32;

using NORROTIAAntennSharingConfigurationFileHandler;

namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Interaction logic for UC_AntShareHubMapping.xaml
    /// </summary>
    public partial class UC_AntShareHubMapping : UserControl
    {
        /// <summary>
        /// Raised with MSG_UPDATE_ASH_CONFIG_DATA_STATUS and the shown config data after each edit
        /// and after a file save, and with MSG_SEND_ASH_CONFIG_DATA and a buffer wrapper when the
        /// map is to go to the hub; nothing is raised while no handler is attached.
        /// </summary>
        public event ASHConfigTool_Window.deleg_AISGCommActivity eventAISGCommActions;

        // Indexed by ANT_SHARE_MAP_VALUE
        static readonly string[] MapAccessValueTexts = { "No access", "Full access", "Read only" };

        /// <summary>
        /// The model being edited. It is null while nothing is shown or its band data was not
        /// found, and then the cell handler and Execute_SaveConfigurationData return without doing
        /// anything.
        /// </summary>
        AntennaSharingHub_ConfigData curConfigData;
        /// <summary>
        /// Band data of the shown model, one entry per RET in order, so curBandData[0] is RET1; it
        /// goes with curConfigData into the save buffer.
        /// </summary>
        AntennaModelBandData[] curBandData;
        /// <summary>
        /// This and isHubConnected are the two inputs of SetDefaultSaveTarget, kept here because
        /// either can change alone.
        /// </summary>
        TAB_VIEWTYPE curTabType = TAB_VIEWTYPE.TAB_TYPE_HUB;
        bool isHubConnected = false;
        /// <summary>
        /// Set while a refused cell selection is put back, so the SelectionChanged raised by that
        /// assignment is ignored instead of being checked and reported again.
        /// </summary>
        bool isRevertingCell = false;

        /// <summary>
        /// Bound to panelSaveTarget. It starts as a file target until ChangeSaveConfigBtnStatus or
        /// SetbackGroundColorsforUI recomputes it.
        /// </summary>
        UIBindData.SendFile_BindData saveTarget = new UIBindData.SendFile_BindData() { IsSendToFile = true };

        public UC_AntShareHubMapping()
        {
            InitializeComponent();
            panelSaveTarget.DataContext = saveTarget;
        }

        public void EnableUIControls(bool enable)
        {
            gridMapping.IsEnabled = panelSaveTarget.IsEnabled = enable;
        }

        public void ChangeSaveConfigBtnStatus(bool hubConnected)
        {
            isHubConnected = hubConnected;
            // The hub choice is offered only while connected. The default is recomputed because a
            // disconnect must move the target back to a file.
            rbSendToHub.IsEnabled = hubConnected;
            SetDefaultSaveTarget();
        }

        public void SetbackGroundColorsforUI(TAB_VIEWTYPE tabType)
        {
            curTabType = tabType;
            // The brush is looked up by key; a missing resource gives a null Background.
            Background = Application.Current.TryFindResource((tabType == TAB_VIEWTYPE.TAB_TYPE_HUB) ? "BrushLightGoldenrodYellow" : "BrushNavajoWhite") as Brush;
            SetDefaultSaveTarget();
        }

        // Hub view while connected sends to the hub, otherwise a .dat file is written
        void SetDefaultSaveTarget()
        {
            // For example, connected on the hub tab gives the hub, and connected on any other tab
            // gives a file; exactly one of the two flags ends up true.
            saveTarget.IsSendToHub = isHubConnected && (curTabType == TAB_VIEWTYPE.TAB_TYPE_HUB);
            saveTarget.IsSendToFile = !saveTarget.IsSendToHub;
        }

        /// <summary>
        /// Shows the map of this model (null clears); false when its band data cannot be found
        /// </summary>
        public bool Update_AntennaSharHubMappingData(AntennaSharingHub_ConfigData configData)
        {
            // Everything of the previous model is cleared first, so a null argument or a failed
            // band lookup leaves an empty grid and no current model.
            curConfigData = null;
            curBandData = null;
            gridMapping.Children.Clear();
            gridMapping.RowDefinitions.Clear();
            gridMapping.ColumnDefinitions.Clear();
            textModelName.Text = string.Empty;
            saveTarget.SendFilePathName = string.Empty;

            if (configData == null)
                return false;

            // The model's antenna configuration file, else the one named after the model (as the report finds it)
            curBandData = AntennaModelBandData.LoadBandDataFromFile(string.IsNullOrEmpty(configData.AntennaModelFileName) ?
                AntennConfigDataFileHandler.GetDataFileNameForAntennaModel(AntennConfigDataFileHandler.ACF_FOLDER_NAME, configData.AntennaModelName) :
                Path.Combine(AntennConfigDataFileHandler.ACF_FOLDER_NAME, configData.AntennaModelFileName));

            // A missing or empty band list counts as not found. The name is shown with a note, but
            // curConfigData stays null, so edits and saves stay off.
            if ((curBandData == null) || (curBandData.Length == 0))
            {
                curBandData = null;
                textModelName.Text = string.Format("{0}: no band data found in the antenna configuration files", configData.AntennaModelName);
                return false;
            }

            curConfigData = configData;
            saveTarget.AntennaModelName = textModelName.Text = configData.AntennaModelName;

            // RET rows are capped by the UI row range. For example, if UI_ROW_START were 2 and
            // UI_ROW_END 9, at most 8 RETs would be shown even if the file held more.
            int nRETs = Math.Min(curBandData.Length, ASHConfigTool_Helper.UI_ROW_END - ASHConfigTool_Helper.UI_ROW_START + 1);
            // Column 0 holds the row labels and columns 1 to AISG_PORTS_MAX hold the ports, so
            // port N sits in column N; the click and selection handlers rely on this.
            for (int col = 0; col <= ASHConfigTool_Helper.AISG_PORTS_MAX; col++)
                gridMapping.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            // Rows before UI_ROW_START hold the headers: port names in row 0 and protocol mode in
            // row 1. RET n goes in row UI_ROW_START + n - 1.
            for (int row = 0; row < ASHConfigTool_Helper.UI_ROW_START + nRETs; row++)
                gridMapping.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            AddToGrid(new TextBlock() { Text = "Protocol mode", VerticalAlignment = VerticalAlignment.Center }, 1, 0);
            // Ports are numbered from 1 here and shown as letters, so port 1 is "AISG A" and port
            // 3 is "AISG C". AttachedHubPorts and arrayAISGProtoModeData are indexed from 0, hence
            // port - 1.
            for (int port = 1; port <= ASHConfigTool_Helper.AISG_PORTS_MAX; port++)
            {
                // '*' marks the ports where the hub found devices of this model
                AddToGrid(new TextBlock() { Text = string.Format("AISG {0}{1}", (char)('A' + port - 1), configData.AttachedHubPorts.Contains(port - 1) ? " *" : string.Empty),
                                            FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center }, 0, port);

                // arrayAISGProtoModeData holds true for SRET, so the button starts checked when
                // the stored flag is false.
                ToggleButton modeBtn = new ToggleButton() { IsChecked = !configData.arrayAISGProtoModeData[port - 1] };     // checked === MRET
                modeBtn.Content = (modeBtn.IsChecked == true) ? "MRET" : "SRET";
                modeBtn.Click += ProtoModeBtn_Click;
                AddToGrid(modeBtn, 1, port);
            }

            for (int ret = 1; ret <= nRETs; ret++)
            {
                AntennaModelBandData band = curBandData[ret - 1];
                // For example, RET 2 with array_id "Y1" is labelled "RET2(Y1) (low - high MHz)";
                // without an array_id the parenthesised id is left out.
                string label = string.IsNullOrEmpty(band.array_id) ?
                    string.Format("RET{0} ({1} - {2} MHz)", ret, band.low_Freq, band.high_Freq) :
                    string.Format("RET{0}({1}) ({2} - {3} MHz)", ret, band.array_id, band.low_Freq, band.high_Freq);
                int uiRow = ret - 1 + ASHConfigTool_Helper.UI_ROW_START;
                AddToGrid(new TextBlock() { Text = label, VerticalAlignment = VerticalAlignment.Center }, uiRow, 0);

                for (int port = 1; port <= ASHConfigTool_Helper.AISG_PORTS_MAX; port++)
                {
                    // A cell without a stored map entry shows No access. The list index equals the
                    // enum value because MapAccessValueTexts is ordered by ANT_SHARE_MAP_VALUE.
                    AntennaShareMapData cell = FindMapCell(ret, port);
                    ComboBox cellBox = new ComboBox() { ItemsSource = MapAccessValueTexts,
                                                        SelectedIndex = (cell != null) ? (int)cell.MapAccessValue : (int)ANT_SHARE_MAP_VALUE.NO_ACCESS };
                    // The handler is attached after SelectedIndex is set in the initializer, so
                    // building the grid does not count as an edit.
                    cellBox.SelectionChanged += MapCell_SelectionChanged;
                    AddToGrid(cellBox, uiRow, port);
                }
            }

            return true;
        }

        void AddToGrid(FrameworkElement element, int row, int col)
        {
            element.Margin = new Thickness(2);
            Grid.SetRow(element, row);
            Grid.SetColumn(element, col);
            gridMapping.Children.Add(element);
        }

        AntennaShareMapData FindMapCell(int retBandNum, int aisgPortNum)
        {
            // Entries are matched by RET number and port number, both counted from 1. The result
            // is null when the pair has no entry, and the first match wins if there are several.
            return curConfigData.ListAntennaShareMapData.Find(x => (x.RETBandNum == retBandNum) && (x.AISGPortNum == aisgPortNum));
        }

        void ProtoModeBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton modeBtn = (ToggleButton)sender;
            // The column is the port number, so column 1 writes index 0. IsChecked already holds
            // the new state at Click, and the stored flag is its inverse.
            curConfigData.arrayAISGProtoModeData[Grid.GetColumn(modeBtn) - 1] = (modeBtn.IsChecked != true);   // true === SRET
            modeBtn.Content = (modeBtn.IsChecked == true) ? "MRET" : "SRET";
            NotifyConfigDataChanged(true);
        }

        void MapCell_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cellBox = (ComboBox)sender;
            // Ignores the change made by the revert below, any change while no model is loaded,
            // and a cleared selection (-1).
            if (isRevertingCell || (curConfigData == null) || (cellBox.SelectedIndex < 0))
                return;

            int uiRow = Grid.GetRow(cellBox), port = Grid.GetColumn(cellBox);
            // Grid row back to RET number: uiRow equal to UI_ROW_START gives RET 1.
            int ret = uiRow - ASHConfigTool_Helper.UI_ROW_START + 1;
            ANT_SHARE_MAP_VALUE mapValue = (ANT_SHARE_MAP_VALUE)cellBox.SelectedIndex;
            AntennaShareMapData cell = FindMapCell(ret, port);

            // The rules follow the user's Preferences for read-only RETs and for configuring
            // several AISG ports. On refusal the message is picked by the requested value:
            // READ_ONLY names the read-only rule, and any other value names the multi-port rule.
            if (!ASHConfigTool_Helper.IsShareMapValueAllowed(curConfigData, ret, port, mapValue,
                    App.toolConfiguration.IsAllowReadOnlyRETs, App.toolConfiguration.IsAllowConfigMultiAISG))
            {
                MessageBox.Show((mapValue == ANT_SHARE_MAP_VALUE.READ_ONLY) ?
                    "Read-only RETs are not allowed.\n\nAllow them under 'Preferences'." :
                    string.Format("RET{0} is already configured on another AISG port.\n\nAllow configuration of multiple AISG ports under 'Preferences'.", ret),
                    "Antenna Sharing Configuration", MessageBoxButton.OK, MessageBoxImage.Warning);

                // The box goes back to the stored value, or No access when there is no entry.
                // Because the flag is set, the handler's re-entry returns at once and the model
                // keeps its old value.
                isRevertingCell = true;
                cellBox.SelectedIndex = (cell != null) ? (int)cell.MapAccessValue : (int)ANT_SHARE_MAP_VALUE.NO_ACCESS;
                isRevertingCell = false;
                return;
            }

            if (cell == null)
            {
                // An entry is created on the first accepted edit of a cell. RETBandNum and
                // AISGPortNum are set so that FindMapCell finds it next time.
                cell = new AntennaShareMapData(uiRow, port) { AISGPortNum = port, RETBandNum = ret };
                curConfigData.ListAntennaShareMapData.Add(cell);
            }
            cell.MapAccessValue = mapValue;
            NotifyConfigDataChanged(true);
        }

        void NotifyConfigDataChanged(bool isChanged)
        {
            // The listener gets the same object each time. Edits pass true; only a successful file
            // write passes false.
            curConfigData.IsDataChanged = isChanged;
            eventAISGCommActions?.Invoke(AISG_COMM_MSG_TYPE.MSG_UPDATE_ASH_CONFIG_DATA_STATUS, curConfigData);
        }

        /// <summary>
        /// Sends the shown map to the hub or writes it to a .dat file in HubConfigurationFiles, as the save target says
        /// </summary>
        public void Execute_SaveConfigurationData()
        {
            // Nothing is loaded, so there is nothing to save.
            if (curConfigData == null)
                return;

            // Unless Preferences allow it, a map where no RET has access on any port is neither
            // saved nor sent.
            if (!App.toolConfiguration.IsAllowEmptyConfig && ASHConfigTool_Helper.IsAntShareMapEmpty(curConfigData))
            {
                MessageBox.Show("No RET has access on any AISG port.\n\nAllow empty configuration under 'Preferences' to save or send it.",
                    "Save Configuration", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // For the hub, the buffer built with false is handed to the listener and IsDataChanged
            // is left as it is; only the file path below marks the data unchanged.
            if (saveTarget.IsSendToHub)
            {
                eventAISGCommActions?.Invoke(AISG_COMM_MSG_TYPE.MSG_SEND_ASH_CONFIG_DATA, new ASH_ConfigData_SendRecvWrapper() {
                    AntennaModelName = curConfigData.AntennaModelName,
                    ASH_ConfigData_Buffer = ASHConfigTool_Helper.GetBufferForAntShareDataObject(false, curConfigData, curBandData) });
                return;
            }

            SaveFileDialog dlg = new SaveFileDialog();
            // The dialog opens in ASH_CONFIG_DATA_FOLDER under the current working directory,
            // which RunProcessAsAdminElevated keeps across a relaunch.
            dlg.InitialDirectory = string.Format("{0}\\{1}", Directory.GetCurrentDirectory(), ASHConfigTool_Helper.ASH_CONFIG_DATA_FOLDER);
            // Characters not allowed in file names become '_': "Model/X:1" splits into three parts
            // and joins to "Model_X_1".
            dlg.FileName = string.Join("_", curConfigData.AntennaModelName.Split(Path.GetInvalidFileNameChars()));
            dlg.DefaultExt = ".dat";
            dlg.Filter = "Antenna Share Data Files(.dat)|*.dat";

            if (dlg.ShowDialog() != true)
                return;

            try
            {
                // The file gets the buffer built with true, and the hub path above uses false.
                File.WriteAllBytes(dlg.FileName, ASHConfigTool_Helper.GetBufferForAntShareDataObject(true, curConfigData, curBandData));
            }
            catch (Exception exp)
            {
                // On failure the path is not shown and the data stays marked as changed.
                MessageBox.Show(string.Format("Save Configuration file (.dat) FAILED! \nError Message: {0}", exp.Message), "Save Configuration",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Only after a successful write is the path shown and the model reported as unchanged.
            saveTarget.SendFilePathName = dlg.FileName;
            NotifyConfigDataChanged(false);
        }
    }
}
