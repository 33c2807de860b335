/*
 * Runs the tool's main window: it drives a hub over a COM port through one ASHConfigTool_AISGComm
 * object and shows the hub's antenna-model configuration and port data in a list control and a
 * mapping panel. Communication results arrive as AISG_COMM_MSG_TYPE events, which the handlers
 * move onto the UI thread before acting. Hub reads run on a BackgroundWorker that refills three
 * shared list fields; its completion handler hands them to the view and, after a connect, offers a
 * firmware update. Buttons and child-control events open, save, send and delete configurations,
 * gated by connection state and the selected tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using AdornedControl;

using Microsoft.Win32;

using NordeVan;

using ThreeGPP_AISGStack;
using ThreeGPP_AISGStack.Protocol;
using static ThreeGPP_AISGStack.Protocol.HDLCLink;
using static ThreeGPP_AISGStack.Protocol.ThreeGPPData;
using static ThreeGPPEngine.Tasks.NotificationMessage;
using ASHMessage = ThreeGPP_AISGStack.Protocol.ASHMessage;
using NORROTIAAntennSharingConfigurationFileHandler;
using ThreeGPP_AISGStack.Diagnostic;

using WPFCustomMessageBox;

namespace AntennaSharingHub_ConfigurationTool {
	/// <summary>
	/// Interaction logic for ASHConfigTool_Window.xaml
	/// </summary>
	/// 
	public partial class ASHConfigTool_Window : Window {
		/// <summary>
		/// Callback shapes for events raised by the child controls and the communication object.
		/// The AISG activity handlers also reuse deleg_AISGCommActivity to re-invoke themselves on
		/// the UI thread.
		/// </summary>
		public delegate void deleg_AISGCommActivity(AISG_COMM_MSG_TYPE msgtype, object dataObject);
		public delegate void deleg_AntennaModelSelected(AISG_COMM_MSG_TYPE msgtype, string modelName);
		public delegate void deleg_HubViewActivityRequest(AISG_COMM_MSG_TYPE msgtype, object requestData);
		public delegate void deleg_ViewTypeTabSelected(TAB_VIEWTYPE tabType);

		/// <summary>
		/// Hub-view data lists. They stay null until the first hub read, are replaced by each read
		/// in DoGetAntennaDataFromHub (set to null when the communication call returns nothing),
		/// and are cleared in place on disconnect, so readers must allow for null.
		/// </summary>
		List<AntennaSharingHub_ConfigData> list_HubViewAntModelData;
		List<AntennaSharingHub_DeviceInfoData> list_HubViewAntDevInfoData;
		List<AntennaSharingHub_DeviceDetailsData> list_HubViewAntDevDetailData;
		/// <summary>
		/// Files-view models, filled once in Window_Loaded from the local model folder. Unlike the
		/// hub lists it is created up front, so it is never null, only possibly empty.
		/// </summary>
		List<AntennaSharingHub_ConfigData> list_FilesViewAntModelData = new List<AntennaSharingHub_ConfigData>();

		TextboxTraceListener traceListener_TextBox;

		/// <summary>
		/// Mirrors the tab last reported by the list control. Open, delete, model selection and
		/// status updates branch on it to choose between the hub list and the files list.
		/// </summary>
		TAB_VIEWTYPE curSelectedTabType = TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE;

		/// <summary>
		/// Prefix of the firmware file name: formatting it into "{0}fw.bin" gives "ASH1fw.bin", a
		/// relative path resolved against the process's current directory.
		/// </summary>
		const String HUBProductNumber = "ASH1";
		/// <summary>
		/// Win32 style access, used only from SourceInitialized because the native window handle
		/// first exists there; only the maximize flag is applied.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
		private const int GWL_STYLE = -16;
		private const int WS_MAXIMIZEBOX = 0x10000;
		private const int WS_MINIMIZEBOX = 0x20000;

		UIBindData.LoadingUC_TextUpdateItem loadingWaitUC_UpdateTextItem = new UIBindData.LoadingUC_TextUpdateItem();

		/// <summary>
		/// Value-change subscription on textHubConnect's Text property, set up in Window_Loaded so
		/// that each change of the connect button text re-evaluates the refresh and save button
		/// states.
		/// </summary>
		DependencyPropertyDescriptor dp_HubConnectTextBlock;

		UIBindData.HubStatusReportItem hubStatusReportItem = new UIBindData.HubStatusReportItem();
		UIBindData.HubStatusReportItem comPortReportItem = new UIBindData.HubStatusReportItem();

		/// <summary>
		/// Connection state shared by the whole window. The connect button binds to it, and
		/// IsConnectedToHub decides whether a connect click connects or disconnects and which
		/// buttons a model selection enables.
		/// </summary>
		UIBindData.ConnectHubStatusItem bindObj_connectHubBtn = new UIBindData.ConnectHubStatusItem();

		/// <summary>
		/// COM port the AISG tasks were last started on. It is compared with the saved preference
		/// (App.toolConfiguration.connect_COMPortName) to detect a port change that still has to be
		/// applied, and it is written back to the preference when the user declines that change.
		/// </summary>
		String currConfiguredCOMPort = String.Empty;

		/// <summary>
		/// Minutes quoted to the user as the approximate firmware update time; it appears only in
		/// the prompt text and does not time anything.
		/// </summary>
		const int FWUPDATE_TIME_DURATION = 5;

		/// <summary>
		/// Wires the list control's model-selection, tab and hub-action events to this window. It
		/// also hooks SourceInitialized, where the style change needs the native handle.
		/// </summary>
		public ASHConfigTool_Window() {
			InitializeComponent();

			objUCViewListAntModels.eventAntennaModelSelected += new deleg_AntennaModelSelected(ObjViewListAntModels_eventAntennaModelSelected);
			objUCViewListAntModels.eventViewTabSelected += new deleg_ViewTypeTabSelected(ObjUCViewListAntModels_eventViewTabSelected);
			objUCViewListAntModels.eventHubViewActionRequest += new deleg_HubViewActivityRequest(ObjUCViewListAntModels_eventHubViewActionRequest);

			hubStatusReportItem.StatusComponentTitleText = "Not Connected";

			SourceInitialized += new System.EventHandler(ASHConfigTool_Window_SourceInitialized);
		}

		void ASHConfigTool_Window_SourceInitialized(object sender, System.EventArgs e) {
			System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
			var value = GetWindowLong(helper.Handle, GWL_STYLE);
			// Clears only the maximize bit from the current style and keeps every other style bit,
			// so for example the minimize button stays.
			SetWindowLong(helper.Handle, GWL_STYLE, value & ~WS_MAXIMIZEBOX);
		}

		public bool GetIsConnectedToHub() {
			return bindObj_connectHubBtn.IsConnectedToHub;
		}

		/// <summary>
		/// Startup order: load the tool configuration, bind the status items, disable the
		/// configuration buttons, fill the files view, open the saved COM port, then attach to
		/// communication events and set up the worker. The worker handlers must be in place before
		/// any connect, because the ghost-device-found event starts a worker read.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			String strCOMPort = String.Empty;

			App.toolConfiguration.Initialize();

			System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			String version_string = String.Format("{0}.{1}", version.Major, version.Minor);
			this.Title = "Antenna Sharing Hub - Configuration Tool " + version_string;

			// Initializing Hub Connect button binding
			this.btnHubconnect.DataContext = this.bindObj_connectHubBtn;

			this.HubStatusReportLabel.DataContext = hubStatusReportItem;
			this.COMPortReportLabel.DataContext = comPortReportItem;

			// Tag strings select the indicator state. "0" is the not-connected state, and the
			// status-change handler later sets "1" to "3".
			this.HubStatusReportLabel.Tag = "0";

			this.bindObj_connectHubBtn.IsConnectedToHub = false;

			// A property descriptor is used because TextBlock raises no text-changed event of its
			// own; the handler fires on every change of textHubConnect.Text.
			dp_HubConnectTextBlock = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
			dp_HubConnectTextBlock.AddValueChanged(this.textHubConnect, TexBlockTextChangedHandler);

			// All four configuration buttons start disabled; model selection and tab changes
			// enable them later.
			btnCfgOpen.IsEnabled = btnCfgSave.IsEnabled = btnCfgExecute.IsEnabled = btnReports.IsEnabled = false;

			// Initial population of the File view
			GetLocalAntennaModelFilesData();
			// The freshly scanned files list goes to the list control, and the hub view starts
			// with its not-connected text.
			this.objUCViewListAntModels.Update_UCFileViewList(list_FilesViewAntModelData);

			// Now adding communication tool / port support
			this.objUCViewListAntModels.Update_HubViewConnectText(false, string.Empty, string.Empty);

			// The mapping panel stays disabled until a model with configuration data is selected.
			// Its send and status events are routed to
			// ObjUCAntShareHubMapping_eventAISGCommActions.
			this.objUCAntShareHubMapping.EnableUIControls(false);
			this.objUCAntShareHubMapping.eventAISGCommActions += new deleg_AISGCommActivity(ObjUCAntShareHubMapping_eventAISGCommActions);

			// Get the last saved configured COM port, try switching it
			strCOMPort = App.toolConfiguration.connect_COMPortName;
			// Both the last-started port field and the COM status label start from the saved
			// preference, with tag "0" until SwitchToNewCOMPort shows that the port can be opened.
			this.currConfiguredCOMPort = strCOMPort;
			this.comPortReportItem.StatusComponentTitleText = strCOMPort;
			this.COMPortReportLabel.Tag = "0";

			// Failures while listing ports are swallowed so that loading continues;
			// SwitchToNewCOMPort reports an unusable port itself.
			try {
				ASHConfigTool_CommPort.GetAvailableCOMports();
			} catch (Exception) {
			}

			// Opens the saved port and starts the AISG tasks on it. If the port cannot be opened
			// the user sees a message, and btnHubconnect_Click tries the switch again whenever the
			// tasks report that they are not initialized.
			SwitchToNewCOMPort(strCOMPort);

			// Attach to ASH Config Tool AISG communication object
			obj_AISGComm.eventAISGCommActivity += new deleg_AISGCommActivity(Obj_aisgComm_eventAISGCommActivity);

			// Read the current Hub Active Mode Status and update the status box
			SetHubActiveStatusValues(null);

			LoadingWaitUC.DataContext = loadingWaitUC_UpdateTextItem;

			// Intialize background worker
			workerDoGetASHData.DoWork += new DoWorkEventHandler(WorkerDoGetASHData_DoWork);
			// DoWork runs on a thread-pool thread and RunWorkerCompleted is raised back on the UI
			// thread, which is why only the completion handler touches controls.
			workerDoGetASHData.ProgressChanged += new ProgressChangedEventHandler(WorkerDoGetASHData_ProgressChanged);
			workerDoGetASHData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerDoGetASHData_RunWorkerCompleted);
		}

		// Setting up to run messages on a separate thread for long running tasks
		BackgroundWorker workerDoGetASHData = new BackgroundWorker();
		System.Threading.ManualResetEventSlim workerDoGetWaitEvent = new System.Threading.ManualResetEventSlim(false);

		/// <summary>
		/// Single communication object for the window's lifetime. SwitchToNewCOMPort restarts its
		/// tasks and closing the window stops them. Its deviceTableDict is searched by device ID to
		/// check the hub's connection state before sends, refreshes and deletes.
		/// </summary>
		ASHConfigTool_AISGComm obj_AISGComm = new ASHConfigTool_AISGComm();
		/// <summary>
		/// Device ID of the connected hub. It is set when the ghost device is found or its info is
		/// updated, reset to empty on disconnect, and passed to every send, read and download call.
		/// </summary>
		String currentASHGhostDeviceID = String.Empty;

		/// <summary>
		/// Request and result record for one worker run. The UI thread fills in the call type,
		/// device ID and refresh flag. DoWork records success or the caught exception on the same
		/// object and returns it as e.Result for RunWorkerCompleted.
		/// </summary>
		class BackgroundParams {
			public enum CALL_TYPE {
				CALL_CONNECT_GET,
				CALL_REFRESH,
			};

			/// <summary>
			/// CALL_CONNECT_GET makes the completion handler run the firmware check; CALL_REFRESH
			/// only updates the view.
			/// </summary>
			public CALL_TYPE callType;
			public String hubDeviceID;
			/// <summary>
			/// Passed through to every communication read call as its refresh argument: false for
			/// the first read after a connect, true for a refresh.
			/// </summary>
			public Boolean isRefresh;
			public Boolean isRunSuccess;

			/// <summary>
			/// Exception caught inside DoWork. RunWorkerCompleted shows the communication error
			/// message only when this is set.
			/// </summary>
			public System.Exception expObject;
			/// <summary>
			/// Hub device record captured at connect time. Its version and production date feed the
			/// firmware check, and a null record skips that check.
			/// </summary>
			public DeviceTableEntryBase deviceEntryBaseObject;

			public BackgroundParams() {
				hubDeviceID = string.Empty;
				expObject = null;
				deviceEntryBaseObject = null;
				isRunSuccess = false;
			}
		}

		private void WorkerDoGetASHData_ProgressChanged(object sender, ProgressChangedEventArgs e) {
		}

		/// <summary>
		/// Runs on the UI thread after each worker read. It pushes whatever the read left in the
		/// three hub lists to the view, including partial data after a failure, hides the overlay
		/// and reports a caught exception. After a connect it offers a firmware update when the
		/// local file is newer.
		/// </summary>
		private void WorkerDoGetASHData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			BackgroundParams param = e.Result as BackgroundParams;

			this.objUCViewListAntModels.Update_UCHubViewList(list_HubViewAntModelData, list_HubViewAntDevInfoData, list_HubViewAntDevDetailData);
			// A count of -1 from the list control puts the mapping panel back into its disabled
			// state.
			if (this.objUCViewListAntModels.GetCount_UCHubViewList() == -1) {
				this.objUCAntShareHubMapping.EnableUIControls(false);
			}

			LoadingAdorner.IsAdornerVisible = false;

			// param is null when DoWork returned early because it got no BackgroundParams; then
			// only the view update above runs.
			if (param != null) {

				// Post pull handle error condition
				if (e.Error != null || param.isRunSuccess == false) {
					// Ignore the exception object - already checked
					if (param.expObject != null) {
						// DoWork catches read failures, so e.Error stays null for them and
						// expObject is what triggers the message. DoEvents then processes pending
						// UI work before the handler continues.
						DisplayCommErrorMessage();
						DoEvents();
					}
				}

				// After a connect, the hub's reported software version and production date are
				// compared against the header of the local firmware file.
				if (param.callType == BackgroundParams.CALL_TYPE.CALL_CONNECT_GET) {
					// Post the task's schedule, we need to check the device type/firmware version
					DeviceTableEntryBase devEntry = param.deviceEntryBaseObject;
					if (devEntry == null) {
						return;
					}

					// Check FW version, AISG Product Number and Date
					string swVersion = devEntry.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.SW_VERSION);
					string hubProductionDate = devEntry.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.PRODUCT_DATE);
					string productNumber = devEntry.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.PRODUCT_NUMBER);
					string fileSWVersion = string.Empty;
					DateTime date_build_Hub;
					DateTime date_build_FWFile;

					if (CheckForHubNeedsFirmwareUpdate(swVersion, hubProductionDate,
						out fileSWVersion, out date_build_Hub, out date_build_FWFile)) {
						// Offer to update Hub firmware
						if (CustomMessageBox.Show(string.Format(
							"A firmware update is available for Antenna Sharing Hub Device {0}!" +
							"\n\nHub device FW Version: {1}  ({2}) " +
							"\nAvailable FW Version: {3}  ({4})" +
							"\n\nApproximate update time is {5} minutes" +
							"\n\nDo you wish to proceed with the Firmware Update?",
							this.currentASHGhostDeviceID, swVersion, date_build_Hub, fileSWVersion, date_build_FWFile, FWUPDATE_TIME_DURATION),
							"Antenna Sharing Hub Firmware Update",
							MessageBoxButton.YesNo, MessageBoxImage.Exclamation, 60) == MessageBoxResult.Yes) {

							// The overlay is shown before the download starts.
							// MSG_ASH_AISG_DOWNLOAD_STATUS events update its text and
							// MSG_ASH_AISG_DOWNLOAD_COMPLETE hides it.
							LoadingAdorner.IsAdornerVisible = true;

							// Do Update
							string fwFilename = string.Format("{0}fw.bin", HUBProductNumber);
							// Started through an async helper that yields first, so this
							// completion handler returns before the download is queued.
							DoAISGdownloadOnMainMessageLoop(this.currentASHGhostDeviceID, fwFilename);
						}
					}
				} else if (param.callType == BackgroundParams.CALL_TYPE.CALL_REFRESH) {
					// Not much else to do – all the data binding has been handled
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread. Any read exception is caught into param.expObject instead of
		/// propagating, so RunWorkerCompleted sees e.Error as null and inspects param instead.
		/// isRunSuccess becomes true only when DoGetAntennaDataFromHub returns normally.
		/// </summary>
		private void WorkerDoGetASHData_DoWork(object sender, DoWorkEventArgs e) {
			BackgroundParams param = e.Argument as BackgroundParams;
			if (param == null) {
				return;
			}

			// Reset
			param.isRunSuccess = false;
			param.expObject = null;

			try {
				DoGetAntennaDataFromHub(param.hubDeviceID, param.isRefresh);
				param.isRunSuccess = true;
			} catch (Exception exp) {
				param.expObject = exp;
			}

			// The same object goes back as the result, so the completion handler also sees the
			// call type and device entry that the caller set.
			e.Result = param;
		}

		/// <summary>
		/// Maps one flag per port to the port indicator tags. A null array gives "0" (not enabled)
		/// for every port, true gives "2" (active) and false gives "1" (enabled); for example
		/// {true, false, ...} shows port A active and port B enabled. A non-null array needs at
		/// least AISG_PORTS_MAX entries, because index i - 1 is read for each port.
		/// </summary>
		private void SetHubActiveStatusValues(bool[] aisgProtoModes) {
			const byte notEnabled = 0;
			const byte isEnabled = 1;
			const byte isActive = 2;

			for (int i = 1; i <= ASHConfigTool_Helper.AISG_PORTS_MAX; i++) {
				byte tagValue = notEnabled;

				if (aisgProtoModes != null) {
					if (aisgProtoModes[i - 1] == true) {
						tagValue = isActive;
					} else {
						tagValue = isEnabled;
					}
				}

				// The port number selects the label, and only ports 1 to 6 have one.
				// TEXTActiveProtocolMode is reassigned after the switch on every pass; since only
				// a null array yields notEnabled, it ends up enabled exactly when flags were
				// supplied.
				switch (i) {
					case 1:
						HubCurProtoModeReport_A.Tag = tagValue.ToString();
						break;
					case 2:
						HubCurProtoModeReport_B.Tag = tagValue.ToString();
						break;
					case 3:
						HubCurProtoModeReport_C.Tag = tagValue.ToString();
						break;
					case 4:
						HubCurProtoModeReport_D.Tag = tagValue.ToString();
						break;
					case 5:
						HubCurProtoModeReport_E.Tag = tagValue.ToString();
						break;
					case 6:
						HubCurProtoModeReport_F.Tag = tagValue.ToString();
						break;
				}

				// TEXTActiveProtocolMode
				TEXTActiveProtocolMode.IsEnabled = (tagValue != notEnabled);
			}
		}

		/// <summary>
		/// Forwards per-port append-array-ID flags to the list control; the disconnect handler
		/// passes null.
		/// </summary>
		private void SetHubView_AppendArrayIDStatusValues(bool[] statusValues) {
			objUCViewListAntModels.SetAppendArrayIDValues(statusValues);
		}

		/// <summary>
		/// Reads the port indicator tags back into flags for the report window. Only tag 2 (active)
		/// becomes true, so ports that are enabled but inactive and ports that are not enabled both
		/// read false. Entries are filled in label order, A to F.
		/// </summary>
		private bool[] GetHubActiveStatusValues() {
			bool[] retValues = new bool[ASHConfigTool_Helper.AISG_PORTS_MAX];
			int nIndex = 0;
			int status = 0;

			status = GetLabelTageValueAsInt(HubCurProtoModeReport_A);
			retValues[nIndex++] = (status == 2);

			status = GetLabelTageValueAsInt(HubCurProtoModeReport_B);
			retValues[nIndex++] = (status == 2);

			status = GetLabelTageValueAsInt(HubCurProtoModeReport_C);
			retValues[nIndex++] = (status == 2);

			status = GetLabelTageValueAsInt(HubCurProtoModeReport_D);
			retValues[nIndex++] = (status == 2);

			status = GetLabelTageValueAsInt(HubCurProtoModeReport_E);
			retValues[nIndex++] = (status == 2);

			status = GetLabelTageValueAsInt(HubCurProtoModeReport_F);
			retValues[nIndex++] = (status == 2);

			return retValues;
		}

		/// <summary>
		/// The tag is stored as a string such as "2", which Convert.ToInt32 parses. A missing label
		/// or a null tag gives 0, the not-enabled value.
		/// </summary>
		private int GetLabelTageValueAsInt(Label labelObj) {
			int retValue = 0;
			if ((labelObj != null) && (labelObj.Tag != null)) {
				retValue = Convert.ToInt32(labelObj.Tag);
			}
			return retValue;
		}

		/// <summary>
		/// Asks before discarding unsaved edits. When the user confirms, or nothing has changed, it
		/// stops the communication tasks and saves the tool configuration; otherwise it sets
		/// e.Cancel to keep the window open.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e) {
			// Before shutdown - ensure that unsavedconifgured changes are cleared....
			bool procced = true;
			if (this.objUCViewListAntModels.IsAnyConfigDataChangedInViewLists(false) == true) {
				if (MessageBox.Show(
					string.Format("Antenna Sharing Hub Configuration Data changes will be lost!" +
					"\n\nDo you wish to continue closing window?"), "Data Change Warning",
					MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) {
					procced = false;
				}
			}

			if (procced == true) {
				obj_AISGComm.UnInitializeAISGTasks();
				App.toolConfiguration.Save();
			} else {
				e.Cancel = true;
			}
		}

		private bool IsAnyConfigDataChangedInViewLists() {
			bool retIsChanged = false;
			AntennaSharingHub_ConfigData retConfigEntry = null;

			// Checked FileView
			if (this.list_FilesViewAntModelData.Count > 0) {
				retConfigEntry = this.list_FilesViewAntModelData.Find(x => (x.IsDataChanged == true));
				if ((retConfigEntry != null) && (retConfigEntry.IsDataChanged == true)) {
					retIsChanged = true;
				}
			}

			if (retIsChanged == false) {
				// Check HubView
				if ((this.list_HubViewAntModelData != null) && (this.list_HubViewAntModelData.Count > 0)) {
					retConfigEntry = this.list_HubViewAntModelData.Find(x => (x.IsDataChanged == true));
					if ((retConfigEntry != null) && (retConfigEntry.IsDataChanged == true)) {
						retIsChanged = true;
					}
				}
			}

			return retIsChanged;
		}

		/// <summary>
		/// Handles requests from the mapping panel. When raised off the UI thread it re-invokes
		/// itself synchronously through the dispatcher and returns, so the body below always runs
		/// on the UI thread.
		/// </summary>
		private void ObjUCAntShareHubMapping_eventAISGCommActions(AISG_COMM_MSG_TYPE msgtype, object dataObject) {
			// This could potentially bubble up from another thread
			if (!Dispatcher.CheckAccess()) {
				// ...we are on background thread, sync to UI thread            
				Dispatcher.Invoke(new deleg_AISGCommActivity(ObjUCAntShareHubMapping_eventAISGCommActions), new object[] { msgtype, dataObject });
				return;
			}

			// Sending needs the hub's entry in the communication device table and a CONNECTED
			// status. Otherwise it returns, with a message only in the not-connected case.
			if (msgtype == AISG_COMM_MSG_TYPE.MSG_SEND_ASH_CONFIG_DATA) {
				// Look for the ASH Ghost device in the dictionary
				DeviceTableEntryBase expectedGhostDevice = Helper.GetDeviceDictEntryForASHDevice(obj_AISGComm.deviceTableDict,
					currentASHGhostDeviceID);
				if (expectedGhostDevice == null) {
					return;
				}

				// Check Status
				if (expectedGhostDevice.GetThreeGPPDeviceStatusTypeForKey(DeviceTableEntryBase.RECORD_ID.STATUS_TYPE) !=
					Status_t.CONNECTED) {
					MessageBox.Show(string.Format(
						"Antenna Sharing Hub device is not connected!" +
						"\n\nCannot send configuration to device."), "Send Configuration",
						MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// Try sending to ASH
				try {
					// A dataObject of any other type is ignored. SendASHConfigData returning false
					// and SendASHConfigData throwing are reported with different messages.
					ASH_ConfigData_SendRecvWrapper sendData = dataObject as ASH_ConfigData_SendRecvWrapper;
					if (sendData == null) {
						return;
					}

					if (obj_AISGComm.SendASHConfigData(currentASHGhostDeviceID, sendData.ASH_ConfigData_Buffer) == false) {
						MessageBox.Show(string.Format("Set Antenna Sharing Configuration Data FAILED"), "Send Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
					} else {
						MessageBox.Show(string.Format(
							"Sent Antenna Sharing Hub Configuration " +
							"for Antenna Model {0} Successfully" +
							"\n\nAntenna Sharing Hub device shall restart momentarily, Use the 'Refresh' to view configurations.",
							sendData.AntennaModelName), "Send Configuration", MessageBoxButton.OK, MessageBoxImage.Information);
					}
				} catch (Exception) {
					DisplayCommErrorMessage();
				}
			} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_UPDATE_ASH_CONFIG_DATA_STATUS) {
				// This was executed as a result of the checkbox -> translate to Model Changed and update the view list
				AntennaSharingHub_ConfigData modelChangeStatus = dataObject as AntennaSharingHub_ConfigData;
				// A dataObject of another type becomes null, which
				// UpdateViewListForAntennaModelDataChange ignores.
				UpdateViewListForAntennaModelDataChange(modelChangeStatus);
			}
		}

		/// <summary>
		/// Central handler for communication events, re-invoked on the UI thread in the same way as
		/// the mapping-panel handler. Each message type updates the connection state, the status
		/// indicators, the overlay or the hub lists. Any exception in a branch is reported with the
		/// generic communication error message.
		/// </summary>
		private void Obj_aisgComm_eventAISGCommActivity(AISG_COMM_MSG_TYPE msgtype, object dataObject) {
			// This could potentially bubble up from another thread
			if (!Dispatcher.CheckAccess()) {
				// ...we are on background thread, sync to UI thread            
				Dispatcher.Invoke(new deleg_AISGCommActivity(Obj_aisgComm_eventAISGCommActivity), new object[] { msgtype, dataObject });
				return;
			}

			try {
				// ...we are on UI thread...           
				if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_GHOST_DEVICE_FOUND) {
					// We found the ASH device - can start trying to get the configuration data
					DeviceTableEntryBase entryBase = (DeviceTableEntryBase)dataObject;
					// The direct cast above lets null through to this check, while a wrong type
					// throws and is caught by the outer handler.
					if (entryBase == null) {
						return;
					}

					// Extract the data...
					string swVersion = entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.SW_VERSION);
					string productNumber = entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.PRODUCT_NUMBER);
					string deviceInfo = String.Format("Product Number:  {0} " +
						"\nSerial Number:  {1} " +
						"\nHardware Version:  {2} " +
						"\nSoftware Version:  {3}",
						productNumber,
						entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.SERIAL_NUMBER),
						entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.HW_VERSION),
						swVersion);

					// Update the UI View
					this.currentASHGhostDeviceID = entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.DEVICE_ID);
					// The device ID taken from the entry becomes the current hub for all later
					// sends and reads, and IsConnectedToHub switches the connect button to its
					// disconnect role.
					this.objUCViewListAntModels.Update_HubViewConnectText(true, this.currentASHGhostDeviceID, deviceInfo);
					this.bindObj_connectHubBtn.IsConnectedToHub = true;

					// Get the active AISG Port modes of the Hub
					try {
						// Starts the background connect read. If the worker is still busy,
						// RunWorkerAsync throws, and the catch below handles it.
						DoGetAntennaDataFromHubAndUpdateView_CONNECT(entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.DEVICE_ID),
							entryBase);
					} catch (Exception) {
						DisplayCommErrorMessage();
					}
				} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_GHOST_DEVICE_NOT_FOUND) {
					// The overlay shown by the connect click is hidden here because no read will
					// follow.
					LoadingAdorner.IsAdornerVisible = false;

					// Let the caller know that the connect failed
					MessageBox.Show(string.Format("Garletra Antenna Sharing Hub device is not found!"), "Connect to Hub",
						MessageBoxButton.OK, MessageBoxImage.Error);

					// Reset the hub device status indicators
					hubStatusReportItem.StatusComponentTitleText = "Not Connected";
					HubStatusReportLabel.Tag = "0";

					SetHubActiveStatusValues(null);
				} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_SEND_ASH_CONFIG_DATA) {
					// Get it from -> if success update Send
					ASH_ConfigData_SendRecvWrapper sendData = dataObject as ASH_ConfigData_SendRecvWrapper;
					if (sendData == null) {
						return;
					}

					// This path forwards the buffer straight to SendASHConfigData, with no status
					// check and no result message.
					obj_AISGComm.SendASHConfigData(currentASHGhostDeviceID, sendData.ASH_ConfigData_Buffer);
				} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_GHOST_STATUS_CHANGE) {
					DeviceStatusChanged statusChange = dataObject as DeviceStatusChanged;
					if (statusChange != null) {
						// Update the status
						switch (statusChange.Status_t) {
							// Tag values follow the legend below. RECONNECTING, IDLE and
							// DOWNLOADING share "3", and any other status leaves the tag unchanged
							// while the text still updates.
							case Status_t.CONNECTED:
								HubStatusReportLabel.Tag = "1"; // Updates the UI label - 1=Green,2=Red,3=Yellow
								break;
							case Status_t.NOT_RESPONDING:
								HubStatusReportLabel.Tag = "2";
								break;
							case Status_t.RECONNECTING:
								HubStatusReportLabel.Tag = "3";
								break;
							case Status_t.IDLE:
								HubStatusReportLabel.Tag = "3";
								break;
							case Status_t.DOWNLOADING:
								HubStatusReportLabel.Tag = "3";
								break;
						}

						hubStatusReportItem.StatusComponentTitleText = statusChange.Status;
					}
				} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_GHOST_DEVICE_DISCONNECTED) {
					// Clean out the Hub view data list
					if (this.list_HubViewAntModelData != null) {
						// The lists are cleared in place rather than replaced, so code still
						// holding these list objects, such as an open report window, sees them
						// empty.
						this.list_HubViewAntModelData.Clear();
					}
					if (this.list_HubViewAntDevInfoData != null) {
						this.list_HubViewAntDevInfoData.Clear();
					}
					if (this.list_HubViewAntDevDetailData != null) {
						this.list_HubViewAntDevDetailData.Clear();
					}

					this.LoadingAdorner.IsAdornerVisible = false;

					// Data hass been removed (see above) - so update the UI View
					this.bindObj_connectHubBtn.IsConnectedToHub = false;
					this.objUCViewListAntModels.Update_UCHubViewList(null, null, null);
					this.objUCViewListAntModels.Update_HubViewConnectText(false, string.Empty, string.Empty);

					this.currentASHGhostDeviceID = string.Empty;

					// Update the status indicators...
					hubStatusReportItem.StatusComponentTitleText = "Not Connected";
					HubStatusReportLabel.Tag = "0";

					// The indicators return to their startup state: every port not enabled and no
					// append flags. The buttons then follow the tab: the hub tab loses all four
					// buttons and the mapping panel, while the files tab keeps Open and Save but
					// not Execute.
					SetHubActiveStatusValues(null);
					SetHubView_AppendArrayIDStatusValues(null);

					// Hub has been disconnected - update the buttons for the currently selected view
					if (this.objUCViewListAntModels.GetCurrentSelectedTAB() == TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE) {
						// No hub data left to open, save, execute or report on
						btnCfgExecute.IsEnabled = btnCfgSave.IsEnabled = btnCfgOpen.IsEnabled = btnReports.IsEnabled = false;
						this.objUCAntShareHubMapping.EnableUIControls(false);
					} else if (this.objUCViewListAntModels.GetCurrentSelectedTAB() == TAB_VIEWTYPE.TAB_TYPE_FILES) {
						// Cannot Execute on File view tab -- allow Save or Open any time
						btnCfgExecute.IsEnabled = false;
						btnCfgSave.IsEnabled = btnCfgOpen.IsEnabled = true;
					}
				} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_AISG_DOWNLOAD_COMPLETE) {
					// Any dataObject that is not FailureData, null included, is reported as a
					// success.
					this.LoadingAdorner.IsAdornerVisible = false;

					FailureData downloadResult = null;

					if (dataObject is ThreeGPP_AISGStack.Protocol.ThreeGPPData.FailureData) {
						downloadResult = dataObject as FailureData;
					}

					// Check if the download was successful or a failure
					if (downloadResult != null) {
						// Did the download complete...?
						string errorMessage = ASHConfigTool_Helper.GetFailureStringFromObject(downloadResult);
						MessageBox.Show(string.Format("Firmware update on Hub Device[{0}] FAILED!\n\nError Message:\n{1}",
							currentASHGhostDeviceID, errorMessage), "Firmware Update",
							MessageBoxButton.OK, MessageBoxImage.Information);
					} else {
						MessageBox.Show(string.Format("Firmware update on Hub Device[{0}] completed successfully",
							currentASHGhostDeviceID), "Firmware Update",
							MessageBoxButton.OK, MessageBoxImage.Information);
					}
				} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_AISG_DOWNLOAD_STATUS) {
					DownloadData downloadStatus = dataObject as DownloadData;
					// Progress is shown in whole kilobytes of 1000 bytes: 51200 of 204800 bytes
					// reads "51/204 KB (25.0%)".
					if (downloadStatus != null) {
						// Update the wait status text with some progress....
						this.LoadingWaitUC.UpdateTextFieldValue = string.Format("Firmware Update {0}/{1} KB ({2:0.0}%)",
							downloadStatus.bytesTransferred / 1000, downloadStatus.totalBytes / 1000,
							((float)downloadStatus.bytesTransferred / (float)downloadStatus.totalBytes) * 100);
					}
				} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_GET_INFO_UPDATE) {
					// Found updated device info
					DeviceTableEntryBase entryBase = dataObject as DeviceTableEntryBase;
					// Refreshes the device info text and the current device ID without touching
					// the connection flag or starting a read.
					if (entryBase != null) {
						// Populate the device info box
						string swVersion = entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.SW_VERSION);
						string productNumber = entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.PRODUCT_NUMBER);
						string deviceInfo = String.Format("Product Number:  {0} " +
							"\nSerial Number:  {1} " +
							"\nHardware Version:  {2} " +
							"\nSoftware Version:  {3}",
							productNumber,
							entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.SERIAL_NUMBER),
							entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.HW_VERSION),
							swVersion);

						// Update the UI View
						this.currentASHGhostDeviceID = entryBase.GetStringValueForKey(DeviceTableEntryBase.RECORD_ID.DEVICE_ID);
						this.objUCViewListAntModels.Update_HubViewConnectText(true, this.currentASHGhostDeviceID, deviceInfo);
					}
				} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_ACTIVE_PROTO_MODES_STATUS) {
					// Update the active protocol modes....
					bool[] aisgProtoModes = dataObject as bool[];
					// Data that is not a bool[] becomes null, which resets every port indicator to
					// not enabled.
					SetHubActiveStatusValues(aisgProtoModes);
				} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_GET_APPEND_ARRAY_ID_STATUS) {
					// Append Array ID - UI refresh
					bool[] appendArrayIDStatusModels = dataObject as bool[];
					SetHubView_AppendArrayIDStatusValues(appendArrayIDStatusModels);
				}
			} catch (Exception) {
				DisplayCommErrorMessage();
			}
		}

		/// <summary>
		/// async void lets the completion handler call it without awaiting. Task.Yield on the UI
		/// thread hands control back to the caller and queues the rest on the dispatcher, so the
		/// download request is issued on a later pass of the message loop.
		/// </summary>
		private async void DoAISGdownloadOnMainMessageLoop(String deviceID, String fwFileName) {
			await Task.Yield();

			// Schedule on the queue
			obj_AISGComm.DoFWFileBuffDownLoadToHub(currentASHGhostDeviceID, fwFileName);
		}

		/// <summary>
		/// Runs on every change of the connect button text. It ignores the text itself and sets
		/// Refresh and the mapping panel's save button from IsConnectedToHub.
		/// </summary>
		private void TexBlockTextChangedHandler(object sender, EventArgs eventArgs) {
			if (this.bindObj_connectHubBtn.IsConnectedToHub == true) {
				this.btnHubRefresh.IsEnabled = true;
				this.objUCAntShareHubMapping.ChangeSaveConfigBtnStatus(true);
			} else {
				this.btnHubRefresh.IsEnabled = false;
				this.objUCAntShareHubMapping.ChangeSaveConfigBtnStatus(false);
			}
		}

		/// <summary>
		/// Decides whether the local firmware file is newer than the hub. It returns false when the
		/// file is missing or shorter than 45 bytes, or when either version string is empty or
		/// fails to parse. A higher file version wins outright; with equal versions, the hub's
		/// production date must be earlier than the file's build time. The out values carry the
		/// file's version text and both dates for the prompt.
		/// </summary>
		bool CheckForHubNeedsFirmwareUpdate(string hubSWVersion, string hubProductionDate, out string fileSWVersion,
			out DateTime date_build_Hub, out DateTime date_build_FWFile) {
			bool isOutdated = false;
			fileSWVersion = string.Empty;
			date_build_Hub = new DateTime(2018, 1, 1, 12, 0, 0);
			date_build_FWFile = new DateTime(2018, 1, 1, 12, 0, 0);

			// First load the upgrade FW bin file
			String upgradeFile = String.Format("{0}fw.bin", HUBProductNumber);
			if (!File.Exists(upgradeFile)) {
				return false;
			}

			// Load the header only (45 bytes), if invalid return
			byte[] headerBuffer = null;
			// Read errors pass on to the caller. A short read sets headerBuffer to null, which
			// ends the check below.
			try {
				using (FileStream stream = new FileStream(upgradeFile, FileMode.Open, FileAccess.Read)) {
					headerBuffer = new byte[45];
					if (stream.Read(headerBuffer, 0, 45) != 45) {
						headerBuffer = null;
					}
				}
			} catch (Exception exp) {
				throw exp;
			}

			// Only a complete 45-byte header continues; anything else reports the hub as not
			// outdated.
			if ((headerBuffer == null) || ((headerBuffer != null) &&
				(headerBuffer.Length != 45))) {
				return isOutdated;
			}

			// Check for FW version (11 bytes at offset 18) and date information (12 bytes at offset 29)
			byte[] dataVersText = new byte[11];
			byte[] dataVersDateTimeText = new byte[12];

			// Copy the extracted text string
			Array.Copy(headerBuffer, 18,
				dataVersText, 0, 11);
			// Offsets as stated above: bytes 18 to 28 hold the version text and bytes 29 to 40 the
			// build date text, both decoded as UTF-8.
			Array.Copy(headerBuffer, 29,
				dataVersDateTimeText, 0, 12);

			string dataVersTextStr = System.Text.Encoding.UTF8.GetString(dataVersText);
			string dataVersDateTimeTextStr = System.Text.Encoding.UTF8.GetString(dataVersDateTimeText);

			// Check the FW version - if greater than the hub FW then do FW update
			CultureInfo culture = CultureInfo.InvariantCulture;
			Version fileVersion = null;
			Version hubVersion = null;

			if (!string.IsNullOrEmpty(dataVersTextStr)) {
				// Both versions are parsed only when both strings are present, so an empty hub
				// version leaves both null and the check ends false.
				if (!string.IsNullOrEmpty(hubSWVersion)) {
					// Part by part, so "6.31.2" is newer than "6.30.88"; a version that does not parse stays null
					Version.TryParse(dataVersTextStr.Trim('\0', ' '), out fileVersion);
					// Versions compare part by part: hub "3.4" against file "3.4" is equal, so the
					// decision falls to the build dates below.
					Version.TryParse(hubSWVersion.Trim('\0', ' '), out hubVersion);

					// The prompt shows the untrimmed header text, which is set even when parsing
					// fails.
					fileSWVersion = dataVersTextStr;
				}
			}

			// Convert Hub's SW Build Date and upload file build date to DateTime values to compare
			if (!string.IsNullOrEmpty(hubProductionDate)) {
				DateTime parsedHubDate = DateTime.Now;

				// Hub's date "Feb. 27, 2020" comes out with a period after abbreviated months except-
				// ... "May", "Jun", "Jul" and "Sept" is abbreviated as "Sept." and not "Sep." 
				// So removing the "." for "Sept.", we shall hardcode the "." for "Sep." in below format string
				if (hubProductionDate.StartsWith("Sept")) {
					hubProductionDate = hubProductionDate.Replace("Sept", "Sep");
				}

				// Parsed with the invariant culture, and seconds are dropped. An unparsable date
				// leaves date_build_Hub at its fixed default.
				if (DateTime.TryParse(hubProductionDate, culture, DateTimeStyles.None, out parsedHubDate)) {
					date_build_Hub = new DateTime(parsedHubDate.Year, parsedHubDate.Month, parsedHubDate.Day, parsedHubDate.Hour, parsedHubDate.Minute, 0);
				}
			}

			// Compare date strings.... after converting to DateTime
			if (!string.IsNullOrEmpty(dataVersDateTimeTextStr)) {
				// The build date text is read by position: characters 0-1 are the day, 2-3 the
				// month number (turned into a name by GetMonthName), 4-5 the year, 6-7 the hour
				// and 8-9 the minute. They are rebuilt as "Mon dd yy hh:mm:00" for TryParse, and
				// characters 10-11 are unused. A failed parse sets date_build_FWFile to
				// DateTime.MinValue.
				DateTime.TryParse(string.Format("{0} {1} {2} {3}:{4}:00", GetMonthName(dataVersDateTimeTextStr.Substring(2, 2)),
					dataVersDateTimeTextStr.Substring(0, 2), dataVersDateTimeTextStr.Substring(4, 2),
					dataVersDateTimeTextStr.Substring(6, 2), dataVersDateTimeTextStr.Substring(8, 2)),
					culture, DateTimeStyles.None, out date_build_FWFile);
			} 

			// Do the numeric compares...
			if ((fileVersion != null) && (hubVersion != null)) {
				// Unparsed versions skip both comparisons. With equal versions, a file date that
				// failed to parse is DateTime.MinValue and is never later than the hub date, so it
				// cannot trigger an update.
				if (hubVersion < fileVersion) {
					isOutdated = true;
				} else if (hubVersion == fileVersion) {
					if (date_build_Hub.CompareTo(date_build_FWFile) < 0) {
						isOutdated = true;
					}
				}
			}

			return isOutdated;
		}

		/// <summary>
		/// Turns a two-digit month number into the abbreviation used in the rebuilt date, e.g. "09"
		/// gives "Sep". Empty input, or a number outside 1 to 12, gives "UNK", which makes the date
		/// parse fail. Non-numeric text makes Convert.ToInt32 throw.
		/// </summary>
		string GetMonthName(string monthNumber) {
			string monthNameStr = "UNK";

			//Jan, Feb, Mar, Apr, May, Jun, Jul, Aug, Sep, Oct, Nov, Dec
			if (string.IsNullOrEmpty(monthNumber)) {
				return monthNameStr;
			}

			// convert number to month name
			switch (Convert.ToInt32(monthNumber)) {
				case 1:
					monthNameStr = "Jan";
					break;
				case 2:
					monthNameStr = "Feb";
					break;
				case 3:
					monthNameStr = "Mar";
					break;
				case 4:
					monthNameStr = "Apr";
					break;
				case 5:
					monthNameStr = "May";
					break;
				case 6:
					monthNameStr = "Jun";
					break;
				case 7:
					monthNameStr = "Jul";
					break;
				case 8:
					monthNameStr = "Aug";
					break;
				case 9:
					monthNameStr = "Sep";
					break;
				case 10:
					monthNameStr = "Oct";
					break;
				case 11:
					monthNameStr = "Nov";
					break;
				case 12:
					monthNameStr = "Dec";
					break;
			}

			return monthNameStr;
		}

		#region UpdateViewList methods

		/// <summary>
		/// Starts a refresh read on the worker. isRefresh is true and no device entry is attached,
		/// so the completion handler skips the firmware check.
		/// </summary>
		private void DoGetAntennaDataFromHubAndUpdateView_REFRESH(String hubDeviceID) {
			BackgroundParams param = new BackgroundParams();
			param.callType = BackgroundParams.CALL_TYPE.CALL_REFRESH;
			param.isRefresh = true;
			param.hubDeviceID = hubDeviceID;

			workerDoGetASHData.RunWorkerAsync(param);
		}

		/// <summary>
		/// Starts the first read after a connect; the attached device entry lets the completion
		/// handler run the firmware check.
		/// </summary>
		private void DoGetAntennaDataFromHubAndUpdateView_CONNECT(String hubDeviceID, DeviceTableEntryBase objEntryBase = null) {
			BackgroundParams param = new BackgroundParams();
			param.callType = BackgroundParams.CALL_TYPE.CALL_CONNECT_GET;
			param.isRefresh = false;
			param.hubDeviceID = hubDeviceID;
			param.deviceEntryBaseObject = objEntryBase;

			workerDoGetASHData.RunWorkerAsync(param);
		}

		/// <summary>
		/// Runs on the worker thread. It clears the previous lists, asks the hub for its port
		/// protocol modes and append-array-ID status, then reads the configuration, device-info and
		/// device-detail objects. Each list is replaced by a new list, or by null when the hub
		/// returns nothing. Finally, configuration entries are linked to the ports listed in the
		/// device info.
		/// </summary>
		private void DoGetAntennaDataFromHub(String hubDeviceID, Boolean isRefresh) {

			// Clean out the current 'List<AntennaSharingHub_DataBase>' for this refresh
			if (list_HubViewAntModelData != null) {
				list_HubViewAntModelData.Clear();
			}
			if (list_HubViewAntDevInfoData != null) {
				list_HubViewAntDevInfoData.Clear();
			}
			if (list_HubViewAntDevDetailData != null) {
				list_HubViewAntDevDetailData.Clear();
			}

			// Get the AISG status for all ports on the ASH device
			obj_AISGComm.GetHubDeviceActiveAISGProtoModes(hubDeviceID, isRefresh);

			// Get the AppendArrayID mode setup for all ports
			obj_AISGComm.GetHubDevice_AppendArrayIDModelStatusForPorts(hubDeviceID, isRefresh);

			// Obtain the Hub ASH Configuration
			List<AntennaSharingHub_DataBase> objTempHolder =
					obj_AISGComm.GetAntennaDataObjectsFromHub(ASHMessage.ASH_DATAOBJECT_TYPE.ASH_DATA_CONFIGURATION, hubDeviceID, isRefresh);
			// OfType drops objects of other data types, so only configuration entries from a mixed
			// reply are kept here.
			list_HubViewAntModelData = (objTempHolder != null) ? (objTempHolder.OfType<AntennaSharingHub_ConfigData>()).ToList() : null;

			// Get the device info — lists attached ports
			objTempHolder = obj_AISGComm.GetAntennaDataObjectsFromHub(ASHMessage.ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_INFO, hubDeviceID, isRefresh);
			list_HubViewAntDevInfoData = (objTempHolder != null) ? (objTempHolder.OfType<AntennaSharingHub_DeviceInfoData>()).ToList() : null;

			// Get the device detail — lists attached ports
			objTempHolder = obj_AISGComm.GetAntennaDataObjectsFromHub(ASHMessage.ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_DETAILS, hubDeviceID, isRefresh);
			list_HubViewAntDevDetailData = (objTempHolder != null) ? (objTempHolder.OfType<AntennaSharingHub_DeviceDetailsData>()).ToList() : null;

			// Update the ConfigData->Attachedhubport member will attached port indices
			AntennaSharingHub_ConfigData.UpdateAntConfigDataListWithDevInfoList(list_HubViewAntModelData, list_HubViewAntDevInfoData);
		}

		private void DoGetAntennaDataFromHubAndUpdateView(String hubDeviceID, Boolean isRefresh) {

			// Clean out the current 'List<AntennaSharingHub_DataBase>' for this refresh
			if (list_HubViewAntModelData != null) {
				list_HubViewAntModelData.Clear();
			}
			if (list_HubViewAntDevInfoData != null) {
				list_HubViewAntDevInfoData.Clear();
			}
			if (list_HubViewAntDevDetailData != null) {
				list_HubViewAntDevDetailData.Clear();
			}

			// Get the AISG status for all ports on the ASH device
			obj_AISGComm.GetHubDeviceActiveAISGProtoModes(hubDeviceID, isRefresh);
			DoEvents();

			// Obtain the Hub ASH Configuration
			List<AntennaSharingHub_DataBase> objTempHolder =
					obj_AISGComm.GetAntennaDataObjectsFromHub(ASHMessage.ASH_DATAOBJECT_TYPE.ASH_DATA_CONFIGURATION, hubDeviceID, isRefresh);
			list_HubViewAntModelData = (objTempHolder != null) ? (objTempHolder.OfType<AntennaSharingHub_ConfigData>()).ToList() : null;
			DoEvents();

			// Get the device info — lists attached ports
			objTempHolder = obj_AISGComm.GetAntennaDataObjectsFromHub(ASHMessage.ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_INFO, hubDeviceID, isRefresh);
			list_HubViewAntDevInfoData = (objTempHolder != null) ? (objTempHolder.OfType<AntennaSharingHub_DeviceInfoData>()).ToList() : null;
			DoEvents();

			// Get the device detail — lists attached ports
			objTempHolder = obj_AISGComm.GetAntennaDataObjectsFromHub(ASHMessage.ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_DETAILS, hubDeviceID, isRefresh);
			list_HubViewAntDevDetailData = (objTempHolder != null) ? (objTempHolder.OfType<AntennaSharingHub_DeviceDetailsData>()).ToList() : null;
			DoEvents();

			// Update the ConfigData->Attachedhubport member will attached port indices
			AntennaSharingHub_ConfigData.UpdateAntConfigDataListWithDevInfoList(list_HubViewAntModelData, list_HubViewAntDevInfoData);

			// Update the list
			this.objUCViewListAntModels.Update_UCHubViewList(list_HubViewAntModelData, list_HubViewAntDevInfoData, list_HubViewAntDevDetailData);
			if (this.objUCViewListAntModels.GetCount_UCHubViewList() == -1) {
				this.objUCAntShareHubMapping.EnableUIControls(false);
			}
			DoEvents();
		}

		/// <summary>
		/// Updates the status shown for one model in the list that matches the current tab. On the
		/// hub tab an edited model shows as edited, otherwise as configured; on the files tab it
		/// shows as edited or none. Models without a name or without share-map entries are skipped.
		/// </summary>
		private void UpdateViewListForAntennaModelDataChange(AntennaSharingHub_ConfigData antennaConfigData) {
			// Equivalent to the "IsDataChanged" events which are non-bubbling and unroutable		
			if (antennaConfigData == null) {
				return;
			}

			if ((!string.IsNullOrEmpty(antennaConfigData.AntennaModelName)) && (antennaConfigData.ListAntennaShareMapData != null) &&
				(antennaConfigData.ListAntennaShareMapData.Count > 0)) {
				if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE) {
					// Update HubView List Status
					this.objUCViewListAntModels.UpdateStatus_InHubViewListForAntModel(antennaConfigData.AntennaModelName,
						(antennaConfigData.IsDataChanged == true) ? UIBindData.STATE_ANTCONFIG.STATE_EDITED : UIBindData.STATE_ANTCONFIG.STATE_CONFIGURED);
				} else if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_FILES) {
					// Update FilesView List Status
					this.objUCViewListAntModels.UpdateStatus_InFileViewListForAntModel(antennaConfigData.AntennaModelName,
						(antennaConfigData.IsDataChanged == true) ? UIBindData.STATE_ANTCONFIG.STATE_EDITED : UIBindData.STATE_ANTCONFIG.STATE_NONE);
				}
			}
		}

		#endregion UpdateViewList methods

		#region Button Events

		/// <summary>
		/// Toggles the connection. Connecting makes sure the AISG tasks run on the configured port,
		/// shows the overlay and starts the ghost-device search, whose result arrives later as a
		/// found or not-found event. Disconnecting asks about unsaved edits, disconnects the
		/// current hub and then applies any COM port change made in preferences while connected.
		/// Any exception, including the one thrown for an empty port name, hides the overlay and
		/// shows its message.
		/// </summary>
		private void btnHubconnect_Click(object sender, RoutedEventArgs e) {
			String comName = string.Empty;

			try {
				if (bindObj_connectHubBtn.IsConnectedToHub == false) {
					comName = App.toolConfiguration.connect_COMPortName;
					Boolean procceed = true;

					if (string.IsNullOrEmpty(comName)) {
						throw new Exception("COM port name is not configured!\nUse 'Options' under 'Preferences' to select a COM port to communicate with the Antenna Sharing Hub device.");
					}

					// The tasks are started only when they are not already running. A failed
					// switch has already shown its own message, so nothing more is done.
					if (!obj_AISGComm.IsAISGStackTasksInitialized()) {
						procceed = SwitchToNewCOMPort(comName);
					}

					// Now post the connect messages
					if (procceed == true) {
						LoadingWaitUC.UpdateTextFieldValue = "Connecting and retrieving data...";

						// The overlay stays visible until the not-found handler or the end of the
						// connect read hides it.
						LoadingAdorner.IsAdornerVisible = true;

						// Attempt to find the GHOST devcie - scheduled unicast...
						obj_AISGComm.FindASHGhostDeviceByAddressAssign();
					}
				} else {
					Boolean procceed = true;

					// Check if changes need to be saved
					if (this.objUCViewListAntModels.IsAnyConfigDataChangedInViewLists(true) == true) {
						if (MessageBox.Show(string.Format(
							"Antenna Sharing Hub Configuration Data changes will be lost!" +
							"\n\nDo you wish to continue disconnecting?"), "Data Change Warning",
							MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) {
							procceed = false;
						}
					}

					if (procceed == true) {
						LoadingWaitUC.UpdateTextFieldValue = "Disconnecting from hub device...";

						// Hidden again when the disconnected event arrives, or by the catch below
						// if DisconnectFromHub throws.
						LoadingAdorner.IsAdornerVisible = true;

						// Abort and close the devicd entry	
						obj_AISGComm.DisconnectFromHub(currentASHGhostDeviceID);

						// Check if the COM port was changed??? user warning....					
						String strCOM = App.toolConfiguration.connect_COMPortName;
						// A port changed in preferences while connected was only recorded in the
						// configuration. It is applied here, or rolled back to
						// currConfiguredCOMPort if the user declines.
						if (currConfiguredCOMPort != strCOM) {
							if (MessageBox.Show(string.Format("Do you wish to change COM port from {0} to {1}?", currConfiguredCOMPort, strCOM),
								"Access COM port", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
								SwitchToNewCOMPort(strCOM);
							} else {
								// Restore the config
								App.toolConfiguration.connect_COMPortName = currConfiguredCOMPort;
							}
						}
					}
				}
			} catch (Exception exp) {
				LoadingAdorner.IsAdornerVisible = false;
				MessageBox.Show(string.Format("Error during connect:\n{0}", exp.Message), "Connect to Hub", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Re-reads all hub data on the worker after checking that the current hub is in the device
		/// table and CONNECTED. A missing entry returns without a message.
		/// </summary>
		private void btnHubRefresh_Click(object sender, RoutedEventArgs e) {
			// Data refresh
			// Look for the ASH Ghost device in the dictionary
			DeviceTableEntryBase expectedGhostDevice = Helper.GetDeviceDictEntryForASHDevice(obj_AISGComm.deviceTableDict, currentASHGhostDeviceID);
			if (expectedGhostDevice == null) {
				return;
			}

			// Check Status
			if (expectedGhostDevice.GetThreeGPPDeviceStatusTypeForKey(DeviceTableEntryBase.RECORD_ID.STATUS_TYPE) !=
				Status_t.CONNECTED) {
				MessageBox.Show(string.Format(
					"Antenna Sharing Hub device is not connected!" +
					"\n\nCannot refresh data from device."), "Refesh ASH Data",
					MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// Try filling in the view again...
			try {
				LoadingWaitUC.UpdateTextFieldValue = "Refreshing Data...";

				LoadingAdorner.IsAdornerVisible = true;
				// DoEvents lets the overlay render before the read starts.
				DoEvents();

				// Exceptions here come from starting the worker, for example while a read is still
				// running, not from the read itself, which DoWork catches.
				DoGetAntennaDataFromHubAndUpdateView_REFRESH(currentASHGhostDeviceID);
			} catch (Exception) {
				DisplayCommErrorMessage();
				LoadingAdorner.IsAdornerVisible = false;
				DoEvents();
			}
		}

		/// <summary>
		/// Loads a saved .dat configuration onto the matching model of the current tab. The file
		/// dialog is offered only when that tab's list count is not -1. The loaded model name must
		/// exist in the tab's data list and be selectable in the list control; the model is then
		/// marked as edited and its status updated.
		/// </summary>
		private void btnCfgOpen_Click(object sender, RoutedEventArgs e) {
			Boolean isLoad = false;
			AntennaSharingHub_ConfigData retObjLoadedFileData = null;
			AntennaSharingHub_ConfigData retObjViewListData = null;

			// Hub or RRH view look for ACF that have same model name set
			if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE) {
				if (this.objUCViewListAntModels.GetCount_UCHubViewList() != -1) {
					isLoad = true;
				}
			} else if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_FILES) {
				if (this.objUCViewListAntModels.GetCount_UCFileViewList() != -1) {
					isLoad = true;
				}
			}

			if (isLoad == true) {
				retObjLoadedFileData = GetAntSharingHubCOnfigurationFromBrowseFile();
			}

			if (retObjLoadedFileData != null) {
				if (!string.IsNullOrEmpty(retObjLoadedFileData.AntennaModelName)) {

					// Get the corresponding antennaModel from the List
					if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE) {
						retObjViewListData = GetAntShareConfigDataFromHubView(retObjLoadedFileData.AntennaModelName);
					} else if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_FILES) {
						retObjViewListData = GetAntShareConfigDataFromFilesView(retObjLoadedFileData.AntennaModelName);
					}

					// Put the data
					if (this.objUCViewListAntModels.SelectAntennaModelInViewList(retObjLoadedFileData, retObjViewListData) == false) {
						MessageBox.Show(string.Format("There is no relevant Antenna Model {0} available in the {1} list, so cannot show antenna sharing data!.",
							retObjLoadedFileData.AntennaModelName, (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE) ? "Hub View" : "Files View"),
							"Load Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
					} else {
						// Lets update the view list with the loaded changes
						retObjViewListData.IsDataChanged = true;
						UpdateViewListForAntennaModelDataChange(retObjViewListData);
					}
				}
			}
		}

		/// <summary>
		/// Save and Execute both run the mapping panel's save action. They differ only in the
		/// selection that gates them: the files-list index for Save and the hub-list selection for
		/// Execute.
		/// </summary>
		private void btnCfgSave_Click(object sender, RoutedEventArgs e) {
			if (this.objUCViewListAntModels.SelectedIndex_UCFileViewList() >= 0) {
				this.objUCAntShareHubMapping.Execute_SaveConfigurationData();
			} else {
				MessageBox.Show(string.Format("Select an Antenna Model to save configuration data"), "Load Configuration",
					MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void btnCfgExecute_Click(object sender, RoutedEventArgs e) {
			if (this.objUCViewListAntModels.SelectedIndex_UCHubViewList() != null) {
				this.objUCAntShareHubMapping.Execute_SaveConfigurationData();
			} else {
				MessageBox.Show(string.Format("Select an Antenna Model to execute configuration data"), "Load Configuration",
					MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Applies a COM port change from the preferences dialog. While connected, the change is
		/// refused for now and left in the configuration for the disconnect path to apply. While
		/// disconnected, the user chooses between switching now and restoring the saved name to
		/// currConfiguredCOMPort.
		/// </summary>
		private void btnUsersettings_Click(object sender, RoutedEventArgs e) {
			ASHUserPrefrencesDlg prefDlg = new ASHUserPrefrencesDlg() { Owner = this, };
			System.Nullable<bool> dlgResult = prefDlg.ShowDialog();

			if (dlgResult == true) {
				if (this.bindObj_connectHubBtn.IsConnectedToHub == true) {
					// Cannot change COM port when device is already connected!
					if (this.currConfiguredCOMPort != App.toolConfiguration.connect_COMPortName) {
						MessageBox.Show(string.Format("Cannot change COM port now, Disconnect to switch to changed COM port",
							App.toolConfiguration.connect_COMPortName), "Access COM port",
							MessageBoxButton.OK, MessageBoxImage.Error);
					} else {
						// No changes
					}
				} else {
					// If there has been a change, we can try accessing the new COM port
					if (this.currConfiguredCOMPort != App.toolConfiguration.connect_COMPortName) {
						String strCOM = App.toolConfiguration.connect_COMPortName;

						// User warning....
						if (MessageBox.Show(string.Format("Do you wish to change COM port from {0} to {1}?", currConfiguredCOMPort, strCOM),
							"Access COM port", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
							SwitchToNewCOMPort(strCOM);
						} else {
							// Restore the config
							App.toolConfiguration.connect_COMPortName = currConfiguredCOMPort;
						}
					} else {
						// No changes
					}
				}
			}
		}

		private void btnAbout_Click(object sender, RoutedEventArgs e) {
			HelpAboutDlg abtDlg = new HelpAboutDlg() { Owner = this, };
			abtDlg.ShowDialog();
		}

		/// <summary>
		/// Opens a non-modal report window on the current hub data. It receives the window's own
		/// list objects and port modes read back from the indicator tags; the device entry may be
		/// null when no hub is found.
		/// </summary>
		private void btnReports_Click(object sender, RoutedEventArgs e) {
			// Look for the ASH Ghost device in the dictionary
			DeviceTableEntryBase expectedGhostDevice = Helper.GetDeviceDictEntryForASHDevice(obj_AISGComm.deviceTableDict, currentASHGhostDeviceID);

			ASHReportManage_Window reportWin = new ASHReportManage_Window() {
				Owner = this,
				List_AntModelConfigData = this.list_HubViewAntModelData,
				List_FilesViewAntModelConfigData = this.list_FilesViewAntModelData,
				List_AntDevInfoData = list_HubViewAntDevInfoData,
				List_DevDetailData = list_HubViewAntDevDetailData,
				DeviceTableEntry = expectedGhostDevice,
				ActiveAISGModes = GetHubActiveStatusValues(),
				AppendArrayIDValues = objUCViewListAntModels.GetAppendArrayIDValues(),
			};

			reportWin.Show();
		}

		#endregion Button Events		

		#region Panels Events - messages bubbling up from the child panels

		// ViewListAntModels Event Handlers

		private void ObjViewListAntModels_eventAntennaModelSelected(AISG_COMM_MSG_TYPE msgtype, string modelName) {
			// Handles show, delete and reset requests from the list control for one model name.
			// Show finds the model in the current tab's list, sets the buttons by tab and
			// connection state, and loads the mapping panel; a missing model resets the panel and
			// warns that no factory data exists. Delete, on the hub tab only, sends a buffer built
			// from the model's hub entry to a connected hub. Reset clears the mapping panel.
			AntennaSharingHub_ConfigData antShareConfigFile = null;

			if (msgtype == AISG_COMM_MSG_TYPE.MSG_VIEWLIST_SHOW_AMODEL) {

				// Get the corresponding antennaModel from the List based on the view selection
				if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_FILES) {
					if (list_FilesViewAntModelData.Count > 0) {
						antShareConfigFile = list_FilesViewAntModelData.Find(x => (x.AntennaModelName == modelName));
					}
				} else if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE) {
					if (list_HubViewAntModelData.Count > 0) {
						antShareConfigFile = list_HubViewAntModelData.Find(x => (x.AntennaModelName == modelName));

						// check for the ACF Filename if attice data was found in the ANThub connection but the filename was not set in the model
						// since it does not come down from the Hub
						if (antShareConfigFile != null) {
							// Hub entries carry no file name, so one is taken from the files-view
							// model with exactly the same name, if there is one.
							if (string.IsNullOrEmpty(antShareConfigFile.AntennaModelFileName)) {
								AntennaSharingHub_ConfigData tempFileData = null;
								tempFileData = list_FilesViewAntModelData.Find(x => (x.AntennaModelName == modelName));
								if ((tempFileData != null) && (tempFileData.AntennaModelName == modelName)) {
									antShareConfigFile.AntennaModelFileName = tempFileData.AntennaModelFileName;
								}
							}
						}
					}
				}

				if (antShareConfigFile != null) {
					// Button matrix: the files tab enables Open, plus Execute when connected or
					// Save when not. The hub tab enables Open, never Save, and enables Execute and
					// Reports only when connected.
					if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_FILES) {
						// Allow Save and Execute if RRH data is availble
						btnCfgOpen.IsEnabled = true;
						if (this.bindObj_connectHubBtn.IsConnectedToHub == true) {
							btnCfgSave.IsEnabled = false;
							btnCfgExecute.IsEnabled = true;
						} else {
							btnCfgSave.IsEnabled = true;
							btnCfgExecute.IsEnabled = false;
						}
					} else if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE) {
						// Allow Open if some files and Save is valid
						btnCfgOpen.IsEnabled = true;
						btnCfgSave.IsEnabled = false;
						if (this.bindObj_connectHubBtn.IsConnectedToHub == true) {
							btnCfgExecute.IsEnabled = true;
							btnReports.IsEnabled = true;
						} else {
							btnCfgExecute.IsEnabled = false;
							btnReports.IsEnabled = false;
						}
					}

					// Update the map view if factory info can be found
					this.objUCAntShareHubMapping.EnableUIControls(true);

					// A false result from the mapping panel disables all four buttons again,
					// overriding the matrix above.
					if (!this.objUCAntShareHubMapping.Update_AntennaSharHubMappingData(antShareConfigFile)) {
						btnCfgSave.IsEnabled = btnCfgOpen.IsEnabled = btnCfgExecute.IsEnabled = btnReports.IsEnabled = false;
					}
				} else {
					// Update the map view - send null - so reset
					this.objUCAntShareHubMapping.Update_AntennaSharHubMappingData(antShareConfigFile);
					this.objUCAntShareHubMapping.EnableUIControls(false);

					// No configuration for this model
					btnCfgSave.IsEnabled = btnCfgOpen.IsEnabled = btnCfgExecute.IsEnabled = btnReports.IsEnabled = false;

					MessageBox.Show(string.Format("Factory Information are not available for the Antenna Model: {0}" +
						"\n\nCheck on www.garletra.com for the latest factory configuration files and download them.", modelName),
						"Antenna Configuration",
						MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_VIEWLIST_DELETE_AMODEL) {
				// We can only perfrom 'Delete' on the Hub - as part of a save configlist for an entry
				if (curSelectedTabType == TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE) {
					DeviceTableEntryBase expectedGhostDevice = Helper.GetDeviceDictEntryForASHDevice(obj_AISGComm.deviceTableDict,
						currentASHGhostDeviceID);
					if (expectedGhostDevice == null) {
						return;
					}

					// Check Status
					if (expectedGhostDevice.GetThreeGPPDeviceStatusTypeForKey(DeviceTableEntryBase.RECORD_ID.STATUS_TYPE) !=
						Status_t.CONNECTED) {
						MessageBox.Show(string.Format(
							"Antenna Sharing Hub device is not connected!" +
							"\n\nCannot send delete configuration to device."), "Delete Configuration",
							MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}

					// Populate array into config file
					if (list_HubViewAntModelData.Count > 0) {
						antShareConfigFile = list_HubViewAntModelData.Find(x => (x.AntennaModelName == modelName));
					}
				}

				// Clear the data for this model...
				if (antShareConfigFile != null) {
					// On the files tab antShareConfigFile is still null at this point, so nothing
					// is sent. On the hub tab the buffer goes through the same SendASHConfigData
					// call used for uploads.
					byte[] deleteASHCfgBuff_Hub = ASHConfigTool_Helper.GetBufferForAntShareDataObject(false, antShareConfigFile, null);

					// Try sending to ASH
					if (obj_AISGComm.SendASHConfigData(currentASHGhostDeviceID, deleteASHCfgBuff_Hub) == false) {
						MessageBox.Show(string.Format("Delete Antenna Sharing Configuration Data FAILED"), "Delete Configuration",
							MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}

					MessageBox.Show(string.Format("Antenna Sharing Configuration Data for model {0} deleted successfully on the HUB device" +
						"\n\nAntenna Sharing Hub device shall restart momentarily, Use the 'Refresh' to view configurations.",
						antShareConfigFile.AntennaModelName),
						"Delete Configuration", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			} else if (msgtype == AISG_COMM_MSG_TYPE.MSG_VIEWLIST_RESET_MAPPING) {
				// Reset	
				this.objUCAntShareHubMapping.Update_AntennaSharHubMappingData(null);
			}
		}

		private void ObjUCViewListAntModels_eventHubViewActionRequest(AISG_COMM_MSG_TYPE msgtype, object requestData) {
			// requestData must be a boxed byte; the (byte) unboxing throws for any other type,
			// including a boxed int. Each checkbox change is sent straight away as a system
			// configuration value.
			if (msgtype == AISG_COMM_MSG_TYPE.MSG_ASH_SET_APPEND_ARRAY_ID_STATUS) {
				// Everytime the checkbox status is changed - then we update to hub
				if (obj_AISGComm.SendASHSystemConfigData(currentASHGhostDeviceID, ASHMessage.ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL,
					(byte)requestData) == false) {
					MessageBox.Show(string.Format("Send Append Array ID Status Values to ASH FAILED"),
						"Send Changes to ASH", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				MessageBox.Show(string.Format(
					"Sent Append Array ID Status Values to ASH successfully on the HUB device" +
					"\n\nAntenna Sharing Hub device shall restart momentarily, Use the 'Refresh' to view configurations.",
					string.Empty),
					"Send Changes to ASH", MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}

		// Handling / pass-through event handlers

		private void ObjUCViewListAntModels_eventViewTabSelected(TAB_VIEWTYPE tabType) {
			// Every tab change resets all four buttons, so nothing stays enabled from the previous
			// tab until a model is selected again. Only the files and hub tabs also reset the
			// mapping panel colours and reload the selected model's mapping.
			this.curSelectedTabType = tabType;

			// Always Reset the button state
			btnCfgOpen.IsEnabled = btnCfgSave.IsEnabled = btnCfgExecute.IsEnabled = btnReports.IsEnabled = false;

			if ((tabType == TAB_VIEWTYPE.TAB_TYPE_FILES) || (tabType == TAB_VIEWTYPE.TAB_TYPE_HUB_ACTIVE)) {
				this.objUCAntShareHubMapping.SetbackGroundColorsforUI(tabType);
				this.objUCAntShareHubMapping.EnableUIControls(false);

				this.objUCViewListAntModels.LoadMappingDataForSelectedModel();
			}
		}

		#endregion Panels Events

		#region Helper methods

		/// <summary>
		/// BROWSE AND OPEN .dat files
		/// </summary>
		/// <returns></returns>
		private AntennaSharingHub_ConfigData GetAntSharingHubCOnfigurationFromBrowseFile() {
			// Lets the user pick a .dat file from the configuration data folder under the current
			// directory and parses it into a new configuration object. It returns null on cancel,
			// on a read failure, or when the length or header check fails, and shows a message for
			// each failure except cancel.
			AntennaSharingHub_ConfigData retConfigEntry = null;
			String filename = String.Empty;

			// Configure open file dialog box
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.InitialDirectory = string.Format("{0}\\{1}", Directory.GetCurrentDirectory(), ASHConfigTool_Helper.ASH_CONFIG_DATA_FOLDER);
			dlg.DefaultExt = ".dat"; // Default file extension
			dlg.Filter = "Antenna Share Data Files(.dat)|*.dat"; // Filter files by extension

			// Show open file dialog box
			Nullable<bool> dlgRes = dlg.ShowDialog();

			if (dlgRes == true) {
				filename = dlg.FileName;
			}

			// If Nothing.....
			if (string.IsNullOrEmpty(filename)) {
				return retConfigEntry;
			}

			// Open document
			byte[] buffer = null;

			try {
				buffer = File.ReadAllBytes(filename);
			} catch (Exception exp) {
				MessageBox.Show(string.Format("Open Configuration file (.dat) FAILED! \nError Message: {0}", exp.Message), "Load Configuration",
					MessageBoxButton.OK, MessageBoxImage.Error);
			}

			// Some data retrieval error...
			if (buffer == null) {
				MessageBox.Show(string.Format("Open Configuration file (.dat) FAILED! \nError Message: {0}", "Could not get data"), "Load Configuration",
					MessageBoxButton.OK, MessageBoxImage.Error);
				return retConfigEntry;
			}

			// Now convert the back to our data container
			try {
				// Should be more than the minimum...
				if ((buffer.Length == 0) || ((buffer.Length != 0) && (buffer.Length < 9))) {
					// Anything under 9 bytes, an empty file included, is rejected before the
					// header is examined.
					throw new Exception(string.Format("Invalid Data from file!"));
				}

				// Check the header
				if ((buffer[0] != 0x43) || (buffer[1] != 0x41) || (buffer[2] != 0x53) || (buffer[3] != 0x48) ||
					(buffer[4] != 0x4D) || (buffer[5] != AntennaSharingHub_DataBase.ASH_DATA_KEY_ID)) {
					// Reached when the first five bytes differ from the fixed header or when byte
					// 5 is not AntennaSharingHub_DataBase.ASH_DATA_KEY_ID.
					throw new Exception(string.Format("Invalid Antennat Sharing Hub Configuration Data!"));
				}

				retConfigEntry = new AntennaSharingHub_ConfigData();
				ASHConfigTool_Helper.UpdateAntShareDataObjectFromBuffer(buffer, true, retConfigEntry);
			} catch (Exception exp) {
				MessageBox.Show("Loading from Hub Configuration file (.dat) FAILED! " +
					"\nError Message: " + exp.Message,
					"Load Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
			}

			return retConfigEntry;
		}

		/// <summary>
		/// Gets 'AntennaSharingHub_ConfigData' from the Files list.....
		/// </summary>
		/// <param name="antennaModelName"></param>
		/// <returns></returns>
		public AntennaSharingHub_ConfigData GetAntShareConfigDataFromFilesView(String antennaModelName) {
			// Exact, case-sensitive name match where the first matching entry wins; a null or
			// empty name gives null.
			AntennaSharingHub_ConfigData retData = null;

			if (string.IsNullOrEmpty(antennaModelName)) {
				return retData;
			}

			// Get the ASF for Files
			retData = list_FilesViewAntModelData.Find(x => (x.AntennaModelName == antennaModelName));
			return retData;
		}

		private AntennaSharingHub_ConfigData GetAntShareConfigDataFromHubView(String antennaModelName) {
			// Same lookup against the hub list, so list_HubViewAntModelData must already have been
			// read.
			AntennaSharingHub_ConfigData retData = null;

			if (string.IsNullOrEmpty(antennaModelName)) {
				return retData;
			}

			// Get the ASF for the Hub
			retData = list_HubViewAntModelData.Find(x => (x.AntennaModelName == antennaModelName));
			return retData;
		}

		/// <summary>
		/// Switches the AISG tasks to comName only if the port can be opened. On failure it shows
		/// the reason (an empty name gets the not-configured text), marks the COM label "0" and
		/// keeps currConfiguredCOMPort. On success it stops the old tasks, starts them on the new
		/// port, marks the label "1" and records the port, returning true before any hub has
		/// answered.
		/// </summary>
		bool SwitchToNewCOMPort(String comName) {
			bool retSuccess = false;

			if (!ASHConfigTool_CommPort.IsCOMPortCanOpen(comName)) {
				String strErr = "COM port name is not configured!\nUse 'Options' under 'Preferences' to select a COM port to communicate " +
					"with the Antenna Sharing Hub device.";
				if (!string.IsNullOrEmpty(comName)) {
					strErr = string.Format("COM port [{0}] is not available or accessible!\nUse 'Options' under 'Preferences' to select a " +
						"COM port to communicate with the Antenna Sharing Hub device.", comName);
				}

				MessageBox.Show(strErr, "Access COM port", MessageBoxButton.OK, MessageBoxImage.Error);
				this.comPortReportItem.StatusComponentTitleText = comName;
				this.COMPortReportLabel.Tag = "0";
			} else {
				// close olf connection
				obj_AISGComm.UnInitializeAISGTasks();

				this.comPortReportItem.StatusComponentTitleText = comName;
				this.COMPortReportLabel.Tag = "1";

				// now try connecting to ASH...
				obj_AISGComm.InitializeAISGTasks(comName);

				// On success (won't know till the window loads...
				this.currConfiguredCOMPort = comName;
				retSuccess = true;
			}

			return retSuccess;
		}

		/// <summary>
		/// Builds the files-view list from the model folder under the working directory. Each
		/// top-level file with one of the listed extensions, in any letter case, becomes one entry
		/// named by its "model" value, read from the "general" section for .ini and .def files and
		/// from "header" otherwise. An empty value falls back to the file name without extension,
		/// so "X1.ngcr" gives "X1". Entries are appended, and Directory.EnumerateFiles throws if
		/// the folder is missing.
		/// </summary>
		private void GetLocalAntennaModelFilesData() {
			var directory = ".\\" + AntennConfigDataFileHandler.ACF_FOLDER_NAME;
			IEnumerable<string> filesNGCR =
				 from files in Directory.EnumerateFiles(directory, "*.*", SearchOption.TopDirectoryOnly)
				 where (files.ToLower().EndsWith(".ngcr2") || files.ToLower().EndsWith(".ngcr")
				 || files.ToLower().EndsWith(".def") || files.ToLower().EndsWith(".ini")
				 || files.ToLower().EndsWith(".ngcr2e") || files.ToLower().EndsWith(".bin"))
				 select files;

			// Load from ".NGCR" File if files are available
			if (filesNGCR.Count() != 0) {
				foreach (var filePath in filesNGCR) {
					// create object
					AntennaSharingHub_ConfigData configEntry = new AntennaSharingHub_ConfigData();

					// Get the model name from one of the opened ANT
					var section = "header";
					if ((filePath.ToLower().EndsWith(".ini")) || (filePath.ToLower().EndsWith(".def"))) {
						section = "general";
					}
					var modelName = (String)AntennConfigDataFileHandler.LoadAntConfigDataFromFile(section, "model", string.Empty, filePath);

					// if model name available, assign as model name else assign filename without extension as model name
					if (!String.IsNullOrEmpty(modelName)) {
						configEntry.AntennaModelName = modelName;
					} else {
						configEntry.AntennaModelName = Path.GetFileNameWithoutExtension(filePath);
					}

					// Add File name and add the parsed entry to the list....
					configEntry.AntennaModelFileName = Path.GetFileName(filePath);
					list_FilesViewAntModelData.Add(configEntry);
				}
			}
		}

		/// <summary>
		/// Generic communication failure message, shared by the catch blocks around hub
		/// communication.
		/// </summary>
		private static void DisplayCommErrorMessage() {
			MessageBox.Show(string.Format(
				"An error occured during communication with the Antenna Sharing Hub!" +
				"\n\n•  Update the frmware, if prompted to do so." +
				"\n•  Disconnect and reconnect the hub." +
				"\n•  Contact Garletra customer support."),
				"ASH Configuration Tool", MessageBoxButton.OK, MessageBoxImage.Error);
		}

		// Processes all UI messages currently in the message queue.
		public static void DoEvents() {
			// Invoking an empty delegate synchronously at Background priority returns only after
			// the dispatcher has run queued work of higher priority, such as rendering and input,
			// so pending UI updates appear before the caller continues.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
															  new Action(delegate { }));
		}

		#endregion Helper methods		
	}
}
