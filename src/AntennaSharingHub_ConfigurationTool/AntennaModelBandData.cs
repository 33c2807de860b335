/*
 * The RET bands of an antenna model, read through NordeVan from the model's antenna configuration
 * file: text (.ngcr2/.ngcr/.ini/.def) or binary (.bin). NordeVan has no reader for .ngcr2e files, so
 * they give no band data.
 */
using System;
using System.IO;
using System.Linq;
using NordeVan;

namespace AntennaSharingHub_ConfigurationTool
{
    public class AntennaModelBandData
    {
        public string array_id { get; set; } = string.Empty;
        /// <summary>Lowest and highest frequency of the band in MHz.</summary>
        public int low_Freq { get; set; }
        public int high_Freq { get; set; }
        /// <summary>The RET sits behind an antenna connector other than the first, i.e. on an extended antenna module.</summary>
        public bool RET_extended { get; set; }

        /// <summary>
        /// Returns the bands of the file in RET order, or null when there is no file, no reader for it, or NordeVan rejects it.
        /// Text files are read relative to the working directory (NordeVan prepends it), as
        /// AntennConfigDataFileHandler.GetDataFileNameForAntennaModel gives them.
        /// </summary>
        public static AntennaModelBandData[] LoadBandDataFromFile(string acfFileName)
        {
            if (string.IsNullOrEmpty(acfFileName) || !File.Exists(acfFileName))
                return null;

            NORROTIAAntennaConfigurationFileClass acfFile = new NORROTIAAntennaConfigurationFileClass();
            acfFile.NGCRDataFileName = acfFileName;

            string extension = Path.GetExtension(acfFileName).ToLower();
            try
            {
                if (extension == ".bin")
                    acfFile.Load_ACFBinData();
                else if (extension == ".ngcr2e")
                    return null;
                else
                    acfFile.LoadNGCR2SData();
            }
            catch (Exception)
            {
                return null; // NordeVan throws for a file it cannot read (size, CRC, format)
            }

            return acfFile.ngcrBandData.Select(band => new AntennaModelBandData()
            {
                array_id = band.ArrayID ?? string.Empty,
                low_Freq = band.LowFreq ?? 0,
                high_Freq = band.HighFreq ?? 0,
                RET_extended = (band.ConnNum ?? 0) > 1
            }).ToArray();
        }
    }
}
