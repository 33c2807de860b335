/*
 * Groups the tool's WPF binding data classes as nested types of UIBindData, together with the
 * STATE_ANTCONFIG states they share. Each nested class implements INotifyPropertyChanged the same
 * way: a setter stores the new value and raises PropertyChanged with the property's own name, but
 * only when the value differs, so assigning an equal value triggers no UI update. Raising goes
 * through a private NotifyPropertyChanged in each class, which does nothing while no handler is
 * attached. Members declared as plain fields or auto-properties raise no notification at all.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;

namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Serves only as a container: its instances hold no data, and the nested classes are created
    /// and used on their own.
    /// </summary>
    public class UIBindData
    {
        public UIBindData()
        {

        }

        /// <summary>
        /// Configuration state of an antenna model, held by AntennaConfigChangeState and
        /// AntennaConfiguredState; the numbers are explicit, so casts to and from int keep these
        /// values.
        /// </summary>
        public enum STATE_ANTCONFIG
        {
            STATE_NONE       = 0,
            STATE_CONFIGURED = 1,
            STATE_EDITED     = 2,
            STATE_NOCONFIG_PRESENT = 3,

        }

        // Implement INotifyPropertyChanged interface on viewdata what bind to UI
        public class FileViewList_BindData : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing fields for the two notifying properties of one antenna-model entry in the
            /// file view list.
            /// </summary>
            private string _antennaModelName;
            private STATE_ANTCONFIG _antennaConfigChangeState;

            public string AntennaModelName
            {
                get { return _antennaModelName; }
                set
                {
                    // String != compares text, not references, so setting the same name again
                    // raises nothing.
                    if (value != _antennaModelName)
                    {
                        _antennaModelName = value;
                        NotifyPropertyChanged("AntennaModelName");
                    }

                }
            }

            public STATE_ANTCONFIG AntennaConfigChangeState
            {
                get { return _antennaConfigChangeState; }
                set
                {
                    // Enum values compare by number, so re-assigning the current state raises
                    // nothing.
                    if (value != _antennaConfigChangeState)
                    {
                        _antennaConfigChangeState = value;
                        NotifyPropertyChanged("AntennaConfigChangeState");
                    }

                }
            }


            /// <summary>
            /// Sets the backing field directly, so construction raises no PropertyChanged; the
            /// state starts as STATE_NONE, the enum default.
            /// </summary>
            public FileViewList_BindData(string _modelName)
            {
                _antennaModelName = _modelName;
            }

            /// <summary>
            /// Plain auto-property, so attaching or swapping the configuration raises no
            /// notification.
            /// </summary>
            public AntennaSharingHub_ConfigData ConfigData { get; set; }

            // Notify changes in property - Call this function everytimes property gets changed
            private void NotifyPropertyChanged(string propertyName)
            {
                // Skips raising when no handler is attached; the name passed must match the
                // property name exactly for a binding to pick up the change.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }


        public class SendFile_BindData : INotifyPropertyChanged
        {
            /// <summary>
            /// Two separate flags choose sending to a file and to the hub, and nothing in this
            /// class keeps them exclusive; both start false.
            /// </summary>
            private bool isSendtoFile;
            private bool isSendtoHub = false;
            private string sendPathFileName;

            /// <summary>
            /// A public field rather than a property, so changing it raises no PropertyChanged and
            /// it stays outside this class's notification scheme.
            /// </summary>
            public string AntennaModelName;

            public bool IsSendToFile
            {
                get { return isSendtoFile; }
                set
                {
                    if (value != isSendtoFile)
                    {
                        isSendtoFile = value;
                        NotifyPropertyChanged("IsSendToFile");
                    }
                }
            }

            public bool IsSendToHub
            {
                get { return isSendtoHub; }
                set
                {
                    if (value != isSendtoHub)
                    {
                        isSendtoHub = value;
                        NotifyPropertyChanged("IsSendToHub");
                    }
                }
            }

            public string SendFilePathName
            {
                get { return sendPathFileName; }

                set
                {
                    // Compared as text, so re-assigning the same path raises nothing.
                    if (value != sendPathFileName)
                    {
                        sendPathFileName = value;
                        NotifyPropertyChanged("SendFilePathName");
                    }
                }
            }


            // Notify changes in property - Call this function everytimes property gets changed
            private void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        public class ViewListTabsDataModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Connection text and image source string for the hub view; both start null, and the
            /// first non-null assignment of each raises PropertyChanged.
            /// </summary>
            private string str_HubViewConnectInfo;
            private string str_HubViewConnectImageSrc;

            public string HubViewConnectInfo
            {
                get { return str_HubViewConnectInfo; }
                set
                {
                    if (value != str_HubViewConnectInfo)
                    {
                        str_HubViewConnectInfo = value;
                        NotifyPropertyChanged("HubViewConnectInfo");
                    }
                }
            }

            public string HubViewConnectImageSrc
            {
                get { return str_HubViewConnectImageSrc; }
                set
                {
                    if (value != str_HubViewConnectImageSrc)
                    {
                        str_HubViewConnectImageSrc = value;
                        NotifyPropertyChanged("HubViewConnectImageSrc");
                    }
                }
            }

            // Notify changes in property - Call this function everytimes property gets changed
            private void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        // Define property that implements INotifyPropertyChanged to bind to list box
        public class HubListViewItem : INotifyPropertyChanged
        {
            /// <summary>
            /// One row of the hub list; child rows can hang under it through Children, so items
            /// form a tree.
            /// </summary>
            private string antennaModelName;
            private string atennaModelToolTipInfo;
            /// <summary>
            /// Both start at their defaults, false and STATE_NONE, so a fresh item reports not
            /// present and unconfigured.
            /// </summary>
            private bool isDevicePresent = false;
            private STATE_ANTCONFIG antennaConfiguredState = STATE_ANTCONFIG.STATE_NONE;

            private string antennaInfo;
            private bool isDeviceInfoAvailable = false;

            /// <summary>
            /// Starts null, so an item has no child collection until Children is assigned.
            /// </summary>
            private ObservableCollection<HubListViewItem> deviceInfoList;

            /// <summary>
            /// A public field set by callers; as a field it raises no PropertyChanged.
            /// </summary>
            public bool isFirstLevelItem = false;

            public string AntennaModelName
            {
                get { return antennaModelName; }
                set
                {
                    if (value != antennaModelName)
                    {
                        antennaModelName = value;
                        NotifyPropertyChanged("AntennaModelName");
                    }
                }
            }

            public string AntennaModelName_ToolTipInfo
            {
                get { return atennaModelToolTipInfo; }
                set
                {
                    // Tooltip text is stored apart from AntennaModelName, so either can change
                    // without raising the other's notification.
                    if (value!= atennaModelToolTipInfo)
                    {
                        atennaModelToolTipInfo = value;
                    
                        NotifyPropertyChanged("AntennaModelName_ToolTipInfo");
                    }
                }
            }

            public string AntennaInfo
            {
                get { return antennaInfo; }
                set
                {
                    if (value != antennaInfo)
                    {
                        antennaInfo = value;
                        NotifyPropertyChanged("AntennaInfo");
                    }
                }
            }

            public bool IsAntennaPresent
            {
                get { return isDevicePresent; }
                set
                {
                    if (value != isDevicePresent)
                    {
                        isDevicePresent = value;
                        NotifyPropertyChanged("IsAntennaPresent");
                    }
                }
            }

            public STATE_ANTCONFIG AntennaConfiguredState
            {
                get { return antennaConfiguredState; }
                set
                {
                    if (value != antennaConfiguredState)
                    {
                        antennaConfiguredState = value;
                        NotifyPropertyChanged("AntennaConfiguredState");
                    }
                }
            }

            
            /// <summary>
            /// A byte field starting at 0; as a field it raises no PropertyChanged.
            /// </summary>
            public byte AntennaModelArrayIDWeight = 0;

  
            public bool IsDeviceInfoAvailable 
            {
                get { return isDeviceInfoAvailable; }
                set
                {
                    if (value != isDeviceInfoAvailable)
                    {
                        isDeviceInfoAvailable = value;
                        NotifyPropertyChanged("IsDeviceInfoAvailable");
                    }
                }
            }

            public ObservableCollection<HubListViewItem> Children
            {
                get { return deviceInfoList; }
                set
                {
                    // Compared by reference, so assigning a new collection raises Children even if
                    // it holds the same items, while adding to the current ObservableCollection
                    // raises nothing here because that collection reports its own changes.
                    if (value != deviceInfoList)
                    {
                        deviceInfoList = value;
                        NotifyPropertyChanged("Children");
                    }
                }
            }

            /// <summary>
            /// Plain auto-property, so the attached configuration changes without notification.
            /// </summary>
            public AntennaSharingHub_ConfigData ConfigData { get; set; }
            

            // Notify changes in property - Call this function everytimes property gets changed
            private void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        public class ConnectHubStatusItem : INotifyPropertyChanged
        {
             /// <summary>
             /// Starts false, so a fresh item reports not connected until it is set.
             /// </summary>
             private bool _isConnectToHub;

            /// <summary>
            /// To Bind Connect/Disconnect Hub
            /// </summary>
            public bool IsConnectedToHub
            {
                get { return _isConnectToHub; }
                set
                {
                    // Raises only on a real change, so repeated sets of the same value cause no
                    // update.
                    if (value != _isConnectToHub)
                    {
                        _isConnectToHub = value;
                        NotifyPropertyChanged("IsConnectedToHub");
                    }
                }
            }

            // Notify changes in property - Call this function everytimes property gets changed
            private void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged( this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;

        }

        public class HubStatusReportItem : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing text for the status title; it starts null until first set.
            /// </summary>
            private string _StatusText;


            /// <summary>
            /// To Bind Hub Report 
            /// </summary>
            public string StatusComponentTitleText
            {
                get { return _StatusText; }
                set
                {
                    if (value != _StatusText)
                    {
                        _StatusText = value;
                        NotifyPropertyChanged("StatusComponentTitleText");
                    }
                }
            }

            // Notify changes in property - Call this function everytimes property gets changed
            private void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;

        }


       
        public class LoadingUC_TextUpdateItem : INotifyPropertyChanged
        {
            /// <summary>
            /// Starts null; each different new text raises PropertyChanged, so setting the same
            /// message twice in a row raises it only once.
            /// </summary>
            private string _LoadingWaitText;

            /// <summary>
            /// To Bind Loading Wait Text
            /// </summary>
            public string LoadingWaitUC_UpdateText
            {
                get { return _LoadingWaitText; }
                set
                {
                    if (value != _LoadingWaitText)
                    {
                        _LoadingWaitText = value;
                        NotifyPropertyChanged("LoadingWaitUC_UpdateText");
                    }
                }
            }

            // Notify changes in property - Call this function everytimes property gets changed
            private void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;

        }


    }

}
