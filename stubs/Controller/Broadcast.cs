// Stand-in for the vendor's controller SDK (CamTech.BroadcastMain), which can't be had: the search
// for controllers, called members only. Nothing is sent to the broadcast group: a client's search
// finds the controllers of the list that Controller.cs reads that answer on the client's interface.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CamTech.BroadcastMain
{
    public class Broadcast
    {
        public static Broadcast Instance { get; } = new Broadcast();

        // The controllers that each attached client has found since its list was last cleared.
        readonly Dictionary<int, Dictionary<string, Controller>> clients = new Dictionary<int, Dictionary<string, Controller>>();
        // The local address that each client is attached on.
        readonly Dictionary<int, string> interfaces = new Dictionary<int, string>();
        int lastClientId;
        bool dbgEnabled;
        int dbgLevel;

        public uint clientAttachBroadcast(string strGroupAddress, string strLocalAddress, int iPort, ref int piClientId)
        {
            lock (clients)
            {
                piClientId = ++lastClientId;
                clients[piClientId] = new Dictionary<string, Controller>();
                interfaces[piClientId] = strLocalAddress;
            }
            return Controller.ErrNone;
        }

        public uint clientDetachBroadcast(int iClientId)
        {
            lock (clients)
                return clients.Remove(iClientId) ? Controller.ErrNone : Controller.ErrUnknownClient;
        }

        public uint ClearBroadcastList(int iClientId)
        {
            lock (clients)
            {
                if (!clients.TryGetValue(iClientId, out Dictionary<string, Controller> found))
                    return Controller.ErrUnknownClient;
                found.Clear();
            }
            return Controller.ErrNone;
        }

        public uint getServerList(int iClientId, out int iServerCount, out string strServerList)
        {
            iServerCount = 0;
            strServerList = "";
            lock (clients)
            {
                if (!clients.TryGetValue(iClientId, out Dictionary<string, Controller> found))
                    return Controller.ErrUnknownClient;
                foreach (Controller controller in Controller.List().Where(c => c.Interface == interfaces[iClientId]))
                    found[controller.Name] = controller;
                iServerCount = found.Count;
                strServerList = "<DeviceList>" + string.Concat(found.Values.Select(c => "<Device name='" + c.Name + "' ip='" +
                    c.Address + "' localip='" + c.LocalAddress + "' port='" + c.Port + "'/>")) + "</DeviceList>";
            }
            return Controller.ErrNone;
        }

        /// <summary>
        /// Data type 1 is the system info and 7 the status info of a controller that the client found.
        /// </summary>
        public uint getBroadcastData(int iClientId, string strName, int iDataType, out string strData)
        {
            strData = "";
            Controller controller;
            lock (clients)
            {
                if (!clients.TryGetValue(iClientId, out Dictionary<string, Controller> found))
                    return Controller.ErrUnknownClient;
                if (!found.TryGetValue(strName, out controller))
                    return Controller.ErrUnknownController;
            }
            if (iDataType == 1)
                strData = controller.SystemInfo();
            else if (iDataType == 7)
                strData = controller.StatusInfo();
            else
                return Controller.ErrUnknownMessage;
            return Controller.ErrNone;
        }

        public void DbgEnable(bool flag, int iLevel)
        {
            dbgEnabled = flag;
            dbgLevel = iLevel;
        }

        public void DbgWrite(int iLevel, string str)
        {
            if (dbgEnabled && iLevel <= dbgLevel)
                Console.Write(str);
        }

        public string GetErrorCodeDescription(uint iCode) => Controller.Describe(iCode);

        public string GetJobStatusDescription(uint iCode) => Controller.DescribeJobStatus(iCode);
    }
}
