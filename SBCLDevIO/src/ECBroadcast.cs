/*
 * Finds controllers on the network and reads their broadcast data through a Broadcast object. The
 * constructor attaches one broadcast client for each local IP address, keeping the client IDs in
 * ClientIDs and the matching addresses in lstLocalIPAddresses. SearchSMCs first attaches any
 * addresses that have appeared since, then polls every client and joins their server lists.
 * ReadSysInfo and ReadStatInfo ask the clients in order for one controller's data, and ReadSysInfo
 * also copies the system fields into the public strCurr and iCurr fields. Detach is meant to run
 * last, clearing and releasing every client.
 */
using System;
using System.Collections;
using System.Threading;
using Cti;
using CamTech.ECUtilsMain;
using CamTech.BroadcastMain;

/////////////////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////////////////

public class ECBroadcast
{
   // Generic stuff.
   private ECUtils     oECUtils; 

   // Interface to ECD server used to search for ECs.
   private Broadcast   oBroadcast;
   /// <summary>
   /// Receives each new client ID from clientAttachBroadcast. After attaching it is set back to the
   /// first ID in ClientIDs, and that ID is the one ClearBroadcastList uses.
   /// </summary>
   private int         piClientId             = -1;
   /// <summary>
   /// Client IDs in attach order, one for each address in lstLocalIPAddresses; both lists grow
   /// together and only when an attach succeeds.
   /// </summary>
   private ArrayList   ClientIDs              = new ArrayList();
   private ArrayList   lstLocalIPAddresses    = new ArrayList();

   /// <summary>
   /// Group address and port passed unchanged to every clientAttachBroadcast call.
   /// </summary>
   private string      strBroadcastAddress    = "224.168.100.2";   
   private int         iBroadcastPortNumber   = 11000;   

   // Interface to the EC we are working with.
   //    Server's current values read from the system info broadcast.
   public string   strCurrServerVer;
   public string   strCurrFpgaVer;
   public string   strCurrObjExtVer;
   public string   strCurrECAddress;
   public string   strCurrNetMask;
   public string   strCurrMSN;
   public int      iCurrECPortNumber;
   /// <summary>
   /// Reset to 128 at the start of every ReadSysInfo call and replaced only when a reply is parsed.
   /// </summary>
   public int      iCurrStateCode;
   public int      iCurrFreePermStorage;

   /////////////////////////////////////////////////////////////////////////
   /////////////////////////////////////////////////////////////////////////

   public ECBroadcast(ECUtils poECUtils)
   {
      oECUtils = poECUtils;

      strCurrECAddress = "";
      iCurrECPortNumber = 0;
      iCurrStateCode = 0;

      try 
      {
         oECUtils.LogWrite(0, "Creating BROADCAST object. ");
         oBroadcast = Broadcast.Instance;     
         
         // Any exception from getting the instance or attaching is logged and swallowed, so
         // construction completes even when no client is attached.
         AttachAllLocalIPAddresses();
      }
      catch(Exception e) 
      {
         oECUtils.LogWrite(0, "\r\nUnexpected SELLEZOBroadcast server exception: " + e.Message);
      }
   }

   // *******************************************************************
   // *******************************************************************

   public void Detach ()
   {
      oECUtils.LogWrite(0, "\r\n\r\n Exiting.  clientDetachBroadcast( ) .......");
      // Each client's broadcast list is cleared before that client is detached. The IDs stay in
      // ClientIDs afterwards, and the method pauses half a second before returning.
      for(int i=0; i<ClientIDs.Count; i++) 
      {
         oBroadcast.ClearBroadcastList((int)ClientIDs[i]);
         oBroadcast.clientDetachBroadcast((int)ClientIDs[i]);
      }		
      Thread.Sleep(500);
   } // Detach()


   // *******************************************************************
   // *******************************************************************

   public void ClearList ()
   {
      oECUtils.LogWrite(0, "\r\n\r\n Clearing broadcst list.  ClearBroadcastList( ) .......");
      // Clears the list of every attached client, unlike ClearBroadcastList, which clears only the
      // client in piClientId.
      for(int i=0; i<ClientIDs.Count; i++) 
      {
         oBroadcast.ClearBroadcastList((int)ClientIDs[i]);
      }		
      Thread.Sleep(500);
   } // ClearList()


   // *******************************************************************
   // *******************************************************************

