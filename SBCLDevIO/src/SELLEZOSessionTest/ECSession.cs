namespace SELLEZOSessionTest;

using System;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using CamTech.SessionMain;
using CamTech.CommonLib;
using CamTech.CommonLib.Protocol;
using CamTech.ECUtilsMain;
using SBCLDevIO;

/// <summary>
/// Interactive test driver for one controller session: each test asks the operator first, then
/// sends the matching service message and reports the result through ECUtils.DisplayErr.
/// </summary>
public class ECSession
{
    public static bool Query(string question, string title)
    {
        // The default button is No (Button2), so pressing Enter or closing the box declines the
        // step.
        bool answer = (DialogResult.Yes == MessageBox.Show(question, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2));
        // Keys typed while the dialog was open would otherwise be read by the next
        // Console.ReadLine prompt as operator input.
        while (Console.KeyAvailable) { Console.ReadKey(true); } // Clear Console buffer.
        return answer;
    }

    private ECUtils oECUtils;
    private Session cS;
    /// <summary>
    /// Set from the message event handler when a FixedDataDone event arrives; WriteFixedData clears
    /// it before sending and polls it afterwards.
    /// </summary>
    private bool bFixedDataEventArrived = false;
    private string _LocalIPAddress;
    public string LocalIPAddress {
        get => _LocalIPAddress;
        set { _LocalIPAddress = value; } }

    private string _strAddress;
    public string Address {
        get => _strAddress; }

    private int _piPortNumber;
    public int PortNumber {
        get => _piPortNumber; }
    public enum eFixedDataType 
    {
        ADMIN = 10, CONTROL = 5, LENS = 2, LASER = 6, USER = 15, 
        CORRECTION = 13, PERFORMANCE = 16, SERVO = 32, SCANPACK = 33, UNKNOWN = 0xFFFF 
    };
    public enum DataEventDataId
    {
        Reserved, ClientErrors, ServerErrors, RegistersData
    };
    /// <summary>
    /// Kept in the same order as strDataTypeName and strStorageName; index i in all three arrays
    /// describes the same data type, and FIXEDDATACOUNT must match their length.
    /// </summary>
    int[] iFixedDataType = {
        (int)eFixedDataType.ADMIN, (int)eFixedDataType.CONTROL, (int)eFixedDataType.LENS, (int)eFixedDataType.LASER, (int)eFixedDataType.USER, 
        (int)eFixedDataType.CORRECTION, (int)eFixedDataType.PERFORMANCE, (int)eFixedDataType.SERVO, (int)eFixedDataType.SCANPACK 
    };
    public const int FIXEDDATACOUNT = 9;
    /// <summary>
    /// A plain cast with no range check: any int comes back as an eFixedDataType, even one with no
    /// named member.
    /// </summary>
    public eFixedDataType FixedDataType(int i) 
    { 
        return (eFixedDataType)i; 
    }
    /// <summary>
    /// Matches case-sensitively against strDataTypeName and returns the code at the same index,
    /// e.g. "LensConfigData" gives LENS (2); any other name gives UNKNOWN.
    /// </summary>
    public eFixedDataType FixedDataType(String strType) 
    {
        for (int i = 0; i < FIXEDDATACOUNT; i++) {
            if (strType.CompareTo(strDataTypeName[i]) == 0)
                return (eFixedDataType)iFixedDataType[i]; 
        }
            return eFixedDataType.UNKNOWN; 
    }
    string[] strDataTypeName = new string[] 
    { 
        "AdminData", "ControlConfigData", "LensConfigData", "LaserConfigData", "UserConfigData", 
        "CorrTableData", "PerformanceMatrixData", "ServoConfigData", "L2HardwareConfig" 
    };
    /// <summary>
    /// Default storage names per data type; UpdateStorageNames overwrites entries 1 to 8 from the
    /// Admin and Control data read back from the controller, so later reads in the same loop use
    /// those names.
    /// </summary>
    string[] strStorageName = new string[] 
    { 
        "AdminConfig", "ControlConfig", "LensGeneric", "LaserGeneric", "UserGeneric", 
        "NoCorrection", "GlobalConfigGeneric", "ServoParams", "ScanPackConfigGeneric"
    };
    /// <summary>
    /// No bounds check here, unlike StorageName; an index of FIXEDDATACOUNT or more throws
    /// IndexOutOfRangeException.
    /// </summary>
    public String DataTypeName(int i){ return strDataTypeName[i]; }
    public String StorageName(int i) { if (i < FIXEDDATACOUNT) return strStorageName[i]; else return "Unknown";}

    /// <summary>
    /// Passed as the timeout to most session calls; ExecuteLOGFile can overwrite it with operator
    /// input, which then applies to every later call.
    /// </summary>
    uint SELLEZO_TIMEOUT = 10; // Typical for a 1 Million point job is 3-5 sec.
    /// <summary>
    /// Loop flag for GetRegistersThread; ExecuteXMLFile clears it after its send loop, which ends
    /// that thread.
    /// </summary>
    bool bReadRegisters = true;
    /// <summary>
    /// Built once when the object is created, from CTI_SELLEZO_ROOT if set, otherwise from the Program
    /// Files search.
    /// </summary>
    string strPath = SELLEZORootWithBackslash() + "Sample Test Jobs\\";
    /// <summary>
    /// Fallback job stream. ExecuteXMLFile and ExecuteLOGFile overwrite it, and the data event
    /// handler resends whatever it holds at that moment.
    /// </summary>
    string strTstJobStream = "<Data type='JobData' rev='2.0'>\r\n" +
        "<BeginJob />\r\n" +
        "<set id='Units'>1</set>\r\n" +
        "<Set id='SELLEZOInsGenMode'>0</Set>\r\n" +
        "<LaserSignalOn />\r\n" +
        "<LongDelay>1000000</LongDelay>\r\n" + 
        "<LaserSignalOn />\r\n" +
        "<Set id='JumpSpeed'>1000</Set>\r\n" +
        "<Set id='MarkSpeed'>500</Set>\r\n" +
        "<JumpAbs>-25.0,-25.0</JumpAbs>\r\n" +
        "<MarkAbs>25.0,-25.0</MarkAbs>\r\n" +
        "<MarkAbs>25.0,25.0</MarkAbs>\r\n" +
        "<MarkAbs>-25.0,25.0</MarkAbs>\r\n" +
        "<MarkAbs>-25.0,-25.0</MarkAbs>\r\n" +
        "<MarkAbs>25.0,-25.0</MarkAbs>\r\n" +
        "<MarkAbs>25.0,25.0</MarkAbs>\r\n" +
        "<MarkAbs>-25.0,25.0</MarkAbs>\r\n" +
        "<MarkAbs>-25.0,-25.0</MarkAbs>\r\n" +
        "<MarkAbs>25.0,-25.0</MarkAbs>\r\n" +
        "<MarkAbs>25.0,25.0</MarkAbs>\r\n" +
        "<MarkAbs>-25.0,25.0</MarkAbs>\r\n" +
        "<MarkAbs>-25.0,-25.0</MarkAbs>\r\n" +
        "<MarkAbs>25.0,-25.0</MarkAbs>\r\n" +
        "<MarkAbs>25.0,25.0</MarkAbs>\r\n" +
        "<MarkAbs>-25.0,25.0</MarkAbs>\r\n" +
        "<MarkAbs>-25.0,-25.0</MarkAbs>\r\n" +
        "<EndJob />\r\n" +
        "</Data>";

    /// <summary>
    /// Subscribes to the session events before any login, so events raised during loginSession
    /// reach the handlers.
    /// </summary>
    public ECSession(string strLocalIPAddress, int piPortNumber, ECUtils poECUtils)
    {
        oECUtils = poECUtils;

        _strAddress = "";
        _piPortNumber = piPortNumber;
        _LocalIPAddress = strLocalIPAddress;

        cS = new Session();
        cS.DbgWrite(0, "Creating SESSION object. \n");
        cS.OnMessageEvent += new MessageEventHandler(cS_OnMessageEvent);
        cS.OnDataEvent += new DataEventHandler(cS_OnDataEvent);
        cS.OnConnectionEvent += new ConnectionEventHandler(cS_OnConnectionEvent);
    }

    /// <summary>
    /// Only one login is held at a time. A non-empty _strAddress means already logged in, and the
    /// call returns true without checking strAddress against the current target.
    /// </summary>
    public bool Login(string strAddress)
    {
        if (_strAddress != "")
            return true;
        // Set before the attempt so loginSession uses it; it is cleared again on failure so that a
        // later call can retry.
        _strAddress = strAddress;
        String user = "";
        String pwd = "";

        cS.DbgWrite(0, "\nAbout to loginSession( ) .......\n");
        uint iRet = cS.loginSession(_LocalIPAddress, _strAddress, _piPortNumber, user, pwd, SELLEZO_TIMEOUT);
        oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.loginSession", _strAddress, Convert.ToString(_piPortNumber), "");
        if (iRet == Session.ERR_NONE)
        {
            // Gives the controller time to settle after a successful login before the first
            // request is sent.
            Thread.Sleep(1000);
        }
        else
        {
            _strAddress = "";
            MessageBox.Show("ERROR: failed to login to target: " + strAddress , 
                "SELLEZOSession client", MessageBoxButtons.OK);
            return false;
        }
        return true;
    } // func login()

