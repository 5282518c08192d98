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
    /// One image of the firmware package: its data and its properties. Type Applications is an
    /// ORION ME (ORION Fixed) application: MajorVersion, MinorVersion, ByteCount, Password,
    /// RawVersion (major × 256 + minor), CheckSum (the sum of the image's bytes), DataBlocksize,
    /// HardwareType. Type Firmware is an ORION cellular endpoint's firmware: ProductCode,
    /// Revision, FirmwareVersion.
    /// </summary>
    public class BootloaderFile
    {
        private readonly IDictionary<string, string> properties;
        private readonly string dataPath;
        private Stream data;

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

        /// <summary>
        /// The image, one stream for the file's life (callers seek it and read it block by block).
        /// </summary>
        public Stream Data
        {
            get { return data ?? (data = new MemoryStream(File.ReadAllBytes(dataPath), false)); }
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
        /// The newest ORION ME application of the endpoint's major version.
        /// </summary>
        public BootloaderFile DetermineUpdate(Status status, FirmwareVersion version)
        {
            return LoadPackage().Where(item => item.Type == BootloaderFileType.Applications && item.Get<byte>("MajorVersion") == version.Major)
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