   public void AttachAllLocalIPAddresses()
   {
      try
      {
         uint   uiRetCode = ECUtils.SUCCESS;
         string strAllLocalIPAddresses;

         oECUtils.GetLocalIPAddresses(out strAllLocalIPAddresses);
         // GetLocalIPAddresses yields all addresses as one comma-separated string, so three
         // entries split into three array items.
         string[] aIPAddresses = strAllLocalIPAddresses.Split(',');

         oECUtils.LogWrite(0, "\n Number of local IP addresses found: " + aIPAddresses.Length.ToString() + "\n");

         foreach(string strMyIP in aIPAddresses)   
         {
            if( !lstLocalIPAddresses.Contains(strMyIP) && (strMyIP.CompareTo("0.0.0.0") != 0))
            {
               uiRetCode = oBroadcast.clientAttachBroadcast (strBroadcastAddress, 
                                                             strMyIP, 
                                                             iBroadcastPortNumber, 
                                                             ref piClientId);
               // An attach counts as failed on a non-SUCCESS code or when the returned ID is -1.
               if(uiRetCode != ECUtils.SUCCESS || piClientId == -1) 
               {
                  oECUtils.LogWrite(0, "\r\n cB.clientAttachBroadcast(" + strMyIP + ") FAILED.");
               } 
               else 
               {
                  oECUtils.LogWrite(0, "\r\n New Local IP address found: " + strMyIP + "\n");
                  lstLocalIPAddresses.Add(strMyIP);

                  ClientIDs.Add(piClientId); 
               }
            }
         }
         // When no client is attached, ClientIDs[0] throws ArgumentOutOfRangeException. The catch
         // below logs it and piClientId keeps its last value.
         piClientId = (int)ClientIDs[0];
      }
      catch(Exception e) 
      {
         oECUtils.LogWrite(0, "\r\nSELLEZOBroadcast server Unexpected exception: " + e.Message);
      }
   }


   // *******************************************************************
   // Attach all local IP addresses, poll for discovered ECs, and return
   // the list of found ECs.
   // *******************************************************************

   public uint SearchSMCs (out int iServerCount, out string strServerList, int iPollCnt)
   {
      strServerList = "";
      iServerCount = 0;

      uint   uiRetCode = ECUtils.SUCCESS;

      AttachAllLocalIPAddresses();

      // Runs iPollCnt passes, each ending with a one-second sleep, so a count of 6 takes about six
      // seconds. With a count of 0 the loop is skipped, the count stays 0 and FAILURE is returned.
      for (int k=0; k<iPollCnt; k++) 
      {
         // Each pass joins the answers of every attached client, one for each network interface,
         // so the result is the last poll pass's controllers on all interfaces.
         iServerCount = 0;
         strServerList = "";
         for(int i=0; i<ClientIDs.Count; i++) 
         {
            if(-1 != (int)ClientIDs[i])
            {
               int iCount;
               string strList;
               uiRetCode = oBroadcast.getServerList((int)ClientIDs[i], out iCount, out strList);
               // Example: two clients reporting 2 and 1 servers give an iServerCount of 3, with
               // their XML lists joined end to end.
               iServerCount += iCount;
               strServerList += strList;
               oBroadcast.DbgWrite(0, "Server count: "+iCount.ToString("0 "));
            }
         }
         System.Threading.Thread.Sleep(1000);	
      }

      oECUtils.LogWrite(0, " - Poll found " + iServerCount.ToString() + " target(s)");

      // Zero controllers is reported as FAILURE even if every call succeeded; otherwise the code
      // from the last getServerList call is returned.
      if(iServerCount == 0)
         return ECUtils.FAILURE;

      return uiRetCode;
   }


   /////////////////////////////////////////////////////////////////////////
   /////////////////////////////////////////////////////////////////////////

   public enum BroadcastDataTypes
   {
      /// <summary>
      /// Data type selectors passed to getBroadcastData.
      /// </summary>
      SystemInfo = 1,
      StatusInfo = 0x7,
   }; 


