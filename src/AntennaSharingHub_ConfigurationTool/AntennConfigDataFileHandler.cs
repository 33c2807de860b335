/*
 * Finds and reads the antenna configuration files (ACF) kept in the ACF folder under the working
 * directory. The text files are ini files read through NordeVan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AntennaSharingHub_ConfigurationTool;
using NordeVan;

namespace NORROTIAAntennSharingConfigurationFileHandler
{
    public class AntennConfigDataFileHandler
    {
        public static readonly string ACF_FOLDER_NAME = "AntennaConfigurationFiles";

        /// <summary>The file types the Files view lists.</summary>
        private static readonly string[] ACF_FILE_EXTENSIONS = { ".ngcr2", ".ngcr", ".def", ".ini", ".ngcr2e", ".bin" };

        /// <summary>Reads one key of an ini section; the result has the type of defaultVal (int, string or float).</summary>
        public static object LoadAntConfigDataFromFile(string sectionStr, string keyStr, object defaultVal, string filePath)
        {
            return NGCRFileHandle.LoadNGCRDataFromFile(sectionStr, keyStr, defaultVal, Path.GetFullPath(filePath));
        }

        /// <summary>
        /// Returns the path (folder + file name) of the antenna configuration file named after the
        /// model, or an empty string when the folder holds none.
        /// </summary>
        public static string GetDataFileNameForAntennaModel(string folderName, string antennaModelName)
        {
            if (string.IsNullOrEmpty(antennaModelName) || !Directory.Exists(folderName))
                return string.Empty;

            string fileName = Directory.EnumerateFiles(folderName)
                .Select(Path.GetFileName)
                .FirstOrDefault(x => ACF_FILE_EXTENSIONS.Contains(Path.GetExtension(x).ToLower()) &&
                                     string.Equals(Path.GetFileNameWithoutExtension(x), antennaModelName, StringComparison.OrdinalIgnoreCase));

            return (fileName == null) ? string.Empty : Path.Combine(folderName, fileName);
        }

        /// <summary>
        /// Returns the path of the file that the Files view lists for the model (its model name read
        /// from inside the file), or an empty string when none is listed or the file is gone.
        /// </summary>
        public static string GetDataFileNameForAntennaModel(List<AntennaSharingHub_ConfigData> listFilesViewData, string folderName, string antennaModelName)
        {
            if (listFilesViewData == null || string.IsNullOrEmpty(antennaModelName))
                return string.Empty;

            foreach (AntennaSharingHub_ConfigData fileData in listFilesViewData.Where(x => x != null && x.AntennaModelName == antennaModelName))
            {
                if (string.IsNullOrEmpty(fileData.AntennaModelFileName))
                    continue;

                string filePath = Path.Combine(folderName, fileData.AntennaModelFileName);
                if (File.Exists(filePath))
                    return filePath;
            }
            return string.Empty;
        }
    }
}
