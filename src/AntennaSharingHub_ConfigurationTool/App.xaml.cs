/*
 * Handles application startup and fatal errors. Startup refuses a second instance, then makes sure
 * the hub config, antenna config and report folders exist under the current working directory.
 * When folders are missing and the process is not elevated, it starts an elevated copy through
 * CurrentUserSecurity and exits with code 1. The hub config and report folders are then checked
 * and given permissions for Everyone and BUILTIN\Users before ASHConfigTool_Window opens. Exit
 * code 2 marks a failure.
 */
using AntennaSharingHub_Utils;
using NORROTIAAntennSharingConfigurationFileHandler;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created once at startup and shared as a static, so it stays null until
        /// Application_Startup gets past the instance check.
        /// </summary>
        public static ASHConfigTool_Configuration toolConfiguration { get; set; } = null;

        // Called application startup
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Runs before anything else, so a second copy exits without touching folders or
            // permissions.
            if (CheckForCurrentAppAlreadyRunning())
            {
                MessageBox.Show($"ASHConfigTool_Configuration is already running on this computer!",
                                "Application Startup", MessageBoxButton.OK, MessageBoxImage.Hand);
                Application.Current.Shutdown();
                return;
            }

            // The arguments are joined with spaces so they can be passed on to an elevated
            // relaunch.
            string argsStr = string.Join(" ", e.Args);
            bool isFolderExistOrCreated = true;
            // Create the app configuration 
            toolConfiguration = new ASHConfigTool_Configuration();

            // Chcek for the existance of the folders required
            DirectoryInfo hubConfigDataFolder = new DirectoryInfo(String.Format("{0}\\{1}", Directory.GetCurrentDirectory(), ASHConfigTool_Helper.ASH_CONFIG_DATA_FOLDER));
            // All folders are resolved against the current working directory, not the executable's
            // folder.
            DirectoryInfo AntennaConfigDataFolder = new DirectoryInfo(String.Format("{0}\\{1}", Directory.GetCurrentDirectory(), AntennConfigDataFileHandler.ACF_FOLDER_NAME));
            DirectoryInfo reportFolder = new DirectoryInfo(String.Format("{0}\\{1}", Directory.GetCurrentDirectory(), ASHConfigTool_Helper.ASH_REPORT_FILE_FOLDER));
            if(!hubConfigDataFolder.Exists || !AntennaConfigDataFolder.Exists || !reportFolder.Exists)
            {
                // If system does not have valid privileges, start application as administrator
                if(!CurrentUserSecurity.IsRunasAdministrator())
                {
                    // Creating the folders needs admin rights, so a non-admin process starts an
                    // elevated copy with the same arguments and exits with code 1.
                    CurrentUserSecurity.RunProcessAsAdminElevated(argsStr, "Antenna Sharing Hub Config Tool");
                    // For now shuts down the app and starts with administration privileges
                    Shutdown(1);
                    return;
                }
                else
                {
                    // Any exception while creating a folder clears isFolderExistOrCreated, which
                    // ends startup with exit code 2 below.
                    try
                    {
                        if (!hubConfigDataFolder.Exists && CurrentUserSecurity.IsRunasAdministrator())
                        {
                            hubConfigDataFolder.Create();
                            // DirectoryInfo caches Exists, and Refresh lets the check below see
                            // the new folder. The antenna config folder is not refreshed, and it
                            // is not checked again afterwards.
                            hubConfigDataFolder.Refresh();
                        }
                        if (!AntennaConfigDataFolder.Exists && CurrentUserSecurity.IsRunasAdministrator())
                        {
                            AntennaConfigDataFolder.Create();
                        }
                        if (!reportFolder.Exists && CurrentUserSecurity.IsRunasAdministrator())
                        {
                            reportFolder.Create();
                            reportFolder.Refresh();
                        }
                    }
                    catch (Exception)
                    {
                        isFolderExistOrCreated= false;
                    }
                }
            }

            // Only the hub config and report folders are checked for permissions, and this check
            // may itself relaunch the tool elevated.
            if (hubConfigDataFolder.Exists || reportFolder.Exists)
            {
                // Add the folder paths to the validate list which need privileges for the app
                List<DirectoryInfo> validateFolderLists = new List<DirectoryInfo>();
                if(hubConfigDataFolder.Exists)
                    validateFolderLists.Add(hubConfigDataFolder);
                if (reportFolder.Exists)
                    validateFolderLists.Add(reportFolder);

                // An elevated copy was started and this one is shutting down
                if(validateFolderLists.Count> 0 && CheckPrivilegesAssignForFolders(validateFolderLists, argsStr) && !CurrentUserSecurity.IsRunasAdministrator())
                    return;
            }

            // Created/Configured application starts 
            if (isFolderExistOrCreated)
            {
                ASHConfigTool_Window ashCTWin = new ASHConfigTool_Window();
                ashCTWin.Show();
            }
            else
            {
                // Folders could not be created, shut down the app
                Shutdown(2);
            }
        }

        // Called when any application exception is encountered
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Shows the message first, then logs the exception, then requests shutdown with code
            // 2.
            Exception ex = e.Exception;
            MessageBox.Show("Application has encountered a fatal error and cannot continue.\nContact the Garletra Technical Support.",
                            "Antenna Share Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
            GeneralUtility.WriteToLogExceptionInfo("General Exception ", ex);
            // Exit the App with failure code
            Shutdown(2);
            // Marking the exception as handled stops WPF's default handling, so the process ends
            // through Shutdown rather than through the unhandled exception.
            e.Handled = true;
        }

        /// <summary>
        /// Method to check for the another instance of the application in the system.
        /// Will only run single instance of the app.
        /// </summary>
        /// <returns></returns>
        private bool CheckForCurrentAppAlreadyRunning()
        {
            // Counts processes that share this process's name; more than one means another copy
            // besides this one is running. It checks up to six times, 250 ms apart, so a copy that
            // is still shutting down gets about 1.5 s to exit before this one reports it as
            // running.
            bool isAppRunnning = false;
            System.Diagnostics.Process currProcess = System.Diagnostics.Process.GetCurrentProcess();
            // Get the count multiple times, the time taken to shutdown the app completely might take some time. so we delay and loop
            for (int i = 0; i < 0x6; i++)
            {
                if (System.Diagnostics.Process.GetProcessesByName(currProcess.ProcessName).Length > 1)
                {
                    isAppRunnning = true;
                }
                else
                {
                    isAppRunnning = false;
                    break;
                }
                // Tweaked the sleep to every 250 ms
                Thread.Sleep(0xfa); 
            }
            
            return isAppRunnning;
        }

        /// <summary>
        /// Method to check if the current user is administrator or not, If not adminstrator, will 
        /// elevates the process for administration privileges for the folders. If user is adminstrator already
        /// checks for the privileges of the folders and sets explicit privileges 
        /// </summary>
        /// <param name="directInfoList"></param>
        /// <param name="argsStr"></param>
        /// <returns></returns>
        private bool CheckPrivilegesAssignForFolders(List<DirectoryInfo> directInfoList, string argsStr)
        {
            // Returns true when it started an elevated copy or set permissions. Each folder must
            // grant both Everyone and BUILTIN\Users. A non-admin process stops at the first folder
            // missing either one and relaunches elevated, while an admin process sets both on
            // every such folder.
            bool isNeedPermission = false;
            if (directInfoList == null || (directInfoList != null && directInfoList.Count == 0))
                return isNeedPermission;

            foreach (DirectoryInfo dirInfo in directInfoList)
            {
                // Check if the folder has the required write permission
                bool evryOneRights = CurrentUserSecurity.CheckFolderPermissionForUser(dirInfo, @"Everyone");
                bool builtInUserRight = CurrentUserSecurity.CheckFolderPermissionForUser(dirInfo, @"BUILTIN\Users");
                // If current user is not administrator, elevate to the administrator - as access is required
                if (!CurrentUserSecurity.IsRunasAdministrator())
                {
                    if (!evryOneRights || !builtInUserRight)
                    {
                        CurrentUserSecurity.RunProcessAsAdminElevated(argsStr, "Antenna Sharing Hub Config Tool");
                        Shutdown(1);
                        isNeedPermission = true;
                        break;
                    }
                }
                else
                {
                    // If the user is administrator
                    if (!evryOneRights || !builtInUserRight)
                    {
                        // Assign write privileges
                        if (CurrentUserSecurity.IsRunasAdministrator())
                        {
                            CurrentUserSecurity.SetFolderPermission(dirInfo, @"Everyone");
                            CurrentUserSecurity.SetFolderPermission(dirInfo, @"BUILTIN\Users");
                            isNeedPermission = true;
                        }
                    }
                }
            }
            return isNeedPermission;
        }
    }
}
