using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CalvaVo.FieldSoftware.Orion
{
    public enum BootloaderFileType
    {
        Applications,
        Firmware
    }

    /// <summary>
    /// One image of the firmware package: its data and its properties (MajorVersion,
    /// MinorVersion, ProductCode, ByteCount, Password, RawVersion, CheckSum, DataBlocksize,
    /// HardwareType, FirmwareVersion, Revision, Type, EndpointType).
    /// </summary>
    public class BootloaderFile
    {
        private readonly IDictionary<string, string> properties;
        private readonly string dataPath;

        public BootloaderFile(IDictionary<string, string> properties, string dataPath)
        {
            this.properties = properties;
            this.dataPath = dataPath;
        }

        public BootloaderFileType Type
        {
            get { return Get<BootloaderFileType>("Type"); }
        }

        public int Revision
        {
            get { return Get<int>("Revision"); }
        }

        public Stream Data
        {
            get { return File.OpenRead(dataPath); }
        }

        public T Get<T>(string key)
        {
            string value;
            if (!properties.TryGetValue(key, out value))
                return default(T);
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }
    }

    /// <summary>
    /// The firmware package: the folder "Firmware" beside the program (its base directory), one image per "*.bin" file
    /// with its properties as "Key=Value" lines in the ".txt" file of the same name.
    /// </summary>
    public class BootloaderFileLoader
    {
        public IEnumerable<BootloaderFile> LoadPackage()
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Firmware");
            if (!Directory.Exists(folder))
                return new BootloaderFile[0];
            return Directory.GetFiles(folder, "*.txt")
                .Where(item => File.Exists(Path.ChangeExtension(item, ".bin")))
                .Select(item => new BootloaderFile(File.ReadAllLines(item).Where(line => line.Contains("="))
                    .ToDictionary(line => line.Substring(0, line.IndexOf('=')).Trim(), line => line.Substring(line.IndexOf('=') + 1).Trim()), Path.ChangeExtension(item, ".bin")))
                .ToList();
        }

        /// <summary>
        /// The newest ORION ME firmware for the endpoint's type and firmware family.
        /// </summary>
        public BootloaderFile DetermineUpdate(Status status, FirmwareVersion version)
        {
            return LoadPackage().Where(item => item.Type == BootloaderFileType.Firmware && item.Get<EndpointType>("EndpointType") == status.EndpointType && item.Get<byte>("MajorVersion") == version.Major)
                .OrderByDescending(item => item.Get<byte>("MinorVersion")).FirstOrDefault();
        }

        /// <summary>
        /// The newest firmware for a cellular endpoint's product code.
        /// </summary>
        public BootloaderFile DetermineUpdate(uint productCode)
        {
            return LoadPackage().Where(item => item.Type == BootloaderFileType.Firmware && item.Get<uint>("ProductCode") == productCode)
                .OrderByDescending(item => item.Revision).FirstOrDefault();
        }
    }
}