    /// <summary>
    /// Always returns true whatever logoutSession reports. The address is cleared first, so the
    /// error display shows an empty target.
    /// </summary>
    public bool Logout()
    {
        cS.DbgWrite(0, "\nAbout to logoutSession( ) .......\n");
        uint iRet = cS.logoutSession(SELLEZO_TIMEOUT);
        _strAddress = "";
        oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.logoutSession", _strAddress, "", "");
        return true;
    } // Logout()


   // ***********   Testing:  
   public uint SetInterlocksTest()
    {
        uint iRet;
        String strMsg, strData;
        if (Query("Do you want to SET INTERLOCKS ?\n" +
                "Job wont run if interlock is triggered.\n" +
                "Otherwise, we will reset interlocks.", "SELLEZOTester Program"))
        {
            cS.DbgWrite(0, "\n\nEnter Hex mask value 0-F > ");
            // The "0x1" prefix comes before the typed digit, so entering "5" sends 0x15 and an
            // empty line sends 0x1.
            strData = "0x1" + System.Console.ReadLine();  // PortEnbl=1
            strMsg = "<Data type='ServiceData' rev='1.1'> <Msg id='SetInterlockEnable'>" + strData + "</Msg> </Data>";
        }
        else  // Reset to defaults.
        {
            strMsg = "<Data type='ServiceData' rev='1.1'> <Msg id='SetInterlockEnable'>0x00</Msg> </Data>";
            strData = "none 00";
        }
        iRet = cS.sendPriorityData(strMsg, SELLEZO_TIMEOUT);
        oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "SetInterlockEnable", strData, "");
        return iRet;
    }
    public uint SetDigitalInputsTest()
    {
        uint iRet;
        String strMsg, strData1, strData2, strData3;
        if (Query("Do you want to SET DIGITAL INPUTS ?\n" +
                  "Otherwise, we will reset digital inputs.", "SELLEZOTester Program"))
        {
            cS.DbgWrite(0, "\n\nEnter DigInp Enable mask Hex value 0-FFFFFFFF > ");
            // A leading "0x0" keeps the value hex even when the line is empty; for example "FF" is
            // sent as 0x0FF and an empty entry as 0x0.
            strData1 = "0x0" + System.Console.ReadLine(); // PortEnbl=1
            cS.DbgWrite(0, "\n\nEnter DigInp Polarity mask Hex value 0-FFFFFFFF > ");
            strData2 = "0x0" + System.Console.ReadLine();  
            cS.DbgWrite(0, "\n\nEnter DigInp Polarity2 mask Hex value 0-FFFFFFFF > ");
            strData3 = "0x0" + System.Console.ReadLine();
            // The three masks go out comma-separated in the order enable, polarity, polarity2.
            strMsg = "<Data type='ServiceData' rev='1.1'> <Msg id='SetDigitalInputConfig'>" + strData1 + "," + strData2 + "," + strData3 + "</Msg> </Data>";
        }
        else // Reset to defaults.
        {
            strData1 = "none 00"; 
            strData2 = "00"; 
            strData3 = "00";
            strMsg = "<Data type='ServiceData' rev='1.1'> <Msg id='SetDigitalInputConfig'>0x00, 0x00, 0x00</Msg> </Data>";
        }
        iRet = cS.sendPriorityData(strMsg, SELLEZO_TIMEOUT);
        oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "SetDigitalInputConfig", strData1, strData2);
        return iRet;
    }
    public uint SetJobTransformsTest()   
    {
        uint iRet;
        // These defaults start the rotation field at zero and the label at "none", and the offset
        // is appended to both later.
        String strMsg, strData1 = "none,", strData2 = "0,";
        bool bThenAlso = false;
        if (Query("Do you want to SET JOB TRANSFORM (45 degree rotation, TransformEnable must be set in job) ? Otherwise, we will reset job rotation.", "SELLEZOTester Program"))
        {
            strData1 = "45-degree-rotation,";
            strData2 = "45.0,";
            bThenAlso = true;
        }
        if (Query("Do you want to SET JOB OFFSET (20, 20)(TransformEnable must be set in job)?  Otherwise, we will reset job offset.", "SELLEZOTester Program"))
        {
            if (bThenAlso)
                strData1 += " then offset (20,-20)";
            else
                strData1 += " Offset (20,-20)";
            strData2 += "20.0,-20.0";
        } 
        else
        {
            strData2 += "0,0";
            strData1 += " Offset (0,0)";
        }
        // The payload is "1," followed by angle and offset; e.g. with both choices answered yes it
        // becomes "1,45.0,20.0,-20.0".
        strMsg = "<Data type='ServiceData'> <Msg id='SetRTJobTransform2D'>" + 
            "1," + strData2 + "</Msg> </Data>";
        iRet = cS.sendPriorityData(strMsg, SELLEZO_TIMEOUT);
        oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "SetRTJobTransform2D", strData1, ")");

        // Send CorrectionData xml content to be applied to current Job run:
        if (Query("Do you want to Send (10 degree rotation) sample CorrectionData via sendStreamData() ?", "SELLEZOTester Program"))
        {
            try
            {
                // If the file cannot be read, the exception is only logged and iRet keeps the
                // transform result, so a missing file does not stop the test loop.
                string strCorrectionData = "";
                StreamReader strmReader = new StreamReader(strPath + "CorrRotated10Degrees.xml");
                strCorrectionData = strmReader.ReadToEnd();
                strmReader.Close();
                iRet = cS.sendStreamData(strCorrectionData, SELLEZO_TIMEOUT);
                oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendStreamData", "CorrectionData", "CorrRotated10Degrees.xml", strCorrectionData);
            }
            catch (Exception error)
            {
                cS.DbgWrite(0, error.Message);
            }
        }
        return iRet;
    } // SetJobTransformsTest()

    public uint ReadWriteFixedDataTest()
    {
        uint iRet = 0;
        if (Query("Do you want to Read & Write back all FixData ?", "SELLEZOTester Program"))
        {
            string strFixedData;
            // Writes back only the types that were read without error; iRet holds only the last
            // result, and getFixedDataList below overwrites it.
            for (int i = 0; i < FIXEDDATACOUNT; i++)
            {
                /* Return fixeddata XML. */
                iRet = ReadFixedData(out strFixedData, iFixedDataType[i], strStorageName[i]);

                /* Write fixeddata XML. */
                if (iRet == Session.ERR_NONE)  // No Read Error.
                    iRet = WriteFixedData(strFixedData, iFixedDataType[i], strStorageName[i]);
            }
            /* Return a xml list of all config files in the controller. */
            cS.DbgWrite(0, "\nBuilding a list of all config files on the controller.  Please wait... \n");
            // This call uses its own 60-second timeout rather than SELLEZO_TIMEOUT because the
            // directory search can take longer.
            iRet = cS.getFixedDataList(out strFixedData, 60);   // Wait upto 60 sec for Dir Search.
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.getFixedDataList", "FixDataList", strFixedData, "");
        }
        return iRet;
    }
    public uint ExecuteSavedFileTest()
    {
        uint iRet = 0;
        if (Query("Do you want to run a saved XML, LOG, or JOB file?", "SELLEZOTester Program"))
        {
            string strFnData = "";
            cS.DbgWrite(0, "\n\nLook inside directory: " + strPath);
            cS.DbgWrite(0, "\nthen type the name of the file you want to run (with extension) > ");
            String strFileName = System.Console.ReadLine();
            iRet = ExecuteFile(strPath, strFileName);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendStreamData", "RUN A SAVED FILE", strFileName, strFnData);
        }
        return iRet;
    }
    public uint ExecuteLocalJobTest()
    {
        uint iRet = 0;
        if (Query("Do you want to EXECUTE LOCAL JOB ? \n" +
            "Job inside SELLEZO storage", "SELLEZOTester Program"))
        {
            String strContinuous = "0";
            if (Query("Do you want to EXECUTE LOCAL JOB Continuous instead of Once?", "SELLEZOTester Program"))
                strContinuous = "1";
            cS.DbgWrite(0, "\nLocal Job file locations:");
            cS.DbgWrite(0, "\n  2 - SELLEZO temp folder");
            cS.DbgWrite(0, "\n  1 - SELLEZO USB");
            cS.DbgWrite(0, "\n  0 - SELLEZO flash, default");
            cS.DbgWrite(0, "\n  Type the Local Job file Location (0 - default)? > ");
            string strSStorage = Console.ReadLine();
            // Anything other than "1" or "2", including an empty line, selects location 0.
            if ((strSStorage != "1") && (strSStorage != "2"))
                strSStorage = "0";  // For any other data type, 0 is not installed
            cS.DbgWrite(0, "\nType the Local Job file name + extension (ex: XmlJob.job or SmdJob.lsj) that you want to run > ");
            string strLocal = Console.ReadLine();
            // An empty name selects JobBig.job.
            if (strLocal == "")
                strLocal = "JobBig.job";
            string strMsg = "<Data type='ServiceData'> <Msg id='ExecuteJob' " +
                "location='" + strSStorage + "' " +
                "mode='" + strContinuous + "' " +
                "name='" + strLocal + "'/> </Data>";
            
            /* Execute Local Job option. */
            iRet = cS.sendPriorityData(strMsg, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "EXECUTE LOCAL JOB", strMsg, "");
        }
        return iRet;
    } // ExecuteLocalJobTest()

    public uint GetRegistersTest()  // Commonly called 20-30 times per second.
    {
        uint iRet = 0;
        if (Query("Do you want to GET FPGA REGISTERS ?", "SELLEZOTester Program"))
        {
           /* Determine Duration of multiple Get Register calls */     
            DateTime totalstart = DateTime.Now;
            cS.DbgWrite(0, "repeat GetRegisters 5 times\n" + totalstart.ToString() + "\n");
            // Even iterations (0, 2, 4) request decoded registers and odd ones request raw values,
            // so 5 runs give 3 decoded and 2 raw timings.
            for (int i = 0; i < 5; i++)
            {
                DateTime start = DateTime.Now;
                String strPriorityData = "<Data type='ServiceData' rev='1.0'> <Msg id='GetRegisters' raw='true'/> </Data>";    // raw='true' avoids decoding of Enums to text.
                if (i % 2 == 0)
                    strPriorityData = "<Data type='ServiceData' rev='1.0'> <Msg id='GetRegisters'/> </Data>";                 // raw='false' forces decoding of Enums to text.
                string strRegData;
                iRet = cS.getPriorityData(strPriorityData, out strRegData, SELLEZO_TIMEOUT);
                oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.getPriorityData", "GetRegisters", "", "");
                cS.DbgWrite(-1, strRegData);  //Print this does not go through event
                TimeSpan oTS = DateTime.Now - start;
                cS.DbgWrite(0, oTS.ToString() + "  ");  //Print this does not go through event
            }
            DateTime totalend = DateTime.Now;
            cS.DbgWrite(0, totalend.ToString() + "\n");
            TimeSpan oTSTotal = totalend - totalstart;
            cS.DbgWrite(0, oTSTotal.ToString() + "\n");
        }
        return iRet;
    } // GetRegistersTest()

    public uint MessageRaceTest()
    {
        uint iRet = 0;
        if (Query("Do you want to race condition of 2 messages ?", "SELLEZOTester Program"))
        {
            /* Determine Duration of multiple Get Register calls */
            int iMaxLoop = 20;
            DateTime totalstart = DateTime.Now;
            cS.DbgWrite(0, "repeat GetRegisters and GetCalFactors " + iMaxLoop.ToString() + " times\n" + totalstart.ToString() + "\n");
            // Each pass starts two tasks without waiting for them, so up to 40 requests overlap.
            // The method returns before they finish, and the returned iRet is whatever a task last
            // wrote.
            for (int i = 0; i < iMaxLoop; i++)
            {
                string strRegData, strCalData;
                DateTime start = DateTime.Now;
                String strPriorityReg = "<Data type='ServiceData' rev='1.0'> <Msg id='GetRegisters' /> </Data>";
                String strPriorityCal = "<Data type='ServiceData' rev='1.0'> <Msg id='GetCalFactors' /> </Data>";           // raw='false' forces decoding of Enums to text.

                // message request #1
                Task.Factory.StartNew(loop =>
                {
                    DateTime start = DateTime.Now;
                    iRet = cS.getPriorityData(strPriorityReg, out strRegData, SELLEZO_TIMEOUT);
                    TimeSpan oTS = DateTime.Now - start;
                    string strTimeMS = oTS.TotalMilliseconds.ToString();
                    oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), (loop + ". cS.getPriorityData"), "GetRegisters, used time ", strTimeMS, "");
                    cS.DbgWrite(-1, strRegData);  //Print this does not go through event
                }, i);

                // message request #2
                Task.Factory.StartNew(loop =>
                {
                    DateTime start = DateTime.Now;
                    // Uses a timeout of 0, unlike request #1, which uses SELLEZO_TIMEOUT.
                    iRet = cS.getPriorityData(strPriorityCal, out strCalData, 0);  // Send legacy message with no message ID.
                    TimeSpan oTS = DateTime.Now - start;
                    string strTimeMS = oTS.TotalMilliseconds.ToString();
                    oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), (loop + ". cS.getPriorityData"), "GetCalFactors, used time ", strTimeMS, "");
                    cS.DbgWrite(-1, strCalData);  //Print this does not go through event
                }, i);
            }
        }
        return iRet;
    } // MessageRaceTest()

    public uint PriorityRestartTest()
    {
        uint iRet = 0;
        if (Query("Do you want to REBOOT/RESTART target via PRIORITY msg ?", "SELLEZOTester Program"))
        {
            string strPriorityData = "<Data type='ServiceData'> <Msg id='Restart'/> </Data>";
            iRet = cS.sendPriorityData(strPriorityData, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "RESTART TARGET", "", "");
            // Pauses after the restart request before control returns.
            Thread.Sleep(1000); 
        }
        return iRet;
    }

    // Simple test xml stream, sendStreamData
    private uint ConstructAndExecuteStreamingJobTest()
    {
        uint iRet = 0;
        // Define laser timings:
        ushort LaserOnDelay = 10;   // us
        ushort LaserOffDelay = 5;   // us
        ushort LaserPointDelay = 5; // us
                                    // Define scanner timings:
        ushort JumpDelay = 200;     // us
        ushort MarkDelay = 200;     // us
        ushort PolyDelay = 75;      // us
        short ScannerDelay = 75;    // us  
        ushort HostDelay = 150;     // us

        ushort opcode = 2;          // PWM opcode: 0 = OFF   1 = ON   2 = PULSE ON DELAY   3 = PULSE ON FOR DURATION  4 = PULSE OFF
        ushort parameter = 0;       // PWM parameter: Unused in on/off modes. In pulse mode, sets the side-pulse delay or duration (microseconds).

        // Define motion parameters:
        float jumpSpeed = 2000;     // mm/sec
        float markSpeed = 1000;     // mm/sec

        if (Query("Do you want to Execute a Streaming Job test ?", "ExecuteStreamingJob ?"))
        {
            var helper = new CTIXmlHelper(cS);
            /* Set units.
            * All future point coordinates use this units setting. */
            helper.EC_StartPacket();
            helper.EC_BeginJob();                                       // Begin Job Data
            helper.EC_SetJobUnits(JobUnits.JobUnits_mm);

            /* Set laser timings. */
            helper.EC_SetLaserTimingResolution(0.1F);               // 0.1us laser timing resolution
            helper.EC_SetLaserTimings(LaserOnDelay, LaserOffDelay, LaserPointDelay);

            /* Set scanner timings. */
            helper.EC_SetScannerDelays(JumpDelay, MarkDelay, PolyDelay);

            /* Set global laser delays */
            helper.EC_SetLaserDelays(ScannerDelay, HostDelay, opcode, parameter);

            /* Set scanner speed. 
            * Acceleration and contouring values must also be set by 
            * the completion of the job segment definition. */
            helper.EC_SetJumpSpeed(jumpSpeed);
            helper.EC_SetMarkSpeed(markSpeed);

            /* Enable laser. */
            helper.EC_LaserEnable(true);

            /* Execute a vector jump, with z parameter of 0.0 and no Jump Alc comp. */
            float x1 = -20.0F;
            float y1 = -20.0F;
            float z1 = 0.0F;
            // Together with the marks below, this traces a closed 40 x 40 mm square from (-20,-20)
            // through (20,-20), (20,20), (-20,20) and back.
            helper.EC_JumpAbsEx(x1, y1, z1);

            /* Execute a vector mark, with z parameter of 0.0 and no Jump Alc comp. */
            float x2 = 20.0F;
            float y2 = y1;
            float z2 = 0.0F;
            helper.EC_MarkAbsEx(x2, y2, z2);

            /* Execute a vector mark, with z parameter of 0.0 and no Jump Alc comp. */
            float x3 = x2;
            float y3 = 20.0F;
            float z3 = 0.0F;
            helper.EC_MarkAbsEx(x3, y3, z3);

            /* Execute a vector mark, with z parameter of 0.0 and no Jump Alc comp. */
            float x4 = x1;
            float y4 = y3;
            float z4 = 0.0F;
            helper.EC_MarkAbsEx(x4, y4, z4);

            /* Execute a vector mark, with z parameter of 0.0 and no Jump Alc comp. */
            float x5 = x1;
            float y5 = y1;
            float z5 = 0.0F;
            helper.EC_MarkAbsEx(x5, y5, z5);
            // The laser is disabled and the job ended inside the same packet, so the laser is not
            // left enabled after this test.
            helper.EC_LaserEnable(false);
            helper.EC_EndJob();                                         // End Job Data
            helper.EC_EndPacket();

            iRet = helper.EC_SendPacket();
        }
        return iRet;
    } // ConstructAndExecuteStreamingJobTest()

    // Structured stream xml, including sequencing commands, sendStreamData
    private uint ConstructAndExecuteStructuredJobTest()
    {
        uint iRet = 0;

        // Define laser timings:
        ushort LaserOnDelay = 10;   // us
        ushort LaserOffDelay = 5;   // us
        ushort LaserPointDelay = 5; // us
        // Define scanner timings:
        ushort JumpDelay = 200;     // us
        ushort MarkDelay = 200;     // us
        ushort PolyDelay = 75;      // us
        short ScannerDelay = 75;    // us  
        ushort HostDelay = 150;     // us
        ushort opcode = 2;          // PWM opcode: 0 = OFF   1 = ON   2 = PULSE ON DELAY   3 = PULSE ON FOR DURATION  4 = PULSE OFF
        ushort parameter = 0;       // PWM parameter: Unused in on/off modes. In pulse mode, sets the side-pulse delay or duration (microseconds).

        // Define motion parameters:
        float jumpSpeed = 2000;     // mm/sec
        float markSpeed = 1000;     // mm/sec

        if (Query("Do you want to Execute a Structured Job  test?", "ExecuteStructuredJob ?"))
        {
            var helper = new CTIXmlHelper(cS);

            // In a structured packet, segments are only defined; they run in the order given by
            // the sequence at the end.
            helper.EC_StartStructuredPacket();

            helper.EC_StartDeferredSegment("Initialization");           // Start initialization Section

            helper.EC_BeginJob();                                       // Begin Job Data
            /* Set units.
            * All future point coordinates use this units setting. */
            helper.EC_SetJobUnits(JobUnits.JobUnits_mm);

            /* Set laser timings. */
            helper.EC_SetLaserTimingResolution(0.1F);               // 0.1us laser timing resolution
            helper.EC_SetLaserTimings(LaserOnDelay, LaserOffDelay, LaserPointDelay);

            /* Set scanner timings. */
            helper.EC_SetScannerDelays(JumpDelay, MarkDelay, PolyDelay);

            /* Set global laser delays */
            helper.EC_SetLaserDelays(ScannerDelay, HostDelay, opcode, parameter);

            /* Set scanner speed. 
            * Acceleration and contouring values must also be set by 
            * the completion of the job segment definition. */
            helper.EC_SetJumpSpeed(jumpSpeed);
            helper.EC_SetMarkSpeed(markSpeed);

            /* Enable laser. */
            helper.EC_LaserEnable(true);

            helper.EC_EndDeferredSegment();                             // End initialization Section

            /* Define a job segment with name "Do marks" in packet.
            * If previously defined, receiver shall invalidate previous definition
            * before replacing it with definition contained in packet.
            * This command is NOT interpreted until a SEQUENCE is executed.
            * Mixing sequence data and real-time data is strictly forbidden. */
            {
                helper.EC_StartDeferredSegment("Do marks");

                /* Execute a vector jump, with z parameter of 0.0 and no Jump Alc comp. */
                float x1 = -20.0F;
                float y1 = -20.0F;
                float z1 = 0.0F;
                helper.EC_JumpAbsEx(x1, y1, z1);

                /* Execute a vector mark, with z parameter of 0.0 and no Jump Alc comp. */
                float x2 = 20.0F;
                float y2 = y1;
                float z2 = 0.0F;
                helper.EC_MarkAbsEx(x2, y2, z2);

                /* Execute a vector mark, with z parameter of 0.0 and no Jump Alc comp. */
                float x3 = x2;
                float y3 = 20.0F;
                float z3 = 0.0F;
                helper.EC_MarkAbsEx(x3, y3, z3);

                /* Execute a vector mark, with z parameter of 0.0 and no Jump Alc comp. */
                float x4 = x1;
                float y4 = y3;
                float z4 = 0.0F;
                helper.EC_MarkAbsEx(x4, y4, z4);

                /* Execute a vector mark, with z parameter of 0.0 and no Jump Alc comp. */
                float x5 = x1;
                float y5 = y1;
                float z5 = 0.0F;
                helper.EC_MarkAbsEx(x5, y5, z5);

                helper.EC_EndDeferredSegment();
            }

            {
                helper.EC_StartDeferredSegment("Postwork");

                helper.EC_LaserEnable(false);

                helper.EC_EndJob();                                     // End job data

                helper.EC_EndDeferredSegment();
            }


            /* Define a sequence to be executed in the packet. */
            helper.EC_StartSequence(1);                                 // Start Sequence #1

            /* Run the initialization job. Initialization job sets just the laser timings,
            * scanner timings, scanner speeds, and laser enable.
            * This need only be sent once for a given system startup.
            * This job can be commented out if job init has already been
            * run and subsequent jobs to not invalidate the defined timings
            * such that the only required information for job execution are the
            * job segments themselves.
            * This is why sequence definitions are deferred until StartStructuredPacket().
            * After the system is running, only deferred segment definitions and
            * sequences need to be transferred from the host provided there are
            * existing job segments defining laser timings, scanner timings, etc.
            * This case could continue to run Sequence#1. */
            helper.EC_RunSegment("Initialization", 1);

            /* Run the "Do marks" job segment. This is the data that the system is
            * expected to re-run over and over. */
            helper.EC_RunSegment("Do marks", 1);

            helper.EC_RunSegment("Postwork", 1);                        // Run Postwork job

            helper.EC_EndSequence();                                    // End Sequence #1

            helper.EC_EndStructuredPacket();

            iRet = helper.EC_SendStructuredPacket();
        }
        return iRet;
    } // ConstructAndExecuteStructuredJobTest()

    // Structured stream xml, including JumpAndFire list and SettleCheck, sendStreamData
    private uint StructuredJumpAndFireListTest()
    {
        uint iRet = 0;

        if (Query("Do you want to Execute a Structured Jump and Fire List test?", "ExecuteStructuredJob ?"))
        {
            // JumpAndFire Test Parameters:
            String strSegmentName = "test structured jump and fire list";
            ushort laserOnTime = 32000;
            ushort segmentRepeatCount = 32000;
            ushort outputMode = 0;
            ushort LaserOnDelay = 10;   // us
            ushort LaserOffDelay = 5;   // us
            ushort LaserPointDelay = 5; // us
            ushort JumpDelay = 200;     // us
            ushort MarkDelay = 200;     // us
            ushort PolyDelay = 75;      // us
            short ScannerDelay = 75;    // us  
            ushort HostDelay = 150;     // us
            ushort opcode = 2;          // PWM opcode: 0 = OFF   1 = ON   2 = PULSE ON DELAY   3 = PULSE ON FOR DURATION  4 = PULSE OFF
            ushort parameter = 0;       // PWM parameter: Unused in on/off modes. In pulse mode, sets the side-pulse delay or duration (microseconds).

            // Test points.
            // last-point does NOT repeat.  Last-point-1 has delay to stabilize scanners before the first jump.
            JumpAndFirePoint2D[] points =
            {
                new JumpAndFirePoint2D { x = -2, y = -2, laserData = 10 },         //      4--3
                new JumpAndFirePoint2D { x = 2, y = -2, laserData = 20 },          //      |  |
                new JumpAndFirePoint2D { x = 2, y = 2, laserData = 30 },           //      1--2
                new JumpAndFirePoint2D { x = -2, y = 2, laserData = 40 },          //
            };
            // The loop starts at 4 with a bound of 4, so it never runs and only the four points
            // above are sent.
            for (int i = 4; i < 4; i++)
                points[i] = points[i % 4];

            // Define parameters for initialization job:
            float jumpSpeed = 1000;           // job units/sec (unitless)

            var helper = new CTIXmlHelper(cS);

            /* Add SessionTest job initialization xml stream section: */
            helper.EC_StartPacket();

            helper.EC_BeginJob();                                       // Begin Job Data

            /* Set units.
            * All future point coordinates use this units setting. */
            helper.EC_SetJobUnits(JobUnits.JobUnits_mm);

            /* Set laser timings. */
            helper.EC_SetLaserTimingResolution(0.1F);               // 0.1us laser timing resolution
            helper.EC_SetLaserTimings(LaserOnDelay, LaserOffDelay, LaserPointDelay);

            /* Set scanner timings. */
            helper.EC_SetScannerDelays(JumpDelay, MarkDelay, PolyDelay);

            /* Set global laser delays */
            helper.EC_SetLaserDelays(ScannerDelay, HostDelay, opcode, parameter);

            // SetScanHeadSettleCheckMode:
            // @scanHead        :  Default=ScanHead.SH_Head1 for legacy 2D systems, range = SH_MIN ~ SH_MAX
            // @settleTimeout_us:  Default=80 (80us), range = 0x00 ~ 0xffff (0 to 65.536ms)
            // @portSelect      :  Port to use for monitoring.  Default=SettleCheckPort_None - determines
            //                     which port the engine uses for active settle monitoring.
            //                     When SettleCheckPort_None is selected, the ScanHead parameter is ignored.
            // @settleMode      :  Regulaes the behavior of the settle check.  Default=SettleCheckMode_BeforeFiring 
            //                     When SettleCheckMode_BeforeFiring is used, the MOTF engine will monitor every
            //                     streamed jump command received that is a no-jump-and-fire and abort if
            //                     the settle status fails during a no-jump-and-fire.  On a per stream-command
            //                     basis, this mode can be monitored and reversed at will.  This mode is typical
            //                     for jump list and jump & fire list applications.
            //                     When SettleCheckMode_None is used, no monitoring occurs, and the engine will
            //                     not abort if the scanner is not in a settle status.  The settle status for the
            //                     selected port for the head will be recorded in the command header AFTER the
            //                     time the scanner has been commanded to a new position. This mode is typical 
            //                     for jump and mark applications.

            helper.EC_SetScanHeadSettleCheckMode(ScanHead.SH_Head1, 80,
                SettleCheckPort.SettleCheckPort_None, SettleCheckMode.SettleCheckMode_BeforeFiring);

            /* Set scanner speed. 
            * Acceleration and contouring values must also be set by 
            * the completion of the job segment definition. */
            helper.EC_SetJumpSpeed(jumpSpeed);

            /* Jump to start. */
            helper.EC_JumpAbsEx(points[0].x, points[0].y, 0.0f);
            /* Enable laser. */
            helper.EC_LaserEnable(true);

            helper.EC_EndPacket();

            /* Send xml initialization job. */
            iRet = helper.EC_SendPacket();
            // Once the initialization job has enabled the laser, the disable packet below is sent
            // even when the segment fails; the first error is the one returned.
            bool bLaserEnabled = (iRet == Session.ERR_NONE);
            if (iRet == Session.ERR_NONE)
            {
                /* Send segment xml stream JumpAndFireList command 
                 * Note:  Continue incrementing the structured stream message count */
                iRet = SendJumpAndFireListSegment2D(strSegmentName, points, laserOnTime, segmentRepeatCount, outputMode);
                if (iRet == Session.ERR_NONE)
                {
                    /* Execute the above seagment xml: */
                    iRet = ExecuteSegmentJobTest(strSegmentName);
                }
            }
            if (bLaserEnabled)
            {
                /* Start of final laser disable Job .... Send final laser disable job. */
                helper.EC_StartPacket();

                /* Disable laser. */
                helper.EC_LaserEnable(false);
                helper.EC_EndJob();

                helper.EC_EndPacket();

                uint iDisableRet = helper.EC_SendPacket();
                if (iRet == Session.ERR_NONE)
                    iRet = iDisableRet;
            }
        }
        return iRet;
    } // StructuredJumpAndFireListTest()


    // Structured stream xml, including JumpAndDrill, sendStreamData
    private uint StructuredJumpAndDrillListTest()
    {
        uint iRet = 0;

        if (Query("Do you want to Execute a Structured Jump and Drill List test?", "ExecuteStructuredJob ?"))
        {
            // JumpAndFire Test Parameters:
            String strSegmentName = "test structured jump and drill list";
            ushort laserOnTime = 200;
            ushort laserFireMode = 0;
            ushort LaserOnDelay = 10;   // us
            ushort LaserOffDelay = 5;   // us
            ushort LaserPointDelay = 5; // us
            ushort JumpDelay = 200;     // us
            ushort MarkDelay = 200;     // us
            ushort PolyDelay = 75;      // us
            short ScannerDelay = 75;    // us  
            ushort HostDelay = 150;     // us
            ushort opcode = 2;          // PWM opcode: 0 = OFF   1 = ON   2 = PULSE ON DELAY   3 = PULSE ON FOR DURATION  4 = PULSE OFF
            ushort parameter = 0;       // PWM parameter: Unused in on/off modes. In pulse mode, sets the side-pulse delay or duration (microseconds).

            // Test points.
            // last-point does NOT repeat.  Last-point-1 has delay to stabilize scanners before the first jump.
            JumpAndDrillPoint[] points =
            {
                new JumpAndDrillPoint { x = -2, y = -2 },         //      4--3
                new JumpAndDrillPoint { x = 2, y = -2 },          //      |  |
                new JumpAndDrillPoint { x = 2, y = 2 },           //      1--2
                new JumpAndDrillPoint { x = -2, y = 2 },          //
            };
            for (int i = 4; i < 4; i++)
                points[i] = points[i % 4];

            // Define parameters for initialization job:
            float jumpSpeed = 1000;           // job units/sec (unitless)

            var helper = new CTIXmlHelper(cS);

            /* Add SessionTest job initialization xml stream section: */
            helper.EC_StartPacket();

            helper.EC_BeginJob();                                       // Begin Job Data

            /* Set units.
            * All future point coordinates use this units setting. */
            helper.EC_SetJobUnits(JobUnits.JobUnits_mm);

            /* Set laser timings. */
            helper.EC_SetLaserTimingResolution(0.1F);              // 0.1us laser timing resolution
            helper.EC_SetLaserTimings(LaserOnDelay, LaserOffDelay, LaserPointDelay);

            /* Set scanner timings. */
            helper.EC_SetScannerDelays(JumpDelay, MarkDelay, PolyDelay);

            /* Set global laser delays */
            helper.EC_SetLaserDelays(ScannerDelay, HostDelay, opcode, parameter);

            // Unlike the jump-and-fire test, this monitors settle on the GSB status port.
            helper.EC_SetScanHeadSettleCheckMode(ScanHead.SH_Head1, 80,
                SettleCheckPort.SettleCheckPort_GSBStatus, SettleCheckMode.SettleCheckMode_BeforeFiring);

            /* Set scanner speed. 
            * Acceleration and contouring values must also be set by 
            * the completion of the job segment definition. */
            helper.EC_SetJumpSpeed(jumpSpeed);

            /* Jump to start. */
            helper.EC_JumpAbsEx(points[0].x, points[0].y, 0.0f);
            /* Enable laser. */
            helper.EC_LaserEnable(true);

            helper.EC_EndPacket();

            /* Send xml initialization job. */
            iRet = helper.EC_SendPacket();
            // As in the jump-and-fire test, an enabled laser is always disabled again.
            bool bLaserEnabled = (iRet == Session.ERR_NONE);
            if (iRet == Session.ERR_NONE)
            {
                /* Send segment xml stream JumpAndDrillList command */
                iRet = SendJumpAndDrillListSegment(strSegmentName, points, laserOnTime, laserFireMode, 0, 0);
                if (iRet == Session.ERR_NONE)
                {
                    /* Execute the above seagment xml: */
                    iRet = ExecuteSegmentJobTest(strSegmentName);
                }
            }
            if (bLaserEnabled)
            {
                /* Start of final laser disable Job .... Send final laser disable job. */
                helper.EC_StartPacket();

                /* Disable laser. */
                helper.EC_LaserEnable(false);
                helper.EC_EndJob();

                helper.EC_EndPacket();

                uint iDisableRet = helper.EC_SendPacket();
                if (iRet == Session.ERR_NONE)
                    iRet = iDisableRet;
            }
        }
        return iRet;
    } // StructuredJumpAndDrillListTest()


    /// <summary>
    /// Runs the tests in a fixed order and stops at the first one that returns non-zero; a test the
    /// operator declines returns 0 and the loop moves on. The restart step is offered once after
    /// the loop ends.
    /// </summary>
    public bool SessionTest()
    {
        try
        {
            while (true)
            {
                uint iRet;
                if ((iRet = SetInterlocksTest()) != Session.ERR_NONE)              // SessionManager.hpp
                // Note:  SetInterlocks and SetDigital Inputs not in server .h file or .cpp ExecutePriorityMessage()
                    break;
                if ((iRet = SetDigitalInputsTest())!= Session.ERR_NONE)            // SessionManager.hpp
                    break;
                if ((iRet = SetJobTransformsTest()) != Session.ERR_NONE)           // SELLEZOInterface.hpp
                    break;
                if ((iRet = ReadWriteFixedDataTest()) != Session.ERR_NONE)         //
                    break;
                if ((iRet = ExecuteSavedFileTest()) !=Session.ERR_NONE)            //
                    break;

                // Command Service:
                if ((iRet = ExecuteLocalJobTest()) !=Session.ERR_NONE)             // CommandService.hpp
                    break;
                if ((iRet = GetRegistersTest()) !=Session.ERR_NONE)                // CommandService.hpp
                    // Note:  GetRegister not in server .h file or .cpp ExecutePriorityMessage()
                    // Note:  GetRegister duplicated in Session.Cpp
                    break;
                if ((iRet = MessageRaceTest()) != Session.ERR_NONE)               // CommandService.hpp
                    break;
                // Stream Service
                if ((iRet = ConstructAndExecuteStreamingJobTest()) != Session.ERR_NONE)  // StreamService.hpp
                    break;
                if ((iRet = ConstructAndExecuteStructuredJobTest()) !=Session.ERR_NONE)
                    break;
                if ((iRet = StructuredJumpAndFireListTest()) != Session.ERR_NONE)
                    break;
                if ((iRet = StructuredJumpAndDrillListTest()) != Session.ERR_NONE)
                    break;
                if (Query("********** DO YOU WANT TO REPEAT THE Session TESTS ?  ************", "SELLEZOTester Program"))
                    continue;
                break;
            } // while(true)
            // Domain Service:
            PriorityRestartTest();
        } // try 
        catch (Exception Oops)
        {
            // After an exception the session is logged out here, its address is cleared so that a
            // later Login logs in again, and the method returns false.
            cS.DbgWrite(0, "Unexpected SELLEZOSession Server exception: " + Oops.Message + "\n");
            cS.DbgWrite(0, "\n\n Exiting test.  logoutSession( ) .......\n");
            cS.logoutSession(SELLEZO_TIMEOUT);
            _strAddress = "";
            return false;
        }
        return true;
    } // .. SessionTest()

    /// <summary>
    /// Only Admin (10) and Control (5) data name other files. Admin sets the Control storage name;
    /// Control sets the names for indices 2 to 8.
    /// </summary>
    public void UpdateStorageNames(string strFixedData, int iFixedDataType)
    {
        if (iFixedDataType == (int)(eFixedDataType.ADMIN)){ // 10 == Admin
            oECUtils.ReadFromXML(strFixedData, 0, "ControlFile", null, out strStorageName[1]);
        }
        else if (iFixedDataType == (int)(eFixedDataType.CONTROL)){ // 5 == Control
            oECUtils.ReadFromXML(strFixedData, 0, "LensFile", null, out strStorageName[2]);
            oECUtils.ReadFromXML(strFixedData, 0, "LaserFile", null, out strStorageName[3]);
            oECUtils.ReadFromXML(strFixedData, 0, "UserFile", null, out strStorageName[4]);
            oECUtils.ReadFromXML(strFixedData, 0, "CorrFile1", null, out strStorageName[5]);
            oECUtils.ReadFromXML(strFixedData, 0, "PerformanceFile", null, out strStorageName[6]);
            oECUtils.ReadFromXML(strFixedData, 0, "ServoFile", null, out strStorageName[7]);
            oECUtils.ReadFromXML(strFixedData, 0, "VectorFile", null, out strStorageName[8]);
        }
        else // default or unhandled data types.  Leave storage name unchanged.
            return;
        cS.DbgWrite(0, "\nUpdateStorageNames: \n");
        for (int i = 0; i < FIXEDDATACOUNT; i++)
        {
            cS.DbgWrite(0, strStorageName[i] + "\n");
        }
    }

    // Return fixeddata XML.
    public uint ReadFixedData(out string strFixedData, int iFixedDataType, string strStorageName)
    {
        strFixedData = "";
        uint iRet = 1; // Init as an error until util function returns 0 = NO_ERROR;
        // Masks to the low 16 bits before the request.
        iRet = cS.requestFixedData(iFixedDataType & 0xffff, strStorageName, out strFixedData, SELLEZO_TIMEOUT);
        oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.requestFixedData", strStorageName, iFixedDataType.ToString("X").PadLeft(8, '0'), strFixedData);
        // Update strFixedDataName cache if read talk good.
        if (iRet == Session.ERR_NONE) { 
            UpdateStorageNames(strFixedData, iFixedDataType);
        }
        return iRet;
    }

    /* Download fixeddata XML. */
    public uint WriteFixedData(string strFixedData, int iFixedDataType, string strStorageName)
    {
        uint iRet = 0;
        int iTimeOut = 100; // 10sec
        // Polling runs in 100 ms steps, so 100, 200 and 600 steps are about 10, 20 and 60 seconds.
        // FixedDataType(int) casts the numeric code, so 13 is CORRECTION and 5 is CONTROL.
        if (eFixedDataType.CORRECTION == FixedDataType(iFixedDataType)) iTimeOut = 200; // 20sec
        if (eFixedDataType.CONTROL == FixedDataType(iFixedDataType)) iTimeOut = 600; // 60sec
        // Cleared before the send so that an event from an earlier write cannot end this wait
        // early.
        bFixedDataEventArrived = false;
        iRet = cS.sendFixedData(strFixedData, strStorageName, SELLEZO_TIMEOUT);
        oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendFixedData", strStorageName, "", strFixedData);
        if (iRet == Session.ERR_NONE) // No send talk error.
        {
            int iWaitCount = 0;
            while (!bFixedDataEventArrived)
            {
                Thread.Sleep(100);   // Wait .1 second in Handler can be called at any time after write() contake done
                // A timeout is only logged; iRet still reports the send result, 0 on success.
                if (iWaitCount++ > iTimeOut)
                {
                    cS.DbgWrite(0, "TIMEOUT: " + (iTimeOut / 10).ToString() + " sec waiting for FixedData Event Done.\n");
                    break;
                }
            }
        }
        return iRet;
    }

    // Shared routiune with SELLEZOSessionClient.csproj client program:
    public void GetRegistersThread(Object statusInfo)
    {
        uint i_Err = 0;
        String strPriorityData = "<Data type='ServiceData' rev='1.0'> <Msg id='GetRegisters'/> </Data>";      // raw='false' forces decoding of Enums to text.
        // Loops with no delay until bReadRegisters is cleared.
        while (bReadRegisters)
        {
            // Obtain older Registers data (not committed from FPGA):
            String strRegData;
            i_Err = cS.getPriorityData(strPriorityData, out strRegData, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(i_Err, cS.GetErrorCodeDescription(i_Err), "cS.getPriorityData", "GetRegisters", "", "");
        }
    }

    // Find the PelnoRel SELLEZO root directory.  
    // Search the current local application folder to capture current environment, such as user Program Files or x86/Programs.
    private static string ProgramFilesx86()   //Common x86 Programs Directory
    {
        string programFileDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles); // local Program Files (x86)
        string env86 = programFileDir; // assume x86 or x86 environment.
        string localDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); // local drive or user folder of application running program.
        // A 64-bit process, or a 32-bit process on a 64-bit OS where PROCESSOR_ARCHITEW6432 is
        // set, also considers the x86 Program Files folder.
        if (8 == IntPtr.Size || !String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))
        {
            env86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)"); //x64 environment
        }
        // Returns whichever Program Files folder contains the running program, preferring the
        // longer path when both match as prefixes.
        if (localDir.StartsWith(env86))  // Found in x64 environment
        {
            if ((programFileDir.Length > env86.Length) && (localDir.StartsWith(programFileDir))) // Found long version in x64 environment
                return programFileDir;
            return env86;
        }
        return programFileDir;  // Found version in this environment or we are not sure what the local environment is but this is the best we can do.
    }

    // Find the PelnoRel SELLEZO root directory.
    // For Visual Studio debug runs, the local directory is the entire path to ExSYS project directory i.e. f:\SELLEZO\Development\SELLEZO\Tests\SELLEZOControlTest\SELLEZOControlTest\bin\Debug\
    // A more generic solution would be to use the files in the project directory to do the search.
    // Use Environment string variable to capture developer settings and find the SELLEZO Root.  
    private static string SELLEZORootWithBackslash()
    {
        // The CTI_SELLEZO_ROOT variable wins if it is set; its value is used as given, so it must
        // already end with a backslash.
        string programFileDir = Environment.GetEnvironmentVariable("CTI_SELLEZO_ROOT"); // local Program Files (x86)
        if (String.IsNullOrEmpty(programFileDir))
        {
            programFileDir = ProgramFilesx86() + @"\PelnoRel\SELLEZO\";
        }
        return programFileDir;  // Found version in this environment
    }

    public uint ExecuteFile(string strPath, string strFileName)
    {
        uint iRet = 0;
        cS.DbgWrite(0, "Prepare Reading and executing job file: " + strFileName + " \n\n");
        // An empty name becomes DefaultJob.xml, and a name without a dot gets ".xml" added.
        if (strFileName == "")
            strFileName = "DefaultJob.xml";
        if (!strFileName.ToLower().Contains("."))
            strFileName += ".xml";

        // Matches the extension without regard to case; any other extension returns 1 with no
        // send.
        if (strFileName.ToLower().EndsWith(".xml"))  // not case sensitive
            iRet = ExecuteXMLFile(strPath, strFileName);
        else if (strFileName.ToLower().EndsWith(".log"))
            iRet = ExecuteLOGFile(strPath, strFileName);
        else if (strFileName.ToLower().EndsWith(".job"))
            iRet = ExecuteJOBFile(strPath, strFileName);
        else
            iRet = 1;
        // The suspend, resume, abort and stop prompts are offered only after a successful run, and
        // each one overwrites iRet.
        if (iRet != Session.ERR_NONE)
            return iRet;
        // Suspend/Resume JOB:
        if (Query("Do you want to SUSPEND JOB ?", "SELLEZOTester Program"))
        {
            string strMsg = "<Data type='ServiceData'> <Msg id='Suspend'/> </Data>";


            iRet = cS.sendPriorityData(strMsg, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "SUSPEND JOB", "", "");
        }
        if (Query("Do you want to RESUME JOB ?", "SELLEZOTester Program"))
        {
            string strMsg = "<Data type='ServiceData'> <Msg id='Resume'/> </Data>";
            iRet = cS.sendPriorityData(strMsg, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "RESUME JOB", "", "");
        }
        // Abort:
        if (Query("Do you want to ABORT JOB ?", "SELLEZOTester Program"))
        {
            string strMsg = "<Data type='ServiceData' rev='1.0'> <Msg id='Abort' reason='Job'/> </Data>";
            iRet = cS.sendPriorityData(strMsg, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "ABORT JOB", "", "");
            Thread.Sleep(1000);
        }
        if (Query("Do you want to Stop Current Sequence?", "SELLEZOTester Program"))
        {
            string strMsg = "<Data type='ServiceData'> <Msg id='StopCurrentSequence'/> </Data>";
            iRet = cS.sendPriorityData(strMsg, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "StopCurrentSequence", "", "");
        }
        if (Query("Do you want to Stop All Sequences?", "SELLEZOTester Program"))
        {
            string strMsg = "<Data type='ServiceData'> <Msg id='StopAllSequences'/> </Data>";
            iRet = cS.sendPriorityData(strMsg, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "StopAllSequences", "", "");
        }
        return iRet;
    } // ExecuteFile()

    public uint ExecuteXMLFile(string strPath, string strFileName)
    {
        uint iRet = 0;
        int i;
        string strLine;
        uint uiStreamTimeout;
        try
        {
            StreamReader strmReader = new StreamReader(strPath + strFileName);
            // Stores the file content in strTstJobStream, so the data event retry resends this
            // file.
            strTstJobStream = strmReader.ReadToEnd();
            strmReader.Close();
        }
        catch (Exception error)
        {
            cS.DbgWrite(0, "ERROR: Unable to read file: " + strPath + strFileName);
            cS.DbgWrite(0, error.Message);
            return 1;
        }

        // Save JobData from file to disk and flash storage:....Locations: 2 = Temp, 1 USB, 0 = Storage.
        if (Query("Do you want to test saveJobData() w/ selected Job file ?", "SELLEZOTester Program"))
        {
            // Location 0 is given a fixed absolute path, while locations 1 and 2 take the bare
            // file name.
            iRet = cS.saveJobData(0, @"c:\Program Files (x86)\PelnoRel\SELLEZO\SampleTestJobs\" + strFileName, strTstJobStream, 0, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.saveJobData", "to LOCAL DRIVE", strFileName, "");

            iRet = cS.saveJobData(1, strFileName, strTstJobStream, 0, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.saveJobData", "to FLASH", strFileName, "");

            iRet = cS.saveJobData(2, strFileName, strTstJobStream, 0, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.saveJobData", "to USB", strFileName, "");

            // Return xml containing a list of job file names.....Locations: 0 = Storage, 1=Temporary, 2=USB
            int i_Count = 0;
            string strJobNameList1; // For Error Messaging.
            iRet = cS.requestJobNameList(1, out i_Count, out strJobNameList1, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.requestJobNameList", i_Count.ToString(), "in FLASH", strJobNameList1);
            iRet = cS.requestJobNameList(2, out i_Count, out strJobNameList1, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.requestJobNameList", i_Count.ToString(), "in USB", strJobNameList1);
        }

        cS.DbgWrite(0, "\n\nEnter number of times to test sendStreamData( ) w/ selected Job file (1) > ");
        strLine = System.Console.ReadLine();
        if (strLine == "") i = 1;
        else i = Convert.ToInt32(strLine);

        cS.DbgWrite(0, "\n\nEnter number of seconds before a sendStreamData( ) TIMEOUT occurs (15) > ");
        strLine = System.Console.ReadLine();
        if (strLine == "") uiStreamTimeout = 15;
        else uiStreamTimeout = Convert.ToUInt32(strLine);

        if (Query("Do you want to stress-test the system by launching GET REGISTER THREAD while running your sendStreamData() loop?", "SELLEZOTester Program"))
        {
            try
            {
                // The thread runs until bReadRegisters is cleared after the send loop; it is set
                // here, before the thread starts, so a send loop that ends first still stops it.
                bReadRegisters = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(GetRegistersThread));
            }
            catch (Exception error)
            {
                cS.DbgWrite(0, error.Message);
            }
        }

        cS.DbgWrite(0, "\n\nCalling sendStreamData( ) " + i.ToString() + " times. \n");
        cS.DbgWrite(0, "    with " + uiStreamTimeout.ToString() + " seconds communication TIMEOUT. \n");
        // A count of 0 or a negative count sends nothing and returns the earlier iRet.
        for (int j = 0; j < i; j++)
        {
            // Send the stream data.
            iRet = cS.sendStreamData(strTstJobStream, uiStreamTimeout);

            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendStreamData", Convert.ToString(j), "", "");
        }
        bReadRegisters = false;
        return iRet;
    }
    
    public uint ExecuteLOGFile(string strPath, string strFileName)
    {
        uint iRet = 0;
        try // Read data from LOG file.
        {
            cS.DbgWrite(0, "\n\nEnter number of times to loop sendStreamData( ) w/ selected Job file (1) > ");
            int i;
            string strLine;
            strLine = System.Console.ReadLine();
            if (strLine == "") i = 1;
            else i = Convert.ToInt32(strLine);
            cS.DbgWrite(0, "\n\nEnter number of seconds before a sendStreamData( ) TIMEOUT occurs (15) > ");
            strLine = System.Console.ReadLine();
            // Overwrites the shared SELLEZO_TIMEOUT, so every later call in the session uses this
            // value.
            if (strLine == "") SELLEZO_TIMEOUT = 15;
            else SELLEZO_TIMEOUT = Convert.ToUInt32(strLine);
            for (int j = 0; j < i; j++)      // Loop to test save 2 Mpts Job files from target: same job file sent, overwritten, and stored with a different name.
            {
                StreamReader reader = new StreamReader(strPath + strFileName);
                // Read 1st MessageCount value.
                strTstJobStream = ""; // Clear for next stream sendStreamData( ) call.
                string strReadLine = reader.ReadLine();
                while(strReadLine != null)
                {
                    // Lines containing "*************" separate messages. Text before the first
                    // separator is collected, and the accumulated text is sent whenever a
                    // separator is reached; text after the last separator is never sent.
                    if (strReadLine.Contains("*************")){
                        // End of a section.  i.e. break xml stream at this point.
                        // Send out ...reading file section
                        if (strTstJobStream.Length > 0)  // Ignore 1st time through.
                        {
                            iRet = cS.sendStreamData(strTstJobStream, SELLEZO_TIMEOUT);
                            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendStreamData", "", "", "");
                        }
                                strTstJobStream = ""; // Clear for next stream sendStreamData( ) call.
                             }
                    else {
                        // Lines are joined without line breaks.
                        strTstJobStream += strReadLine;    // Append current line to stream xml.
                             }
                    strReadLine = reader.ReadLine();
                    if (iRet != Session.ERR_NONE)
                        break;
                }
                reader.Close();
                if (iRet != Session.ERR_NONE)
                    break;
            }
        }
        catch (Exception error) {
            cS.DbgWrite(0, "ERROR: Unable to read file: " + strPath + strFileName);
            cS.DbgWrite(0, error.Message);
            return 1;
        }
        return iRet;
    }

    public uint ExecuteJOBFile(string strPath, string strFileName)
    {
        uint iRet = 0;
        
        // copyJobData() method to transfer miniscan job file to the MD-X1000:
        if (Query("Do you want to test copyJobData () w/ selected Job file ?", "SELLEZOTester Program"))
        {
            // The install location index is the first argument: 1 here and 2 below, matching the
            // "to FLASH" and "to USB" labels.
            iRet = cS.copyJobData(1, strPath + strFileName, SELLEZO_TIMEOUT);
            // stores in Master: int install_dir, string input_file, ulong timeout_ms
            // where install_dir is 0 for SELLEZO_STORAGE_MD_DIR, 1 for SELLEZO_STORAGE_MD_files_DIR, 2 for SELLEZO_STORAGE_MD_SCAN_DIR and 3 for SELLEZO_STORAGE_MD_LPFF_DIR. 
            // Scanner: int install_dir, string input_file, ulong timeout_ms
            // where install_dir is ALWAYS 0 (other files will be clipped to base dir/file name).
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.copyJobData ", "to FLASH", strPath + strFileName, "");

            iRet = cS.copyJobData(2, strPath + strFileName, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.copyJobData ", "to USB", strPath + strFileName, "");

            // Return xml containing a list of job file names.
            int i_Count = 0;
            string strJobNameList1;
            iRet = cS.requestJobNameList(1, out i_Count, out strJobNameList1, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.requestJobNameList", i_Count.ToString(), "in FLASH", strJobNameList1);
            iRet = cS.requestJobNameList(2, out i_Count, out strJobNameList1, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.requestJobNameList", i_Count.ToString(), "in USB", strJobNameList1);
        }
        // sendJobData() method to transfer miniscan job file to the MD-X1000:
        // Note:  Scanner executes jobs that fill the image in one go without allowing sendStreamData() calls, so no 2d image can be built real-time.
        if (Query("Do you want to test sendJobData () w/ selected Job file ?", "SELLEZOTester Program"))
        {
            iRet = cS.sendJobData(strPath + strFileName, SELLEZO_TIMEOUT);
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendJobData ", "to FLASH", strPath + strFileName, "");
        }
        return iRet;
    }

    /// <summary>
    /// The parameter order is name, points, on-time, on-delay, mode; callers pass
    /// segmentRepeatCount as laserOnDelay. A null array returns 0 as if it had succeeded.
    /// </summary>
    private uint SendJumpAndFireListSegment2D(string strSegmentName, JumpAndFirePoint2D[] points, ushort laserOnTime, ushort laserOnDelay, ushort outputMode)
    {
        if (points == null)
            return 0;
        // The count is cast to ushort, so more than 65535 points would wrap around.
        ushort pointCount = (ushort)points.Length;
        float[] x = new float[pointCount];
        float[] y = new float[pointCount];
        uint[] laserData = new uint[pointCount];
        for (int i = 0; i < points.Length; i++)
        {
            x[i] = points[i].x;
            y[i] = points[i].y;
            laserData[i] = (uint)points[i].laserData;
        }
        // Passing null for z sends a 2D list through the 3D call.
        return cS.sendJumpAndFireListSegment3D(pointCount, x, y, null, laserData, outputMode, laserOnDelay, laserOnTime, strSegmentName);
    }

    private uint SendJumpAndDrillListSegment(string strSegmentName, JumpAndDrillPoint[] points, ushort laserOnTime, ushort laserFireMode, ushort laserSyncPin, ushort laserSyncPinState)
    {
        if (points == null)
            return 0;  // Ignore empty points file.
        ushort pointCount = (ushort)points.Length;
        // Initialize arrays once for all requested segmentRepeatCounts.
        float[] x = new float[pointCount];
        float[] y = new float[pointCount];
        

        // Build arrays of points:
        for (int i = 0; i < points.Length; i++)
        {
            x[i] = points[i].x;
            y[i] = points[i].y;           
        }
        return cS.sendJumpAndDrillListSegment(pointCount, x, y, laserOnTime, laserFireMode, laserSyncPin, laserSyncPinState, strSegmentName);
    }

    /// <summary>
    /// Wraps a single already-defined segment in sequence 1 and runs it once.
    /// </summary>
    private uint ExecuteSegmentJobTest(string strSegmentName)
    {
        var helper = new CTIXmlHelper(cS);

        /* Send data packet with all segments. */
        helper.EC_StartStructuredPacket();

        helper.EC_StartSequence(1);
        helper.EC_RunSegment(strSegmentName, 1);      // The jump and drill list
        helper.EC_EndSequence();

        helper.EC_EndStructuredPacket();

        return helper.EC_SendStructuredPacket();
    }

    private string InputBox(String prompt, String preInput = "")
    {
        // Clicking OK or Cancel sets DialogResult and closes the dialog; anything other than OK
        // returns an empty string.
        Form promptBox = new Form {Size = new Size(400, 200)};

        TextBox box = new TextBox();
        box.Multiline = true;
        box.Margin = new Padding(10);
        box.Text = preInput;
        box.Dock = DockStyle.Fill;
        promptBox.Controls.Add(box);

        Label text = new Label();
        text.Text = prompt;
        text.Margin = new Padding(10);
        text.Dock = DockStyle.Top;
        promptBox.Controls.Add(text);

        Button ok = new Button();
        ok.Text = "OK";
        ok.Margin = new Padding(10);
        ok.Dock = DockStyle.Bottom;
        ok.DialogResult = DialogResult.OK;
        promptBox.Controls.Add(ok);

        Button cancel = new Button();
        cancel.Text = "Cancel";
        cancel.Margin = new Padding(10);
        cancel.Dock = DockStyle.Bottom;
        cancel.DialogResult = DialogResult.Cancel;
        promptBox.Controls.Add(cancel);

        String returnData = "";
        if (promptBox.ShowDialog() == DialogResult.OK)
        {
            returnData = box.Text;
        }

        return returnData;
    }

    // *************** Event Handling *****************
   
   private void cS_OnConnectionEvent(String pstrName, bool pbConnected)
    {
        cS.DbgWrite(-1, "<<=== cS_OnConnectionEvent:  pstrName= " + pstrName +
            " pbConnected= " + pbConnected + "\n");
    }//func cS_OnConnectionEvent

    private void cS_OnMessageEvent(uint puiPayloadHigh, uint puiPayloadLow)
    {
        cS.DbgWrite(-1, "\n <== OnMessageEvent: PayLoadHigh LoBits=" + (puiPayloadHigh & 0xffff) 
            + " (0x" + (puiPayloadHigh & 0xffff).ToString("X4") + ") : HiBits=" + (puiPayloadHigh >> 16) 
            + " (0x" + (puiPayloadHigh >> 16).ToString("X4") + "),\n\tPayLoadLow= " + puiPayloadLow
            + "(0x" + puiPayloadLow.ToString("X8") + ")");
        
        // The low 16 bits of the high payload select the command; for 0x5040 the upper 16 bits
        // carry the event code.
        uint cmdKey = puiPayloadHigh & 0xffff;
        switch (cmdKey)
        { 
            case 0x41:
                cS.DbgWrite(-1, " <=Busy");
                break;
            case 0x42:
                cS.DbgWrite(-1, " <=Free");
                break;
            case 0x5040:
                uint iUpperDecoded = puiPayloadHigh >> 16;
                switch (iUpperDecoded)
                {
                    case 6:             // AppEvProgress
                        cS.DbgWrite(-1, " <=MarkProgress 0x" + puiPayloadLow.ToString("X4"));
                        break;
                    case 7:             // AppEvProgress2
                        cS.DbgWrite(-1, " <=CycleProgress 0x" + puiPayloadLow.ToString("X4"));
                        break;
                    case 8:             // AppEvDigitalInput
                        // A non-zero upper half of the low payload means the input is high; the
                        // lower 16 bits are printed in both cases.
                        if ((puiPayloadLow & 0xffff0000) == 0)
                            cS.DbgWrite(-1, " <=DigInpLOW " + (puiPayloadLow & 0xffff));
                        else
                            cS.DbgWrite(-1, " <=DigInpHI " + (puiPayloadLow & 0xffff));
                        break;
                    case 15:            // AppEvFixedDataDone
                        cS.DbgWrite(-1, " <=FixedDataDone");
                        // Releases the polling wait in WriteFixedData.
                        bFixedDataEventArrived = true;
                        // UpdateStorageNames(); Called by Read/Write FixedData() functions.
                        break;
                    case 17:            // AppEvDfmMoveDone
                        cS.DbgWrite(-1, " <=DFMMoveDone");
                        break;
                    case 9001:          // Aborted
                        cS.DbgWrite(-1, " <=Aborted\n");
                        break;
                    case 9021:          // Interlock
                        cS.DbgWrite(-1, " <=Interlock 0x" + (puiPayloadLow & 0xffff).ToString("X4"));
                        // Stop job execution for safety.
                        String strKillMsg = "<Data type='ServiceData' rev='1.0'> <Msg id='Abort' reason='Job'/> </Data>";
                        // Each interlock event sends an abort from inside the event handler.
                        uint iRet = cS.sendPriorityData(strKillMsg, SELLEZO_TIMEOUT);
                        oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendPriorityData", "ABORT JOB", "", "");
                        break;
                    case 0xA678:        // Exception detail in the low word
                        switch (puiPayloadLow & 0xffff)
                        {
                            case 9004:
                                cS.DbgWrite(-1, " <=BadOpcode");
                                break;
                            case 9011:
                                cS.DbgWrite(-1, " <=Wait4IO_Timeout");
                                break;
                            default:
                                cS.DbgWrite(-1, " <=Exeption 0x" + (puiPayloadLow & 0xffff).ToString("X"));
                                break;
                        }
                        break;
                    default:
                        // Names are looked up in AppEvents first, then ServerEvents; if neither
                        // has one, the name is left empty.
                        string strCode = Enum.GetName(typeof(AppEvents), iUpperDecoded);
                        if (string.IsNullOrEmpty(strCode))
                            strCode = Enum.GetName(typeof(ServerEvents), iUpperDecoded);
                        strCode = " UnDecoded Event Code: " + strCode + "\n";
                        cS.DbgWrite(-1, strCode);
                        break;
                }
                break;
            default:
                break;
        }
    }//func cS_OnMessageEvent

    private void cS_OnDataEvent(uint puiDataID, uint puiErrorCode, string pstrData)
    {
        cS.DbgWrite(-1, "<<=== cS_OnDataEvent:  puiDataID= " +
           Convert.ToString((Int64)puiDataID, 16) +
           " puiErrorCode= " + Convert.ToString((Int64)puiErrorCode, 16) +
           "\n\tpstrData='" + pstrData.TrimEnd('\0') + "'" + "\n");
        int i = 0;  //Used for sendStreamData( ) messages, but can be added to other xml data calls....to differentate multiple calls.
        // On data ID 2 with error code 5 the handler resends strTstJobStream immediately, which is
        // the last job stream loaded.
        if ((puiDataID == (uint)DataEventDataId.ServerErrors) && (puiErrorCode == 5))
        {
            cS.DbgWrite(0, "\n****** Retrying last job after an FPGA sendData() Timeout and Abort.\n");
            uint iRet = cS.sendStreamData(strTstJobStream, SELLEZO_TIMEOUT);  // Retry the send
            oECUtils.DisplayErr(iRet, cS.GetErrorCodeDescription(iRet), "cS.sendStreamData", Convert.ToString(i), "", "");
        }
    }//func cS_OnDataEvent
}
