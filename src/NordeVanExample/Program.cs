using System;
using System.IO;
using NordeVan;

namespace NordeVanExample
{
    /// <summary>
    /// Loads an antenna configuration file (ini/ngcr), validates it and writes the .bin beside it,
    /// or one {PN}.bin per PN in the working directory when the [control] pn and ret map say so.
    /// Windows only: the ini is read through kernel32, and validation needs ACF.dat (the list of
    /// supported models) in the working directory.
    /// </summary>
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            try
            {
                return Run(args.Length > 0 ? args[0] : "sample.ini");
            }
            catch (Exception ex)
            {
                // e.g. a missing file, or no ACF.dat for the model check
                Console.WriteLine("Error: {0}", ex.Message);
                return 1;
            }
        }

        static int Run(string configFile)
        {
            NORROTIAAntennaConfigurationFileClass config = new NORROTIAAntennaConfigurationFileClass();
            config.NGCRDataFileName = configFile;
            config.LoadNGCR2SData();
            Console.WriteLine("Loaded {0}: model {1}, {2} band(s)", config.NGCRDataFileName, config.ngcrHeaderData.AntennaModel, config.ngcrNumBands);

            string error;
            if (!config.ValidateLoadedConfigData(out error))
            {
                Console.WriteLine("Not valid: {0}", error);
                return 1;
            }

            if (config.SaveToBinaryFileOnPNRetmapValues())
            {
                Console.WriteLine("Wrote one .bin per PN: {0}", config.ngcrControlData.PN_Str);
            }
            else
            {
                string binFile = Path.ChangeExtension(config.NGCRDataFileName, ".bin");
                config.SaveToBinaryFile(binFile);
                Console.WriteLine("Wrote {0}", binFile);
            }
            return 0;
        }
    }
}
