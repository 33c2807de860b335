using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using AntennaSharingHub_ConfigurationTool;
using NORROTIAAntennSharingConfigurationFileHandler;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// Finding a model's antenna configuration file, the preferences kept as .NET user settings, the COM port list.
    /// Under Mono neither the ini reads (kernel32 GetPrivateProfile*) nor NordeVan's configuration file class
    /// (WPF-typed fields) load, so AntennaModelBandData.LoadBandDataFromFile is only tested for a missing file.
    /// </summary>
    public class DataFilesTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "ash_acf_" + Guid.NewGuid().ToString("N"));

        public DataFilesTests()
        {
            Directory.CreateDirectory(folder);
            foreach (string name in new[] { "ANT-M1.ngcr2", "ANT-M2.txt", "imported_bands.bin", "ANT-M3.INI" })
                File.WriteAllText(Path.Combine(folder, name), "[header]\r\nmodel=X\r\n");
        }

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void ModelFileIsFoundByItsNameAmongTheConfigurationFileTypes()
        {
            Assert.Equal(Path.Combine(folder, "ANT-M1.ngcr2"), AntennConfigDataFileHandler.GetDataFileNameForAntennaModel(folder, "ANT-M1"));
            Assert.Equal(Path.Combine(folder, "ANT-M3.INI"), AntennConfigDataFileHandler.GetDataFileNameForAntennaModel(folder, "ant-m3"));
            Assert.Equal(string.Empty, AntennConfigDataFileHandler.GetDataFileNameForAntennaModel(folder, "ANT-M2"));
            Assert.Equal(string.Empty, AntennConfigDataFileHandler.GetDataFileNameForAntennaModel(Path.Combine(folder, "none"), "ANT-M1"));
        }

        [Fact]
        public void ModelFileImportedUnderAnotherNameIsFoundThroughTheFilesView()
        {
            var filesView = new List<AntennaSharingHub_ConfigData>
            {
                new AntennaSharingHub_ConfigData { AntennaModelName = "ANT-M9", AntennaModelFileName = "gone.ngcr2" },
                new AntennaSharingHub_ConfigData { AntennaModelName = "ANT-M9", AntennaModelFileName = "imported_bands.bin" },
            };

            Assert.Equal(Path.Combine(folder, "imported_bands.bin"), AntennConfigDataFileHandler.GetDataFileNameForAntennaModel(filesView, folder, "ANT-M9"));
            Assert.Equal(string.Empty, AntennConfigDataFileHandler.GetDataFileNameForAntennaModel(filesView, folder, "ANT-M1"));
            Assert.Null(AntennaModelBandData.LoadBandDataFromFile(Path.Combine(folder, "gone.ngcr2")));
        }

        [Fact]
        public void PreferencesAreSavedAndReadBack()
        {
            var saved = new ASHConfigTool_Configuration();
            saved.Initialize();
            saved.connect_COMPortName = "COM7";
            saved.IsAllowReadOnlyRETs = true;
            saved.PDF_Setting_AddHeader = false;
            saved.PDF_Setting_PageOrient = "Landscape";
            saved.PDF_Setting_TopMargin = 25;
            saved.Save();

            var read = new ASHConfigTool_Configuration();
            read.Initialize();
            Assert.Equal("COM7", read.connect_COMPortName);
            Assert.True(read.IsAllowReadOnlyRETs);
            Assert.False(read.IsAllowConfigMultiAISG);
            Assert.False(read.PDF_Setting_AddHeader);
            Assert.True(read.PDF_Setting_AddFooter);
            Assert.Equal("Landscape", read.PDF_Setting_PageOrient);
            Assert.Equal(25, read.PDF_Setting_TopMargin);
            Assert.Equal(10, read.PDF_Setting_LeftMargin);

            read.Reset();
        }

        [Fact]
        public void ComPortsWithoutSetupApiAreThePortNamesAndAMissingPortCannotOpen()
        {
            Assert.Equal(SerialPort.GetPortNames().Distinct().OrderBy(x => x), Win32DeviceMgmt.GetAllCOMPorts().Select(x => x.name).OrderBy(x => x));
            Assert.False(ASHConfigTool_CommPort.IsCOMPortCanOpen(string.Empty));
            Assert.False(ASHConfigTool_CommPort.IsCOMPortCanOpen("/dev/ash-no-such-port"));
        }
    }
}
