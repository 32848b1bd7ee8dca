/*
 * Runs an interactive test against one controller. It creates an ECBroadcast, searches for
 * controllers, then reads each found controller's name and local IP from the search list and its
 * status and system info by name. The user picks a controller through Yes/No dialogs, an ECSession
 * is opened on that controller's local IP and port, logged in with its public IP, tested and
 * logged out, and finally every broadcast client is detached. Any exception ends the run with a
 * message box.
 */
using System;
using System.Windows.Forms;

using Cti;
using CamTech.ECUtilsMain;
using CamTech.BroadcastMain;
using SELLEZOSessionTest;

/////////////////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////////////////

class MainClass
{
   public static bool Exists(ECBroadcast a)	{return (a != null);}
   public static bool Exists(ECSession  a)	{return (a != null);}
   /// <summary>
   /// Shows a Yes/No box with No as the default button, so pressing Enter declines; returns true
   /// only for Yes.
   /// </summary>
   public static bool Query(string question, string title)
   {
      return (DialogResult.Yes == MessageBox.Show(question, title, 
                                                  MessageBoxButtons.YesNo, 
                                                  MessageBoxIcon.Question, 
                                                  MessageBoxDefaultButton.Button2));
   }

   public static void Main(String[] args)
   {
      ECBroadcast oEcSearch = null;
      ECUtils oECUtils = new ECUtils();

      try 
      {
         oEcSearch = new ECBroadcast(oECUtils);
         oEcSearch.DbgEnable(true, 0);

         if( Exists(oEcSearch) ) 
         {
            // ***** Part 1. Search for SMCs and create XML list ***** //

            int        iNumECs = 0;
            string     strECList = "";
				// Passed as the poll count; SearchSMCs sleeps one second per poll, so this gives
				// about six seconds of searching.
				int        iSearchWaitTimeSecs = 6;
            uint       uRet = oEcSearch.SearchSMCs(out iNumECs, out strECList, iSearchWaitTimeSecs);
            if(uRet != ECUtils.SUCCESS) 
            {
               MessageBox.Show("ERROR: Search did not find any controllers", 
                               "AppTester", 
                               MessageBoxButtons.OK);
               return;
            }

            // ***** Part 2. List IPs found and optionally select an SELLEZO to connect to ***** //

            string[]   aIPs    = new string[iNumECs];
            // Parallel arrays indexed by each controller's position in the search list.
            string[]   aLOIPs  = new string[iNumECs];
            int[]      aPortNs = new int   [iNumECs];
            int        iSelEC  = 0; 

				string     strECName, strInfo, strPort;
            for(int i=0; i<iNumECs; i++)
            {
               // Reads the name and localip attributes of the i-th Device element in the joined
               // search list.
               oECUtils.ReadFromXML(strECList, i, "Device",  "name",     out strECName);  // MSN
               oECUtils.ReadFromXML(strECList, i, "Device",  "localip",  out  aLOIPs[i]);  // SELLEZO's LocalOnlyIP

              // Comment the following call to "oEcSearch.ReadStatInfo(...)" if the controller's firmware doesn't support it.
               oEcSearch.ReadStatInfo(strECName, out strInfo); //Returns XML string containing runtime information.
               // The ReadStatInfo return code is ignored, so a failed read writes an empty string
               // here.
               oEcSearch.DbgWrite(0, strInfo + "\n"); //Outputs the runtime information XML string to the output file.

					// Overwrites strInfo and the strCurr fields; the IP and Port fields of this
					// reply supply the public address and port.
					oEcSearch.ReadSysInfo( strECName, out strInfo);
               oECUtils.ReadFromXML(strInfo,  0, "IP",    null, out  aIPs[i]);  // SELLEZO's public IP
               oECUtils.ReadFromXML(strInfo,  0, "Port",  null, out strPort);    // SELLEZO's port
               // A missing or non-numeric port throws here, which ends the run through the outer
               // catch.
               aPortNs[i] = Convert.ToInt32(strPort);

               oEcSearch.DbgWrite(0, strInfo + "\n"); //Outputs the system information XML string to the output file.
            }

            // Controllers are offered in order and the first Yes wins. If every one is declined,
            // iSelEC stays 0 and the first controller is used.
            if(iNumECs > 1) 
            {
               for(int i=0; i<iNumECs; i++) 
               {
                  if(Query("Want to connect to controller: " + aIPs[i] + " ?", "API Tester program"))
                  {
                     iSelEC = i;
                     break;
                  }
               }
            } 
            else if(iNumECs == 1) 
            {
               iSelEC = 0;
            }

            // ***** Part 3. Exercise the ECSession class ***** //

            ECSession oEcSession = new ECSession(aLOIPs[iSelEC], aPortNs[iSelEC], oECUtils);
            if( Exists(oEcSession) ) 
            {
               if( oEcSession.Login(aIPs[iSelEC]) ) 
               {
                  // Do your tests here
                  oEcSession.SessionTest();
               }
               // Logout runs whether or not Login succeeded.
               oEcSession.Logout();
            }

            // ***** Part 4. detach ***** //

            oEcSearch.DbgWrite(0, "\n\niBroadcast.Detach\n");
            oEcSearch.Detach();
         }
      } 
      catch(Exception e) 
      {
         // Logging goes through oEcSearch only when it was constructed.
         if(oEcSearch != null) 
            oEcSearch.DbgWrite (0, "\nUnexpected SELLEZOBroadcast Client exception: " + e.Message + "\n");

         MessageBox.Show("Unexpected SELLEZOBroadcast server exception:", 
                               "LecTester", 
                               MessageBoxButtons.OK);
      }
   }
}
