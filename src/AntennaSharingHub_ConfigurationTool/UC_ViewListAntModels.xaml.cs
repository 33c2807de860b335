/*
 * Hosts two tabs of antenna models: a tree of models read from the hub, with their antenna devices
 * as child rows, and a flat list of models loaded from files. It turns user selections into calls
 * of eventAntennaModelSelected, each with a message type and a model name. The owner window fills
 * the views through Update_UCHubViewList and Update_UCFileViewList, reads selections and counts
 * back, and pushes configuration state changes through the UpdateStatus methods. The grid's Loaded
 * handler binds the data models and hooks tree selection, so the tree reacts only after that
 * point. TreeListView and TreeListViewConverter give the tree its column support and depth-based
 * indentation.
 */
using static AntennaSharingHub_ConfigurationTool.UIBindData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Interaction logic for UC_ViewListAntModels.xaml
    /// </summary>
    public partial class UC_ViewListAntModels : UserControl
    {
        #region Events 

        // Event to notify the antenna model selected in the list
        public event ASHConfigTool_Window.deleg_AntennaModelSelected eventAntennaModelSelected;
        // Event to notify that a view type is selected (Hub/File)
        public event ASHConfigTool_Window.deleg_ViewTypeTabSelected eventViewTabSelected;
        // Event to notify that a action from hub list view is initiated by user
        public event ASHConfigTool_Window.deleg_HubViewActivityRequest eventHubViewActionRequest;
        #endregion Events

        #region Class Variables 

        // View list Data model, used to bind with UI - on the tab controls
        public ViewListTabsDataModel DataModelObj_ViewListTabs = new ViewListTabsDataModel();

        // Data for the Hub list view
        private HubViewDataModel hubViewDataSource = new HubViewDataModel();

        #endregion Class Variables 

        public UC_ViewListAntModels()
        {
            InitializeComponent();
        }

        #region UI Events

        /// <summary>
        /// Runs once the grid is loaded; before this the tree has no data context and no selection
        /// handler. The delete button starts disabled and is turned on only by selecting a
        /// configured model.
        /// </summary>
        private void UC_ViewListAntModels_Grid_Loaded(object sender, RoutedEventArgs e)
        {
            tabControl.DataContext = DataModelObj_ViewListTabs;
            deleteConfigBtn.IsEnabled = false;
            // Get the selection change event
            HubViewTreeListViewCtrl.SelectedItemChanged += HubViewTreeListViewCtrl_SelectedItemChanged;
            HubViewTreeListViewCtrl.DataContext = hubViewDataSource;
        }

        /// <summary>
        /// Only first-level items carry a model, so selecting a second-level device row leaves the
        /// delete button and the shown model unchanged. The button state is updated only when
        /// something listens to eventAntennaModelSelected.
        /// </summary>
        private void HubViewTreeListViewCtrl_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if(HubViewTreeListViewCtrl.SelectedItem != null)
            {
                HubListViewItem dataObj = HubViewTreeListViewCtrl.SelectedItem as HubListViewItem;
                if (dataObj != null)
                {
                    // Selection change is only applicable for the first level items
                    if (dataObj.isFirstLevelItem && eventAntennaModelSelected != null)
                    {
                        // Delete is offered only for STATE_CONFIGURED; STATE_NOCONFIG_PRESENT and
                        // any other state, such as STATE_EDITED, disable it.
                        deleteConfigBtn.IsEnabled = (dataObj.AntennaConfiguredState == STATE_ANTCONFIG.STATE_CONFIGURED);
                        eventAntennaModelSelected(AISG_COMM_MSG_TYPE.MSG_VIEWLIST_SHOW_AMODEL, dataObj.AntennaModelName);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation and then raises MSG_VIEWLIST_DELETE_AMODEL. The control removes
        /// nothing itself, so the handler must delete the data and refresh the view through
        /// Update_UCHubViewList. With no subscriber the dialog is not shown at all.
        /// </summary>
        private void deleteConfigBtn_Click(object sender, RoutedEventArgs e)
        {
            if(HubViewTreeListViewCtrl.SelectedItem == null)
                return;

            HubListViewItem dataObj = HubViewTreeListViewCtrl.SelectedItem as HubListViewItem;
            bool isProceedDelete = false;
            if (dataObj != null && eventAntennaModelSelected != null)
            {
                MessageBoxResult msgRes = MessageBox.Show($"Do you wish to delete the configuration for the Antenna Model {dataObj.AntennaModelName} on the Antenna Sharing Hub?", 
                                                          "Delete Configuration", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if(msgRes == MessageBoxResult.Yes)
                {
                    isProceedDelete = true;
                }
            }

            if (isProceedDelete && dataObj != null && eventAntennaModelSelected != null)
            {
                // The user wants to delete the config data, invoke the handler to take care of it
                eventAntennaModelSelected(AISG_COMM_MSG_TYPE.MSG_VIEWLIST_DELETE_AMODEL, dataObj.AntennaModelName);
            }
        }

        /// <summary>
        /// A user change of an Append Array ID check box asks the owner to send the new port mask
        /// (bit 0 = port A .. bit 5 = port F) to the hub.
        /// </summary>
        private void chkAppendArrayID_Click(object sender, RoutedEventArgs e)
        {
            byte portMask = 0;
            CheckBox[] boxes = appendArrayIDPanel.Children.OfType<CheckBox>().ToArray();
            for (int port = 0; port < boxes.Length; port++)
                if (boxes[port].IsChecked == true) portMask |= (byte)(1 << port);
            eventHubViewActionRequest?.Invoke(AISG_COMM_MSG_TYPE.MSG_ASH_SET_APPEND_ARRAY_ID_STATUS, portMask);
        }

        #endregion UI Events

        #region Public methods 

        /// <summary>
        /// Shows the hub's Append Array ID bits, one per AISG port; null (not connected) clears and
        /// disables the check boxes.
        /// </summary>
        public void SetAppendArrayIDValues(bool[] portValues)
        {
            CheckBox[] boxes = appendArrayIDPanel.Children.OfType<CheckBox>().ToArray();
            for (int port = 0; port < boxes.Length; port++)
                boxes[port].IsChecked = portValues != null && port < portValues.Length && portValues[port];
            appendArrayIDPanel.IsEnabled = portValues != null;
        }

        /// <summary>
        /// The Append Array ID bits as shown, one per AISG port.
        /// </summary>
        public bool[] GetAppendArrayIDValues()
        {
            return appendArrayIDPanel.Children.OfType<CheckBox>().Select(box => box.IsChecked == true).ToArray();
        }

        /// <summary>
        /// Method to update the UI text on hub connection status
        /// </summary>
        /// <param name="isConnect"></param>
        /// <param name="hubDeviceName"></param>
        /// <param name="hubDeviceInfo"></param>
        public void Update_HubViewConnectText(bool isConnect, string hubDeviceName, string hubDeviceInfo)
        {
            // When connected, the header shows the device name through the markup helper and the
            // icon gets a styled tooltip. hubDeviceInfo must not be null here because Replace is
            // called on it; each literal backslash-n sequence in it becomes a real line break.
            if (isConnect)
            {
                // Add styling to the font used
                AntShareHubConfig_Helper.UpdateTextBlockTextWithStylesFromMarkupString(textBlkHubView, $"Connect: <b>{hubDeviceName}<\\b>");
                // Update the tool tip comment
                textBlkHubView.ToolTip = "Select the antenna model from list and do antenna sharing mapping";

                // HubViewConnectImageSrc is bound to the image Source in the XAML, so setting it
                // to empty on disconnect hides the icon.
                DataModelObj_ViewListTabs.HubViewConnectImageSrc = "Resources\\Images\\information.png";
                // Style used for the custom ToolTip
                ToolTip customTipInfo = new ToolTip();
                // FindResource throws if the key is missing; the style is declared in the App.xaml
                // resources.
                customTipInfo.Style = this.FindResource("ToolTipStyle_Base1") as Style;
                // Replacing with new lines
                customTipInfo.Content = hubDeviceInfo.Replace("\\n","\n");
                imageSrcHubViewText.ToolTip = customTipInfo;
            }
            else
            {
                {
                    // On disconnect only the "Connect: " prefix remains, and both tooltips and the
                    // icon are cleared.
                    AntShareHubConfig_Helper.UpdateTextBlockTextWithStylesFromMarkupString(textBlkHubView, $"Connect: ");
                    textBlkHubView.ToolTip = string.Empty;
                    DataModelObj_ViewListTabs.HubViewConnectImageSrc = string.Empty;
                    imageSrcHubViewText.ToolTip = string.Empty;
                }
            }
        }

        /// <summary>
        /// Method to update the UI list on the File view tab
        /// </summary>
        /// <param name="listFiles"></param>
        public void Update_UCFileViewList(List<AntennaSharingHub_ConfigData> listFiles)
        {
            // The list is cleared before the null or empty check, so passing null or an empty list
            // empties the File view. Items are added in the order of listFiles, so a selected
            // index matches the position of that entry in listFiles.
            listBoxFilesView.Items.Clear();
            if (listFiles == null || (listFiles != null && listFiles.Count == 0))
                return;
            foreach(AntennaSharingHub_ConfigData hubConfData in listFiles)
            {
                listBoxFilesView.Items.Add(new FileViewList_BindData(hubConfData.AntennaModelName));
            }
        }

        /// <summary>
        /// Method to update the UI list on the Hub view tab
        /// </summary>
        /// <param name="listAntConfig"></param>
        /// <param name="listAntDevInfo"></param>
        public void Update_UCHubViewList(List<AntennaSharingHub_ConfigData> listAntConfig, List<AntennaSharingHub_DeviceInfoData> listAntDevInfo, 
                                                                                           List<AntennaSharingHub_DeviceDetailsData> listAntDevDet)
        {
            // Clear the source data for the hub view
            hubViewDataSource.HubViewDataSourceList.Clear();
            // Enable only if item is selected 
            deleteConfigBtn.IsEnabled = false;

            // The data source and the delete button are reset before this check, so null or an
            // empty list leaves an empty tree with a disabled button.
            if (listAntConfig == null || (listAntConfig != null && listAntConfig.Count == 0))
                return;

            // Orders first-level items by model name with String.Compare, which is culture-aware;
            // InsertSorted uses it to place each new model row.
            Comparison<HubListViewItem> compareModelNames = delegate (HubListViewItem s1, HubListViewItem s2)
            {
                return String.Compare(s1.AntennaModelName, s2.AntennaModelName);
            };

            // Each model row is built and inserted into the bound list in turn. After the loop the
            // first tree row is selected, which raises SelectedItemChanged and therefore
            // MSG_VIEWLIST_SHOW_AMODEL for that model.
            foreach (AntennaSharingHub_ConfigData hubConfData in listAntConfig)
            {
                // For the head item
                string antModel_TooltipStr = $"The hub\n";

                // A model counts as configured when its ListAntennaShareMapData has at least one
                // entry; a null or empty list gives STATE_NOCONFIG_PRESENT. Children stays null
                // unless at least one device of this model is found.
                HubListViewItem hubViewItem_FirstLevel = new HubListViewItem()
                {
                    Children = null,
                    AntennaModelName = hubConfData.AntennaModelName,
                    isFirstLevelItem = true,
                    AntennaConfiguredState = (hubConfData.ListAntennaShareMapData != null && hubConfData.ListAntennaShareMapData.Count > 0) ? STATE_ANTCONFIG.STATE_CONFIGURED : STATE_ANTCONFIG.STATE_NOCONFIG_PRESENT,
                };
                // Check if there is configuration data available for this model
                if(hubViewItem_FirstLevel.AntennaConfiguredState == STATE_ANTCONFIG.STATE_CONFIGURED)
                    antModel_TooltipStr = $"{antModel_TooltipStr}•  Has a configuration for this model\n";
                else
                    antModel_TooltipStr = $"{antModel_TooltipStr}•  Does NOT have a configuration for this model\n";
                
                // Device info detailed structure
                AntennaSharingHub_DeviceDetailsData devDetailsData = null;
                //Get the device info with same model
                List<AntennaSharingHub_DeviceInfoData> listDevInfoForModelName = AntennaSharingHub_DataBase.GetDeviceInfoListForAntennaModel(listAntDevInfo, hubConfData.AntennaModelName);
                
                // Check if there are antenna for this model
                if (listDevInfoForModelName != null && listDevInfoForModelName.Count > 0)
                {
                    // Creating a container to keep the details of the antenna
                    // This child for the first level item, these details will be shown when the level -2 items is expanded
                    hubViewItem_FirstLevel.Children = new System.Collections.ObjectModel.ObservableCollection<HubListViewItem>();
                    // IsAntennaPresent is set only here, so it is true exactly when at least one
                    // device info entry matches the model name.
                    hubViewItem_FirstLevel.IsAntennaPresent = true;
                    // After this loop the children are replaced by a sorted copy: first by the
                    // device ID without its last two characters, then by
                    // AntennaModelArrayIDWeight. For example, IDs "AB1234-2" with weight 2 and
                    // "AB1234-1" with weight 1 both key as "AB1234", so the weight decides and the
                    // weight-1 device comes first. IDs of two characters or fewer are compared
                    // whole.
                    foreach (AntennaSharingHub_DeviceInfoData devInfo in listDevInfoForModelName)
                    {
                        // Second-level rows reuse AntennaModelName to hold the device ID, which
                        // the tree template displays. Because isFirstLevelItem is false, selecting
                        // them raises no selection event.
                        HubListViewItem hubViewItem_SecondLevel = new HubListViewItem()
                        {
                            isFirstLevelItem = false,
                            AntennaModelName = devInfo.AntennaDeviceID,
                            AntennaModelArrayIDWeight = devInfo.AntennaArrayIDWeight,
                            IsDeviceInfoAvailable = true,
                            AntennaModelName_ToolTipInfo = $"Antenna Serial Number for model: {hubViewItem_FirstLevel.AntennaModelName}",
                        };

                        // Get the device details for this particular device
                        devDetailsData = AntennaSharingHub_DataBase.GetDeviceDetailForDeviceID(listAntDevDet, devInfo.AntennaDeviceID);
                        // A device with no matching details gets no AntennaInfo. The protocol mode
                        // is shown as SRET for 0x01, as MRET for 0x11 and as "unkown" for any
                        // other value.
                        if (devDetailsData != null)
                        {
                            // Creating a formatted string
                            string antInfo = string.Format("Product Number:  {0} \nHardware Version:  {1} \nSoftware Version:  {2}\nProtocol Mode: {3}\nSubunits: {4}", devInfo.AntennaProductNumber,
                                                                                                                                                        devDetailsData.AntennaHWVersion, 
                                                                                                                                                        devDetailsData.AntennaSWVersion,
                                                                                                                                                        (devInfo.AntennaProtocolMode == (byte)ASHConfigTool_Helper.EnumProtocolModes.SRETMode) ? "SRET" : (devInfo.AntennaProtocolMode == (byte)ASHConfigTool_Helper.EnumProtocolModes.MRETMode ? "MRET" : "unkown"), 
                                                                                                                                                        devInfo.AntennaSubUnitsCount);
                            // The format string already holds real newlines; this Replace only
                            // turns literal backslash-n sequences coming from the device data into
                            // line breaks.
                            hubViewItem_SecondLevel.AntennaInfo = antInfo.Replace("\\n", "\n");
                        }

                        // Add to the parent container each object of the child
                        hubViewItem_FirstLevel.Children.Add(hubViewItem_SecondLevel);
                    }
                    // Sort based on the device ID and then on the array ID weightage
                    if(hubViewItem_FirstLevel.Children.Count > 0)
                        hubViewItem_FirstLevel.Children = new ObservableCollection<HubListViewItem>(hubViewItem_FirstLevel.Children.OrderBy(f => f.AntennaModelName.Substring(0, f.AntennaModelName.Length>2? f.AntennaModelName.Length-2 : f.AntennaModelName.Length)).ThenBy(f => f.AntennaModelArrayIDWeight));
                }

                // Update the tool tip here, 
                if(hubViewItem_FirstLevel.IsAntennaPresent)
                    antModel_TooltipStr = $"{antModel_TooltipStr}•  Has found this model on the  bus";
                else
                    antModel_TooltipStr = $"{antModel_TooltipStr}•  Has NOT found this model on the bus";
                // For a configured model found on the bus, the tooltip reads "The hub" followed by
                // the "Has a configuration" bullet and the "Has found this model" bullet.
                hubViewItem_FirstLevel.AntennaModelName_ToolTipInfo = antModel_TooltipStr;

                // Finally add the created object to the list, Sorted list
                hubViewDataSource.HubViewDataSourceList.InsertSorted(hubViewItem_FirstLevel, compareModelNames); 
            }

            // Select the first item 
            if(HubViewTreeListViewCtrl.Items.Count > 0)
            {
                HubViewTreeListViewCtrl.UpdateLayout();
                if (HubViewTreeListViewCtrl.ItemContainerGenerator.ContainerFromIndex(0) is TreeViewItem firstItem)
                    firstItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Returns the index of the selected item on the File view
        /// </summary>
        /// <returns></returns>
        public int SelectedIndex_UCFileViewList()
        {
            // Returns -1 when nothing is selected, as ListBox.SelectedIndex does.
            return listBoxFilesView.SelectedIndex;
        }

        /// <summary>
        /// Returns the selected item on the Hub view
        /// </summary>
        /// <returns></returns>
        public object SelectedIndex_UCHubViewList()
        {
            // Returns the selected item object, not an index. It may be a first-level model row, a
            // second-level device row, or null.
            return HubViewTreeListViewCtrl.SelectedItem;
        }

        /// <summary>
        /// Should be called before calling the function to get the selected index on the File view
        /// </summary>
        /// <returns></returns>
        public int GetCount_UCFileViewList()
        {
            // An empty list gives -1 rather than 0; for example, three files give 3 and no files
            // give -1.
            if (listBoxFilesView.Items == null || (listBoxFilesView.Items != null && listBoxFilesView.Items.Count <= 0))
                return (-1);
            return listBoxFilesView.Items.Count;
        }

        /// <summary>
        /// Should be called before calling the function to get the selected index on the Hub view
        /// </summary>
        /// <returns></returns>
        public int GetCount_UCHubViewList()
        {
            // Items of the tree holds only the first-level model rows, so device children are not
            // counted; an empty tree gives -1.
            if (HubViewTreeListViewCtrl.Items == null || (HubViewTreeListViewCtrl.Items != null && HubViewTreeListViewCtrl.Items.Count <= 0))
                return (-1);
            return HubViewTreeListViewCtrl.Items.Count;
        }

        /// <summary>
        /// Returns current selected Tab
        /// </summary>
        /// <returns></returns>
        public TAB_VIEWTYPE GetCurrentSelectedTAB()
        {
            // The tab index is cast straight to TAB_VIEWTYPE, so the enum values must match the
            // tab order in the XAML, with Hub View first and File View second. With no tab
            // selected the result is (TAB_VIEWTYPE)-1.
            return (TAB_VIEWTYPE)tabControl.SelectedIndex;
        }

        /// <summary>
        /// Method to select list item selection when a configuration is loaded from the disk
        /// </summary>
        /// <param name="loadedHubConfigData"> </param>
        /// <param name="availableConfigData"> ref object, in the caller class object will be updated on success </param>
        /// <returns></returns>
        public bool SelectAntennaModelInViewList(AntennaSharingHub_ConfigData loadedHubConfigData, AntennaSharingHub_ConfigData availableConfigData)
        {
            // Looks for the loaded model by exact name in the current tab only. On a match it
            // copies the loaded data into availableConfigData through UpdateData and returns true;
            // otherwise it returns false and leaves availableConfigData untouched. A null argument
            // returns false at once.
            bool bRet = false;
            // Null check on the passed out parameter
            if (loadedHubConfigData == null || availableConfigData == null)
                return bRet;

            // Get the current selected tab
            TAB_VIEWTYPE tabType = (TAB_VIEWTYPE)tabControl.SelectedIndex;

            // On the Hub tab the selection is not moved: the model is shown again only when the
            // row already selected is the same model.
            if (tabType == TAB_VIEWTYPE.TAB_TYPE_HUB)
            {
                // Get first details
                foreach (HubListViewItem hubItem in HubViewTreeListViewCtrl.Items)
                {
                    if (hubItem.AntennaModelName == loadedHubConfigData.AntennaModelName)
                    {
                        bRet = true;
                        // Update the handle object with the new data
                        availableConfigData?.UpdateData(loadedHubConfigData);

                        if (HubViewTreeListViewCtrl.SelectedItem == null)
                        {
                            break;
                        }

                        HubListViewItem dataObj = HubViewTreeListViewCtrl.SelectedItem as HubListViewItem;
                        if (dataObj != null && eventAntennaModelSelected != null && dataObj.AntennaModelName == loadedHubConfigData.AntennaModelName)
                        {
                            eventAntennaModelSelected(AISG_COMM_MSG_TYPE.MSG_VIEWLIST_SHOW_AMODEL, dataObj.AntennaModelName);
                        }
                        break;
                    }
                }
            }
            else if (tabType == TAB_VIEWTYPE.TAB_TYPE_FILES)
            {
                // Set the file selected index
                foreach (FileViewList_BindData fileItem in listBoxFilesView.Items)
                {
                    if (fileItem.AntennaModelName == loadedHubConfigData.AntennaModelName)
                    {
                        bRet = true;
                        // Update the handle object with the new data
                        availableConfigData?.UpdateData(loadedHubConfigData);
                        // Setting SelectedItem fires listBoxFilesView_SelectionChanged when the
                        // selection actually changes, and that handler raises
                        // MSG_VIEWLIST_SHOW_AMODEL. The explicit raise below also covers an item
                        // that was already selected, where no change event fires.
                        listBoxFilesView.SelectedItem = fileItem;
                        if (listBoxFilesView.SelectedItem == null)
                        {
                            break;
                        }
                        FileViewList_BindData dataObj = listBoxFilesView.SelectedItem as FileViewList_BindData;
                        if (dataObj != null && eventAntennaModelSelected != null && dataObj.AntennaModelName == loadedHubConfigData.AntennaModelName)
                        {
                            eventAntennaModelSelected(AISG_COMM_MSG_TYPE.MSG_VIEWLIST_SHOW_AMODEL, dataObj.AntennaModelName);
                        }
                        break;
                    }
                }

            }
            return bRet;
        }

        /// <summary>
        /// This method is called to select and load the data for the model mapping on the datagrid
        /// </summary>
        public void LoadMappingDataForSelectedModel()
        {
            // Raises MSG_VIEWLIST_SHOW_AMODEL for the selection in the current tab. If that tab is
            // empty or has nothing selected, it raises MSG_VIEWLIST_RESET_MAPPING with an empty
            // name instead, so the mapping shown follows the current selection. With no tab
            // selected neither branch runs and nothing is raised.
            bool resetModelMappingInfo = false;

            // Get the selected tab
            if (tabControl.SelectedIndex == (int)TAB_VIEWTYPE.TAB_TYPE_HUB)
            {
                // Items in the list
                if (HubViewTreeListViewCtrl.Items.Count > 0)
                {
                    // Atleast one item is selected
                    if (HubViewTreeListViewCtrl.SelectedItem != null)
                    {
                        // Get the selected item info
                        HubListViewItem dataObj = HubViewTreeListViewCtrl.SelectedItem as HubListViewItem;
                        if (dataObj != null && eventAntennaModelSelected != null)
                        {
                            eventAntennaModelSelected(AISG_COMM_MSG_TYPE.MSG_VIEWLIST_SHOW_AMODEL, dataObj.AntennaModelName);
                        }
                    }
                    else
                    {
                        resetModelMappingInfo = true;
                    }
                }else
                {
                    resetModelMappingInfo = true;
                }
            }
            else if (tabControl.SelectedIndex == (int)TAB_VIEWTYPE.TAB_TYPE_FILES)
            {
                // Items in the list
                if (listBoxFilesView.Items.Count > 0)
                {
                    // Atleast one item is selected
                    if (listBoxFilesView.SelectedIndex != -1 && listBoxFilesView.SelectedItem != null)
                    {
                        // Get the selected item info
                        FileViewList_BindData dataObj = listBoxFilesView.SelectedItem as FileViewList_BindData;
                        if (dataObj != null && eventAntennaModelSelected != null)
                        {
                            eventAntennaModelSelected(AISG_COMM_MSG_TYPE.MSG_VIEWLIST_SHOW_AMODEL, dataObj.AntennaModelName);
                        }
                    }
                    else
                    {
                        resetModelMappingInfo = true;
                    }
                }else
                {
                    resetModelMappingInfo = true;
                }
            }

            // Check if the model mapping needs to be reset
            if(resetModelMappingInfo)
            {
                eventAntennaModelSelected(AISG_COMM_MSG_TYPE.MSG_VIEWLIST_RESET_MAPPING, string.Empty);
            }
        }

        /// <summary>
        /// Method to check if any model in the views has Edited Configuration status
        /// </summary>
        /// <returns></returns>
        public bool IsAnyConfigDataChangedInViewLists(bool isCheckHubListOnly)
        {
            // Returns true as soon as one model is STATE_EDITED. The Hub tree's root rows are
            // checked first, and the File list is checked as well unless isCheckHubListOnly is
            // true. For example, a model edited only in the File list gives false with
            // isCheckHubListOnly set and true without it.
            bool isEditedConfiData = false;
            // Check the Hub view list
            if (HubViewTreeListViewCtrl.Items != null && HubViewTreeListViewCtrl.Items.Count > 0)
            {
                // Loop to find any item with edited state
                foreach (HubListViewItem hubItem in HubViewTreeListViewCtrl.Items)
                {
                    if(hubItem.isFirstLevelItem && hubItem.AntennaConfiguredState == STATE_ANTCONFIG.STATE_EDITED)
                    {
                        isEditedConfiData = true;
                        break;
                    }
                }
            }

            if(!isCheckHubListOnly && isEditedConfiData == false)
            {
                // If not found, check the file list
                if (listBoxFilesView.Items != null && listBoxFilesView.Items.Count > 0)
                {
                    // Loop to find any item with edited state
                    foreach (FileViewList_BindData fileItem in listBoxFilesView.Items)
                    {
                        if (fileItem.AntennaConfigChangeState == STATE_ANTCONFIG.STATE_EDITED)
                        {
                            isEditedConfiData = true;
                            break;
                        }
                    }
                }
            }

            return isEditedConfiData;
        }

        #endregion Public methods

        #region Events Overrides

        /// <summary>
        /// Fires on every selection change, including the one made in code by
        /// SelectAntennaModelInViewList. After the list is cleared SelectedItem is null, so nothing
        /// is raised.
        /// </summary>
        private void listBoxFilesView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Check if any item is selected
            if(listBoxFilesView.SelectedItem != null)
            {
                FileViewList_BindData dataObj = listBoxFilesView.SelectedItem as FileViewList_BindData;
                if(dataObj != null && eventAntennaModelSelected != null)
                {
                    eventAntennaModelSelected(AISG_COMM_MSG_TYPE.MSG_VIEWLIST_SHOW_AMODEL, dataObj.AntennaModelName);
                }
            }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so selection changes in the File view
            // ListBox also reach this handler; requiring a TabControl as the original source
            // ignores them.
            TabControl sourceTab = e.OriginalSource as TabControl;
            if(tabControl.SelectedIndex != -1 && eventViewTabSelected != null && sourceTab != null)
            {
                // Set background colors of the tab selected
                if(tabControl.SelectedIndex == (int)TAB_VIEWTYPE.TAB_TYPE_HUB)
                {
                    // Each tab colours the whole tab control with a brush from App.xaml.
                    // TryFindResource returns null for a missing key, which clears the background
                    // instead of throwing.
                    sourceTab.Background = Application.Current.TryFindResource("BrushLightGoldenrodYellow") as SolidColorBrush;
                }
                else if(tabControl.SelectedIndex == (int)TAB_VIEWTYPE.TAB_TYPE_FILES)
                {
                    sourceTab.Background = Application.Current.TryFindResource("BrushNavajoWhite") as SolidColorBrush;
                }

                // This runs only when eventViewTabSelected has a subscriber, so without one
                // neither the colour change nor the notification happens.
                eventViewTabSelected((TAB_VIEWTYPE)tabControl.SelectedIndex);
            }
        }

        #endregion Events overrides

        #region UI Operation 

        /// <summary>
        /// Method to update the status of model configuration on the Hub view tab
        /// </summary>
        /// <param name="antennaModelName"></param>
        /// <param name="configState"></param>
        public void UpdateStatus_InHubViewListForAntModel(string antennaModelName, STATE_ANTCONFIG configState)
        {
            // find the model to update
            foreach (HubListViewItem hubItem in hubViewDataSource.HubViewDataSourceList)
            {
                // Searches only the first-level models in the bound source, by exact
                // case-sensitive name, and updates the first match; an unknown name is ignored.
                if (hubItem.AntennaModelName == antennaModelName)
                {
                    hubItem.AntennaConfiguredState = configState;
                    break;
                }
            }
        }

        /// <summary>
        /// Method to update the status of model configuration on the File view tab
        /// </summary>
        /// <param name="antennaModelName"></param>
        /// <param name="configState"></param>
        public void UpdateStatus_InFileViewListForAntModel(string antennaModelName, STATE_ANTCONFIG configState)
        {
            // Find the model to update
            foreach (FileViewList_BindData fileItem in listBoxFilesView.Items)
            {
                // Updates the first item with this exact name; an unknown name is ignored. The
                // list template shows only AntennaModelName, so this state feeds
                // IsAnyConfigDataChangedInViewLists rather than the display.
                if (fileItem.AntennaModelName == antennaModelName)
                {
                    fileItem.AntennaConfigChangeState = configState;
                    break;
                }
            }
        }
        #endregion UI Operation
    }

    /// <summary>
    /// Base class implementation from the online source code for the tree list view representation
    /// Changes made - Column header dependency property assignments, able to bind the certian column with the treeview support 
    /// </summary>
    public class TreeListView : TreeView
    {
        /// <summary>
        /// AllowsColumnReorder defaults to false and Columns to null. The constructor creates Columns for
        /// each control, so every TreeListView gets its own collection instead of one shared
        /// through the metadata default.
        /// </summary>
        public static readonly DependencyProperty AllowsColumnReorderProperty = DependencyProperty.Register("AllowsColumnReorder", typeof(bool), typeof(TreeListView), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(GridViewColumnCollection), typeof(TreeListView), new UIPropertyMetadata(null));

        static TreeListView()
        {
            // Points the default style key at TreeListView, so WPF looks for a theme style keyed
            // to this type rather than the TreeView one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), new FrameworkPropertyMetadata(typeof(TreeListView)));
        }
        public TreeListView() : base()
        {
            this.Columns = new GridViewColumnCollection();
        }
      
        public GridViewColumnCollection Columns
        {
            get { return (GridViewColumnCollection)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
      
        public bool AllowsColumnReorder
        {
            get { return (bool)GetValue(AllowsColumnReorderProperty); }
            set { SetValue(AllowsColumnReorderProperty, value); }
        }
    }

    /// <summary>
    /// Class implementation from the online source for the treelistview expander
    /// </summary>
    public class TreeListViewExpander : System.Windows.Controls.Primitives.ToggleButton
    {
       
    }

    /// <summary>
    /// Class implementaion from the online source code for the tree list view 
    /// is used to make the view look more appealing, changed to suit for the use of the multi tab views.
    /// </summary>
    public class TreeListViewConverter : IValueConverter
    {
        /// <summary>
        /// Indentation per tree level, in device-independent units.
        /// </summary>
        public const double Indentation = 10;
        /// <summary>
        /// Counts the TreeViewItem ancestors of the given element, including the element itself,
        /// and subtracts one to get the depth. For example, an element inside a second-level row
        /// has two TreeViewItem ancestors, giving depth 1 and a result of 10, while a root row
        /// gives 0. Only a double target with a DependencyObject value is accepted; any other pair
        /// throws NotSupportedException, and null returns null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;
            if (targetType == typeof(double) && typeof(DependencyObject).IsAssignableFrom(value.GetType()))
            {
                DependencyObject container = value as DependencyObject;
                int depth = -1;
                while (container != null)
                {
                    if (typeof(TreeViewItem).IsAssignableFrom(container.GetType()))
                    {
                        depth++;
                    }
                    container = VisualTreeHelper.GetParent(container);
                }
                return Indentation * depth;
            }
            else throw new NotSupportedException(string.Format("Cannot convert from <{0}> to <{1}> using <TreeListViewConverter>.", value.GetType(), targetType));
        }
       
        /// <summary>
        /// The converter is one-way only; a two-way binding would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("This method is not supported.");
        }
    }
}
