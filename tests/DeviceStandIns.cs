using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// The device stand-ins (stubs/devices/start.sh) on ptys in a directory of their own.
    /// </summary>
    public class DeviceStandIns : IDisposable
    {
        public readonly string Directory = TestDirectory.Create();

        public DeviceStandIns()
        {
            Script("start.sh");
        }

        public string PathOf(string name)
        {
            return Path.Combine(Directory, name);
        }

        /// <summary>
        /// Sets a value of the data file, e.g. Set("valve.position", "0").
        /// </summary>
        public void Set(string key, string json)
        {
            // Each dotted part of the key walks one level into nested objects. The value is parsed
            // as JSON, so a string value must carry its own quotes: Set("valve.position", "0")
            // stores the number 0.
            Python("d=json.load(open(f)); o=d\nfor k in sys.argv[2].split('.')[:-1]: o=o[k]\no[sys.argv[2].split('.')[-1]]=json.loads(sys.argv[3]); json.dump(d,open(f,'w'))", key, json);
        }

        public string Get(string key)
        {
            // The value comes back as JSON text, so a string value keeps its quotes.
            return Python("o=json.load(open(f))\nfor k in sys.argv[2].split('.'): o=o[k]\nprint(json.dumps(o))", key).Trim();
        }

        private string Python(string code, params string[] args)
        {
            // The script is passed as one double-quoted argument, so its double quotes are
            // escaped. Each extra argument is wrapped in single quotes.
            var arguments = "-c \"import json,sys; f=sys.argv[1]\n" + code.Replace("\"", "\\\"") + "\" \"" + PathOf("devices.json") + "\" " + string.Join(" ", args.Select(a => "'" + a + "'"));
            return Run("python3", arguments);
        }

        private void Script(string name)
        {
            Run("sh", "\"" + Path.Combine(TestDirectory.Repository(), "stubs", "devices", name) + "\" \"" + Directory + "\"");
        }

        private static string Run(string file, string arguments)
        {
            var start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.GetTempPath() }; // the test process may be in a folder a test deleted
            using (var process = Process.Start(start))
            {
                // The output is read to the end before WaitForExit, so a child that fills the pipe
                // cannot block while the test waits for it.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            Script("stop.sh");
        }
    }

    [CollectionDefinition("Devices", DisableParallelization = true)]
    public class DeviceCollection : ICollectionFixture<DeviceStandIns>
    {
    }
}
