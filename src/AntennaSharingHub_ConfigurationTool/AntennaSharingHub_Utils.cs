/*
 * Start-up helpers: whether the tool runs elevated, relaunching it elevated, the folder rights of
 * a user account, and the exception log (ASHConfigTool.log in the user's local application data
 * folder, AntennaSharingHub_ConfigurationTool).
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;

namespace AntennaSharingHub_Utils
{
    public static class CurrentUserSecurity
    {
        /// <summary>The rights the tool needs in its data folders: create, write and delete files.</summary>
        private const FileSystemRights REQUIRED_FOLDER_RIGHTS = FileSystemRights.Modify;

        public static bool IsRunasAdministrator()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Starts this program again with administrator rights, the same arguments and working
        /// directory. When the user refuses the elevation a message with the given title says so.
        /// </summary>
        public static void RunProcessAsAdminElevated(string args, string title)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName)
            {
                Arguments = args,
                WorkingDirectory = Directory.GetCurrentDirectory(),
                UseShellExecute = true,
                Verb = "runas"
            };
            try
            {
                Process.Start(startInfo);
            }
            catch (Win32Exception)
            {
                MessageBox.Show("The application needs administrator rights to create its folders and could not be started with them.",
                                title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>Whether the account is allowed to create, write and delete files in the folder.</summary>
        public static bool CheckFolderPermissionForUser(DirectoryInfo dirInfo, string accountName)
        {
            SecurityIdentifier accountSid = (SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier));
            AuthorizationRuleCollection rules = dirInfo.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));

            FileSystemRights allowedRights = 0;
            foreach (FileSystemAccessRule rule in rules)
            {
                // A rule only for the folder's children does not give rights in the folder itself
                if (!rule.IdentityReference.Equals(accountSid) || (rule.PropagationFlags & PropagationFlags.InheritOnly) != 0)
                    continue;

                if (rule.AccessControlType == AccessControlType.Deny && (rule.FileSystemRights & REQUIRED_FOLDER_RIGHTS) != 0)
                    return false;
                if (rule.AccessControlType == AccessControlType.Allow)
                    allowedRights |= rule.FileSystemRights;
            }
            return (allowedRights & REQUIRED_FOLDER_RIGHTS) == REQUIRED_FOLDER_RIGHTS;
        }

        /// <summary>Gives the account those rights on the folder, inherited by its files and subfolders.</summary>
        public static void SetFolderPermission(DirectoryInfo dirInfo, string accountName)
        {
            DirectorySecurity dirSecurity = dirInfo.GetAccessControl();
            dirSecurity.AddAccessRule(new FileSystemAccessRule(accountName, REQUIRED_FOLDER_RIGHTS,
                                                               InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                               PropagationFlags.None, AccessControlType.Allow));
            dirInfo.SetAccessControl(dirSecurity);
        }
    }

    public static class GeneralUtility
    {
        public static string LogFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "AntennaSharingHub_ConfigurationTool", "ASHConfigTool.log");
            }
        }

        /// <summary>Appends the time, the text and the exception to the log; a log that cannot be written is left alone.</summary>
        public static void WriteToLogExceptionInfo(string infoText, Exception ex)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                File.AppendAllText(LogFilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}{3}{2}{2}", DateTime.Now, infoText, Environment.NewLine, ex));
            }
            catch (Exception)
            {
                // Called while the application fails: there is nowhere else to report it
            }
        }
    }
}
