/*
 * Holds the ObservableCollection of HubListViewItem entries that a list view binds to, and the
 * constructor creates it empty. This class raises no change events, so replacing the collection
 * through the setter does not notify bound views.
 */
using System.Collections.ObjectModel;

namespace AntennaSharingHub_ConfigurationTool
{
    public class HubViewDataModel
    {
        private ObservableCollection<UIBindData.HubListViewItem> hubViewDataSourceList = null;
        
        public HubViewDataModel()
        {
            hubViewDataSourceList = new ObservableCollection<UIBindData.HubListViewItem>();
        }

        // HubViewDatasource bind to ListView item
        public ObservableCollection<UIBindData.HubListViewItem> HubViewDataSourceList
        {
            get
            {
                return hubViewDataSourceList;
            }
            set
            {
                hubViewDataSourceList = value;
            }
        }

    }

}
