// Stand-in for the vendor's controller SDK (CamTech.ECUtilsMain), which can't be had: the
// utilities that SBCLDevIO calls. Logs and errors go to the console.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Linq;

namespace CamTech.ECUtilsMain
{
    public class ECUtils
    {
        public const uint SUCCESS = 0;
        public const uint FAILURE = 1;

        /// <summary>
        /// Reads the index-th element of that name, then its attribute, or its text where the
        /// attribute is null. The XML may be several documents one after another, such as the
        /// controller lists of several clients. The value is null when the XML or the element can't
        /// be read.
        /// </summary>
        public uint ReadFromXML(string strXML, long index, string strElement, string strAttribute, out string strValue)
        {
            strValue = null;
            try
            {
                XmlReader reader = XmlReader.Create(new StringReader(strXML), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment });
                for (long i = 0; reader.ReadToFollowing(strElement); i++)
                {
                    if (i != index)
                        continue;
                    XElement element = (XElement)XNode.ReadFrom(reader);
                    strValue = strAttribute == null ? element.Value : element.Attribute(strAttribute)?.Value ?? "";
                    return SUCCESS;
                }
                return FAILURE;
            }
            catch (XmlException)
            {
                return FAILURE;
            }
        }

        /// <summary>
        /// This machine's IPv4 addresses, comma-separated; the environment variable
        /// CTI_LOCAL_ADDRESSES, where set, stands for them.
        /// </summary>
        public uint GetLocalIPAddresses(out string strAddresses)
        {
            strAddresses = Environment.GetEnvironmentVariable("CTI_LOCAL_ADDRESSES") ?? string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Where(address => address.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(address => address.Address.ToString()));
            return SUCCESS;
        }

        public void LogWrite(int iLevel, string str)
        {
            Console.Write(str);
        }

        public void DisplayErr(uint iCode, string strDescription, string strCall, string strArg1, string strArg2, string strArg3)
        {
            Console.WriteLine(strCall + "(" + strArg1 + ", " + strArg2 + ", " + strArg3 + ") = " + iCode + " " + strDescription);
        }
    }
}
