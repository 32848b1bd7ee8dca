// Stand-in for the vendor's controller SDK (CamTech.SessionMain), which can't be had: a session
// with one controller, called members only. The controller is played by the stand-in in
// Controller.cs; timeouts are accepted and not needed, since it answers at once.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using CamTech.CommonLib.Protocol;

namespace CamTech.SessionMain
{
    public delegate void MessageEventHandler(uint puiPayloadHigh, uint puiPayloadLow);
    public delegate void DataEventHandler(uint puiDataID, uint puiErrorCode, string pstrData);
    public delegate void ConnectionEventHandler(string pstrName, bool pbConnected);

    public class Session
    {
        public const uint ERR_NONE = Controller.ErrNone;
        // The message key of an application event, whose code is in the upper half.
        const uint AppEventMessage = 0x5040;

        Controller controller;

        public event MessageEventHandler OnMessageEvent;
#pragma warning disable CS0067 // The stand-in reports no data events.
        public event DataEventHandler OnDataEvent;
#pragma warning restore CS0067
        public event ConnectionEventHandler OnConnectionEvent;

        public void DbgWrite(int iLevel, string str)
        {
            Console.Write(str);
        }

        public string GetErrorCodeDescription(uint iCode) => Controller.Describe(iCode);

        // Runs a call on the logged-in controller, one call at a time; a file of its storage or of
        // this machine that cannot be read or written is reported as not found.
        uint Call(Func<Controller, uint> call)
        {
            Controller target = controller;
            if (target == null)
                return Controller.ErrNotLoggedIn;
            lock (target)
            {
                try
                {
                    return call(target);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
                {
                    return Controller.ErrNotFound;
                }
            }
        }

        public uint loginSession(string strLocalAddress, string strAddress, int iPort, string strUser, string strPassword, uint uiTimeout)
        {
            controller = Controller.Find(strAddress, iPort);
            if (controller == null)
                return Controller.ErrLoginFailed;
            OnConnectionEvent?.Invoke(controller.Name, true);
            return ERR_NONE;
        }

        public uint logoutSession(uint uiTimeout)
        {
            Controller target = controller;
            if (target == null)
                return Controller.ErrNotLoggedIn;
            controller = null;
            OnConnectionEvent?.Invoke(target.Name, false);
            return ERR_NONE;
        }

        public uint sendStreamData(string strData, uint uiTimeout) => Call(c => c.RunStream(strData));

        public uint sendPriorityData(string strData, uint uiTimeout) => Call(c => c.Priority(strData));

        public uint getPriorityData(string strRequest, out string strData, uint uiTimeout)
        {
            string reply = "";
            uint result = Call(c => c.Answer(strRequest, out reply));
            strData = reply;
            return result;
        }

        public uint requestFixedData(int iFixedDataType, string strStorageName, out string strFixedData, uint uiTimeout)
        {
            string data = "";
            uint result = Call(c => c.ReadFixedData(strStorageName, out data));
            strFixedData = data;
            return result;
        }

        /// <summary>
        /// Stores the fixed data, then reports FixedDataDone as a message event.
        /// </summary>
        public uint sendFixedData(string strFixedData, string strStorageName, uint uiTimeout)
        {
            uint result = Call(c => c.WriteFixedData(strFixedData, strStorageName));
            if (result == ERR_NONE)
                Task.Run(() => OnMessageEvent?.Invoke(((uint)AppEvents.AppEvFixedDataDone << 16) | AppEventMessage, 0));
            return result;
        }

        public uint getFixedDataList(out string strList, uint uiTimeout)
        {
            string list = "";
            uint result = Call(c => { list = c.FixedDataList(); return ERR_NONE; });
            strList = list;
            return result;
        }

        public uint saveJobData(int iLocation, string strName, string strJobData, int iOptions, uint uiTimeout) =>
            Call(c => c.SaveJob(iLocation, strName, path => File.WriteAllText(path, strJobData)));

        public uint copyJobData(int iLocation, string strInputFile, uint uiTimeout) =>
            Call(c => c.SaveJob(iLocation, strInputFile, path => File.Copy(strInputFile, path, true)));

        public uint requestJobNameList(int iLocation, out int iCount, out string strList, uint uiTimeout)
        {
            int count = 0;
            string list = "";
            uint result = Call(c => { list = c.JobNames(iLocation, out count); return ERR_NONE; });
            iCount = count;
            strList = list;
            return result;
        }

        public uint sendJobData(string strJobFile, uint uiTimeout) =>
            Call(c => File.Exists(strJobFile) ? ERR_NONE : Controller.ErrNotFound);

        public uint sendJumpAndFireListSegment3D(ushort usCount, float[] x, float[] y, float[] z, uint[] laserData,
            ushort usOutputMode, ushort usLaserOnDelay, ushort usLaserOnTime, string strSegmentName)
        {
            StringBuilder list = new StringBuilder("<JumpAndFireList LaserOnTime='" + usLaserOnTime + "' LaserOnDelay='" +
                usLaserOnDelay + "' OutputMode='" + usOutputMode + "'>");
            for (int i = 0; i < usCount; i++)
                list.Append("<Pt>" + x[i] + "; " + y[i] + "; " + (z == null ? 0 : z[i]) + "; " + laserData[i] + "</Pt>");
            return Call(c => { c.DefineSegment(strSegmentName, list + "</JumpAndFireList>"); return ERR_NONE; });
        }

        public uint sendJumpAndDrillListSegment(uint uiCount, float[] x, float[] y, ushort usLaserOnTime, ushort usLaserFireMode,
            ushort usSyncPin, ushort usSyncPinState, string strSegmentName)
        {
            StringBuilder list = new StringBuilder("<JumpAndDrillList LaserOnTime='" + usLaserOnTime + "' LaserFireMode='" +
                usLaserFireMode + "' ExtSyncPin='" + usSyncPin + "' ExtSyncPinState='" + usSyncPinState + "'>");
            for (int i = 0; i < uiCount; i++)
                list.Append("<Pt>" + x[i] + "; " + y[i] + "</Pt>");
            return Call(c => { c.DefineSegment(strSegmentName, list + "</JumpAndDrillList>"); return ERR_NONE; });
        }
    }
}
