// Stand-in for the vendor's controller SDK (CamTech.ECUtilsMain), which can't be had: the
// utilities that SBCLDevIO calls. Logs and errors go to the console.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml;

namespace CamTech.ECUtilsMain
{
    public class ECUtils
    {
        public const uint SUCCESS = 0;
        public const uint FAILURE = 1;

        /// <summary>
        /// Reads the index-th element of that name, then its attribute, or its text where the
        /// attribute is null. The value is null when the XML or the element can't be read.
        /// </summary>
        public uint ReadFromXML(string strXML, long index, string strElement, string strAttribute, out string strValue)
        {
            strValue = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strXML);
                if (!(doc.GetElementsByTagName(strElement)[(int)index] is XmlElement element))
                    return FAILURE;
                strValue = strAttribute == null ? element.InnerText : element.GetAttribute(strAttribute);
                return SUCCESS;
            }
            catch (XmlException)
            {
                return FAILURE;
            }
        }

        /// <summary>
        /// This machine's IPv4 addresses, comma-separated.
        /// </summary>
        public uint GetLocalIPAddresses(out string strAddresses)
        {
            strAddresses = string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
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
