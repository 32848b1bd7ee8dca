// Stand-in for a scan controller, which is a device: it plays one in this process, drives nothing
// and sends nothing over the network. The controllers are listed in the file that the environment
// variable CTI_CONTROLLER_LIST names, one a line: name, address, local-only address, port and, where
// given, the local address of the network interface that it answers on (else the loopback one,
// 127.0.0.1), separated by white space (lines that start with '#' are passed over). Fixed data and
// saved jobs are kept in the folder that CTI_CONTROLLER_STORAGE names: fixed data as <storage
// name>.xml, jobs in Location<N>/ for each location.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace CamTech
{
    internal class Controller
    {
        // Code 1 is a general failure, as the programs that use the controller take it.
        public const uint ErrNone = 0, ErrNotLoggedIn = 2, ErrLoginFailed = 3, ErrBadXml = 4, ErrUnknownSegment = 5,
            ErrUnknownMessage = 6, ErrNotFound = 7, ErrUnknownClient = 8, ErrUnknownController = 9;

        static readonly string[] errorDescriptions =
        {
            "No error", "General failure", "Not logged in", "Login failed: no controller at this address and port", "Data is not well-formed XML",
            "Unknown segment", "Unknown message", "File not found", "Unknown broadcast client", "Controller not found",
        };

        // Indexed by the job state code.
        static readonly string[] jobStatusDescriptions = { "Idle", "Run requested", "Busy", "Finished", "Error", "Aborted" };
        const uint JobFinished = 3, JobError = 4, JobAborted = 5;

        static readonly Dictionary<string, Controller> known = new Dictionary<string, Controller>();

        public string Name, Address, LocalAddress, Interface;
        public int Port;
        uint jobState;
        readonly Dictionary<string, string> segments = new Dictionary<string, string>();
        // Values of the Set... service messages, read back by GetRegisters.
        readonly Dictionary<string, string> registers = new Dictionary<string, string>();
        // Values of the set commands in job data.
        readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        public static string Describe(uint code) =>
            code < errorDescriptions.Length ? errorDescriptions[code] : "Unknown error code " + code;

        public static string DescribeJobStatus(uint code) =>
            code < jobStatusDescriptions.Length ? jobStatusDescriptions[code] : "Unknown job status " + code;

        /// <summary>
        /// The controllers in the list file, read anew at each call; a controller keeps its state
        /// across calls by its name.
        /// </summary>
        public static List<Controller> List()
        {
            List<Controller> list = new List<Controller>();
            string path = Environment.GetEnvironmentVariable("CTI_CONTROLLER_LIST");
            if (!File.Exists(path))
                return list;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length < 4 || fields[0].StartsWith("#"))
                    continue;
                Controller controller;
                lock (known)
                {
                    if (!known.TryGetValue(fields[0], out controller))
                        known[fields[0]] = controller = new Controller { Name = fields[0] };
                }
                controller.Address = fields[1];
                controller.LocalAddress = fields[2];
                controller.Port = int.Parse(fields[3]);
                controller.Interface = fields.Length > 4 ? fields[4] : "127.0.0.1";
                list.Add(controller);
            }
            return list;
        }

        public static Controller Find(string address, int port) => List().Find(c => c.Address == address && c.Port == port);

        public string SystemInfo()
        {
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string storage = Environment.GetEnvironmentVariable("CTI_CONTROLLER_STORAGE");
            long freeMB = Directory.Exists(storage) ? new DriveInfo(Path.GetFullPath(storage)).AvailableFreeSpace >> 20 : 0;
            // The controllers are addresses on this machine's loopback network.
            return "<SystemInfo><MSN>" + Name + "</MSN><AVer>" + version + "</AVer><FPGAFirmVer>" + version +
                "</FPGAFirmVer><ObjExtVer>" + version + "</ObjExtVer><IP>" + Address + "</IP><NetMask>255.0.0.0</NetMask><Port>" +
                Port + "</Port><StateCode>0</StateCode><FreePermStorage>" + freeMB + "</FreePermStorage></SystemInfo>";
        }

        public string StatusInfo() => "<StatusInfo><MSN>" + Name + "</MSN><JobStatus>" + jobState + "</JobStatus></StatusInfo>";

        static XmlDocument Parse(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                return doc;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs job data: keeps its segments by name, runs its sequences and its set commands.
        /// </summary>
        public uint RunStream(string data)
        {
            XmlDocument doc = Parse(data);
            if (doc == null)
                return ErrBadXml;
            foreach (XmlElement element in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (element.Name == "Segment")
                    segments[element.GetAttribute("id")] = element.OuterXml;
                else if (element.Name.ToLower() == "set")
                    settings[element.GetAttribute("id")] = element.InnerText;
                else if (element.Name == "Sequence" && !RunSequence(element))
                {
                    jobState = JobError;
                    return ErrUnknownSegment;
                }
            }
            jobState = JobFinished;
            return ErrNone;
        }

        // False at a segment to run that is not defined.
        bool RunSequence(XmlElement sequence)
        {
            foreach (XmlElement command in sequence.ChildNodes.OfType<XmlElement>())
            {
                string name = command.InnerText.Split(';')[0].Trim();
                if (command.Name == "DeleteAllSegments")
                    segments.Clear();
                else if (command.Name == "DeleteSegment")
                    segments.Remove(name);
                else if (command.Name == "RunSegment" && !segments.ContainsKey(name))
                    return false;
            }
            return true;
        }

        public void DefineSegment(string name, string definition)
        {
            segments[name] = definition;
        }

        /// <summary>
        /// A service message that sets, runs or stops something.
        /// </summary>
        public uint Priority(string message)
        {
            XmlElement msg = Parse(message)?.DocumentElement["Msg"];
            if (msg == null)
                return ErrBadXml;
            string id = msg.GetAttribute("id");
            switch (id)
            {
                case "ExecuteJob":
                    if (!File.Exists(JobPath(int.Parse(msg.GetAttribute("location")), msg.GetAttribute("name"))))
                        return ErrNotFound;
                    jobState = JobFinished;
                    return ErrNone;
                case "Abort":
                    jobState = JobAborted;
                    return ErrNone;
                case "Restart":
                    segments.Clear();
                    registers.Clear();
                    settings.Clear();
                    return ErrNone;
                case "Suspend":
                case "Resume":
                case "StopCurrentSequence":
                case "StopAllSequences":
                    return ErrNone;
                default:
                    if (!id.StartsWith("Set"))
                        return ErrUnknownMessage;
                    registers[id.Substring(3)] = msg.InnerText.Trim();
                    return ErrNone;
            }
        }

        /// <summary>
        /// A service message that asks for data: the registers or the calibration factors.
        /// </summary>
        public uint Answer(string message, out string reply)
        {
            reply = "";
            XmlElement msg = Parse(message)?.DocumentElement["Msg"];
            if (msg == null)
                return ErrBadXml;
            Dictionary<string, string> values;
            string[] names;
            switch (msg.GetAttribute("id"))
            {
                case "GetRegisters":
                    values = registers;
                    names = registers.Keys.ToArray();
                    break;
                case "GetCalFactors":
                    values = settings;
                    names = new[] { "XYCalFactor", "ZCalFactor" };
                    break;
                default:
                    return ErrUnknownMessage;
            }
            reply = "<Data type='ServiceData'>" + string.Concat(names.Select(name =>
                "<" + name + ">" + (values.TryGetValue(name, out string value) ? value : "") + "</" + name + ">")) + "</Data>";
            return ErrNone;
        }

        static string StoragePath(string name) =>
            Path.Combine(Environment.GetEnvironmentVariable("CTI_CONTROLLER_STORAGE") ?? "", name);

        static string JobFolder(int location) => StoragePath("Location" + location);

        // Only the base name is kept, whatever folder the name gives.
        static string JobPath(int location, string name) =>
            Path.Combine(JobFolder(location), name.Substring(name.LastIndexOfAny(new[] { '\\', '/' }) + 1));

        public uint ReadFixedData(string storageName, out string data)
        {
            data = File.ReadAllText(StoragePath(storageName + ".xml"));
            return ErrNone;
        }

        public uint WriteFixedData(string data, string storageName)
        {
            if (Parse(data) == null)
                return ErrBadXml;
            File.WriteAllText(StoragePath(storageName + ".xml"), data);
            return ErrNone;
        }

        public string FixedDataList() => "<FixedDataList>" + string.Concat(Directory.GetFiles(StoragePath(""), "*.xml")
            .Select(file => "<File>" + Path.GetFileNameWithoutExtension(file) + "</File>")) + "</FixedDataList>";

        public uint SaveJob(int location, string name, Action<string> write)
        {
            string path = JobPath(location, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            write(path);
            return ErrNone;
        }

        public string JobNames(int location, out int count)
        {
            string folder = JobFolder(location);
            string[] names = Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).ToArray() : new string[0];
            count = names.Length;
            return "<JobList>" + string.Concat(names.Select(name => "<Job>" + name + "</Job>")) + "</JobList>";
        }
    }
}
