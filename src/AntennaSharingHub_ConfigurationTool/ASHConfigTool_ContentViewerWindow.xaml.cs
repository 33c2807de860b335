/*
 * Shows an HTML string (e.g. the legal notices) in a browser control; set htmlContentsStr before
 * ShowDialog.
 */
using System.Windows;

namespace AntennaSharingHub_ConfigurationTool
{
    public partial class ASHConfigTool_ContentViewerWindow : Window
    {
        public string htmlContentsStr { get; set; }

        public ASHConfigTool_ContentViewerWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            contentWebBrowser.NavigateToString(htmlContentsStr ?? string.Empty);
        }
    }
}