   public uint ReadSysInfo (string strECName, out string strSysInfo)
   {
      uint   uiRetCode = ECUtils.SUCCESS;

      strSysInfo = "";
      iCurrStateCode = 128;

      // Starts as FAILURE so the loop below runs whenever a client exists; with no clients FAILURE
      // is returned.
      uiRetCode = ECUtils.FAILURE;
      int iDataType = (int) BroadcastDataTypes.SystemInfo;

      // Asks each attached client in turn until one of them has seen the controller.
      for(int i=0; i<ClientIDs.Count && uiRetCode != ECUtils.SUCCESS; i++)
         uiRetCode = oBroadcast.getBroadcastData((int)ClientIDs[i], strECName, iDataType, out strSysInfo);
      // strSysInfo holds the reply from the last client asked, which is the one that succeeded.
      if(uiRetCode == ECUtils.SUCCESS)
      {
         oECUtils.LogWrite(0, "\r\n SUCCESS cA.getBroadcastData('" + strECName + "', 0x" + iDataType.ToString("x8") + ")\r\n");
         oECUtils.LogWrite(3, strSysInfo);

         // Copies the named fields of the reply into the public fields.
         oECUtils.ReadFromXML(strSysInfo, 0, "AVer",       null, out strCurrServerVer);
         oECUtils.ReadFromXML(strSysInfo, 0, "FPGAFirmVer",null, out strCurrFpgaVer);
         oECUtils.ReadFromXML(strSysInfo, 0, "ObjExtVer",  null, out strCurrObjExtVer);
         oECUtils.ReadFromXML(strSysInfo, 0, "IP",         null, out strCurrECAddress);
         oECUtils.ReadFromXML(strSysInfo, 0, "NetMask",    null, out strCurrNetMask);
         oECUtils.ReadFromXML(strSysInfo, 0, "MSN",        null, out strCurrMSN);
            
         string strTemp="";

         oECUtils.ReadFromXML(strSysInfo, 0, "Port",       null, out strTemp);
         // Convert.ToInt32 throws FormatException or OverflowException on text that is not a
         // 32-bit integer. Nothing here catches it, so it reaches the caller.
         iCurrECPortNumber = Convert.ToInt32(strTemp);

         oECUtils.ReadFromXML(strSysInfo, 0, "StateCode",  null, out strTemp);
         iCurrStateCode = Convert.ToInt32(strTemp);

         oECUtils.ReadFromXML(strSysInfo, 0, "FreePermStorage",  null, out strTemp);
         iCurrFreePermStorage = Convert.ToInt32(strTemp);
      }
      else 
      {
         oBroadcast.DbgWrite(0, ".ret="+uiRetCode.ToString("X"));
      }

      return uiRetCode;
   } // ReadSysInfo()


   /////////////////////////////////////////////////////////////////////////
   /////////////////////////////////////////////////////////////////////////

   public uint ReadStatInfo (string strECName, out string strStatInfo)
   {
      strStatInfo = "";

      int iDataType = (int) BroadcastDataTypes.StatusInfo;
      uint uiRetCode = ECUtils.FAILURE;
      // Uses the same first-success search as ReadSysInfo, but stores no fields.
      for(int i=0; i<ClientIDs.Count && uiRetCode != ECUtils.SUCCESS; i++)
         uiRetCode = oBroadcast.getBroadcastData((int)ClientIDs[i], strECName, iDataType, out strStatInfo);
      if(uiRetCode == ECUtils.SUCCESS)
      {
         oECUtils.LogWrite(0, "\r\n SUCCESS cA.getBroadcastData('" + strECName + "', " + iDataType.ToString("x8") + ")\r\n");
         oECUtils.LogWrite(3, strStatInfo);
      }
      else 
      {
         oBroadcast.DbgWrite(0, ".ret="+uiRetCode.ToString("X"));
      }

      return uiRetCode;
   } // ReadStatInfo()


   /////////////////////////////////////////////////////////////////////////
   /////////////////////////////////////////////////////////////////////////

   public void ClearBroadcastList()
   {
      // Clears only the client in piClientId, which is the first attached client after
      // AttachAllLocalIPAddresses.
      oBroadcast.ClearBroadcastList(piClientId);
   }


   // *******************************************************************
   // *******************************************************************

   public string GetErrorCodeDescription (uint iCode)
   {
      return oBroadcast.GetErrorCodeDescription(iCode);
   } // GetErrorCodeDescription()


   // *******************************************************************
   // *******************************************************************

   public string GetJobStatusDescription (uint iCode)
   {
      return oBroadcast.GetJobStatusDescription(iCode);
   }


   public string GetJobStatusDescription (string strCode)
   {
      // An empty code is treated as no reply from the server and gets a fixed message.
      if(strCode.Length == 0) return "\nERROR: SELLEZO Server did not reply to request.";

      try 
      {
         // Non-numeric, negative or too-large text makes Convert.ToUInt32 throw. The catch turns
         // that into message text instead of an exception.
         UInt32 uiCode = Convert.ToUInt32(strCode);
         return oBroadcast.GetJobStatusDescription(uiCode);
      }
      catch(Exception e) 
      {
         return "\nERROR: SELLEZO invalid Server response. exception: " + e.Message;
      }
   }

   // *******************************************************************
   // *******************************************************************

   public void DbgWrite(int iLevel, string str)
   {
       oBroadcast.DbgWrite (iLevel, str); 
   } // DbgWrite()


   // *******************************************************************
   // *******************************************************************

   public void DbgEnable(bool flag, int iLevel) 
   {
      oBroadcast.DbgEnable(flag, iLevel);
   } // DbgEnable()

} // ECBroadcast class
