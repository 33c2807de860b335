namespace AntennaSharingHub_ConfigurationTool.Properties {
    /// <summary>
    ///   A strongly-typed resource class for Resources.resx.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("AntennaSharingHub_ConfigurationTool.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   The XSLT that turns the report XML into the HTML report (Resources\ASH_ReportTransform1.xslt).
        /// </summary>
        internal static string ASH_ReportTransform1 {
            get {
                return ResourceManager.GetString("ASH_ReportTransform1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The HiQPdf licence key: none is held (empty).
        /// </summary>
        internal static string iHQPDF_SerialKey {
            get {
                return ResourceManager.GetString("iHQPDF_SerialKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The legal notices page (Resources\LegalNotices.html).
        /// </summary>
        internal static string LegalNotices {
            get {
                return ResourceManager.GetString("LegalNotices", resourceCulture);
            }
        }
    }
}
