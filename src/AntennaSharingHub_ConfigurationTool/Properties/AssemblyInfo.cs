using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

[assembly: AssemblyTitle("Antenna Sharing Hub - Configuration Tool")]
[assembly: AssemblyProduct("AntennaSharingHub_ConfigurationTool")]
[assembly: ComVisible(false)]
// Generic styles (TreeListView) are in Themes/Generic.xaml of this assembly
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
