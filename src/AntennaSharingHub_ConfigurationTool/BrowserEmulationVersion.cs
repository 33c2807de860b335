/*
 * Lists Internet Explorer browser emulation modes as plain numbers, with Default = 0 for the
 * host's own behaviour.
 */
using Microsoft.Win32;
namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Written in hex, the values are the decimal codes 7000, 8000, 8888, 9000, 9999, 10000, 10001,
    /// 11000 and 11001, in member order. Each Standards or Edge member is the plain version's code
    /// plus a small offset, for example 11000 and 11001. Since the number itself selects the mode,
    /// members must keep these exact values. As with any C# enum, a number that is not listed still
    /// casts to this type without error, so a value read back into this type may match no member.
    /// </summary>
    public enum BrowserEmulationVersion
    {
        /// <summary>
        /// The default behavior as defined by Microsoft for the host operating system.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Internet Explorer 7. Indicates the webpage is rendered in Quirks mode. Equivalent to an X-UA-Compatible Meta Tag (http://msdn.microsoft.com/en-us/library/cc817574.aspx#Anchor_0) value of IE=7.
        /// </summary>
        Version7 = 0x1B58,
        /// <summary>
        /// Indicates the webpage is rendered using the Internet Explorer 8 document mode but with Quirks mode. See Defining Document Compatibility (http://msdn.microsoft.com/en-us/library/ee330730.aspx#browser_emulation) for more information.
        /// </summary>
        Version8 = 0x1F40,
        /// <summary>
        /// Indicates the webpage is rendered using the Internet Explorer 8 mode of the most recent version of Internet Explorer that is installed on the system. For more information, see Defining Document Compatibility (http://msdn.microsoft.com/en-us/library/ee330730.aspx#browser_emulation).
        /// </summary>
        Version8Standards = 0x22B8,
        /// <summary>
        /// Internet Explorer 9. Webpages are displayed in IE9 Standards mode, regardless of the !DOCTYPE directive.
        /// </summary>
        Version9 = 0x2328,
        /// <summary>
        /// Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode.
        /// </summary>
        Version9Standards = 0x270F,
        /// <summary>
        /// Internet Explorer 10. Webpages are displayed in IE10 Standards mode, regardless of the !DOCTYPE directive.
        /// </summary>
        Version10 = 0x2710,
        /// <summary>
        /// Internet Explorer 10. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 mode.
        /// </summary>
        Version10Standards = 0x2711,
        /// <summary>
        /// Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE11 mode.
        /// </summary>
        Version11 = 0x2AF8,
        /// <summary>
        /// Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE11 Edge mode.
        /// </summary>
        Version11Edge = 0x2AF9,
    };
}
