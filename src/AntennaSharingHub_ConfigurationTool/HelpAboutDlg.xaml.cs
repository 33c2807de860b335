/*
 * Fills the About window with the assembly version and the time its file was last written, and
 * opens the legal notices in a modal viewer when the Legal information link is clicked. The
 * notices come from an embedded resource rather than from a file. The close button, or Esc through
 * IsCancel in the XAML, closes the window.
 */
using System;
using System.Windows;
using System.Reflection;
using System.IO;

namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Interaction logic for HelpAboutDlg.xaml
    /// </summary>
    public partial class HelpAboutDlg : Window
    {
        private const string commRETDocument = "https://documents.example/Document?mediaID={00000000-0000-0000-0000-000000000000}&isVersionUrl=false"; // link to document
        private const string GarletraLegalInfoFile = "LegalNotices.html";
        private const string coplLicenseFile = "CPOL.htm";

        public HelpAboutDlg()
        {
            // Instantiate the XAML representation of this window
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting Text clears any inlines from an earlier load, so the Inlines.Add calls below
            // never append a second label and value.
            txtVersion.Text = string.Empty;
            txtBuild.Text = string.Empty;

            // set the version and build dates
            txtVersion.Inlines.Add("Version: ");

            // get the version information
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            string verStr = String.Format("{0}.{1}", ver.Major, ver.Minor);
            txtVersion.Inlines.Add(new System.Windows.Documents.Run(verStr){ FontWeight = FontWeights.Bold });

            // get the build information
            txtBuild.Inlines.Add("Build Info: ");
            // The build time is the running assembly file's last write time in local time, not a
            // value stored inside the assembly.
            DateTime dt = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);
            // The hh and tt specifiers give a 12-hour clock, so a write at 14:05 shows as 02:05
            // PM.
            txtBuild.Inlines.Add(new System.Windows.Documents.Run(dt.ToString("MM/dd/yyyy hh:mm tt")) { FontWeight = FontWeights.Bold });
        }

        private void ShowAppInfoCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();  // close window
        }

        private void CompanyURL_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;

            // Both sides are lowered, so the match against the hyperlink's NavigateUri ignores
            // case, and any other URI does nothing.
            if (e.Uri.ToString().ToLower() == "https://legalinfo.com/".ToLower())
            {
                // A null or empty resource skips the viewer, and the click then has no visible
                // effect.
                if (!String.IsNullOrEmpty(AntennaSharingHub_ConfigurationTool.Properties.Resources.LegalNotices))
                {
                    ASHConfigTool_ContentViewerWindow win = new ASHConfigTool_ContentViewerWindow();
                    win.htmlContentsStr = AntennaSharingHub_ConfigurationTool.Properties.Resources.LegalNotices;
                    win.Title = "GarleTra Legal information";
                    win.Owner = this;
                    win.ShowDialog();
                }
            }
        }
        
        private void OpenSourceLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
        }
    }
}
