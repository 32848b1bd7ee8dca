using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using CamTech.CommonLib.General;
using CamTech.CommonLib.Protocol;
using CamTech.SessionMain;
using SBCLDevIO;

public class CTIXmlHelper
{
	// Max # of Jump/Mark/RasterLine elements in a job list packet before we split into
	// segments. This is only for large raster jobs and polylines (we don't expect large
	// scapnning lists). 5000 tested OK.
	const uint MAX_CMDS_PER_SEGMENT = 5000;
	const uint CTI_TRANSACTION_TIMEOUT = 15;
	// Scanlab tells us that we should always used errorstate 0 for normal operation (at least as far as xxxGetIIC are concerned)
	const uint XY2_XANDYREADYBITS = 0x8080;
	const uint XY2_XANDYREADYSTATE = 0x8080;	// Both X & Y state e.q. ready
	const uint XY2_ALWAYSZEROBITS = 0x202;   // Port 0x0082 Bits 1,9
	const uint XY2_ALWAYSZEROSTATE = 0;      // All always-zero bits off
	const uint XY2_ALLBITS = 0xffff;
	const uint XY2_ALLBITSSTATE = 0xfdfd;    // Keep in sync with above...
	const uint GSB_XANDYSTATUSBITS = 0x77;		// X&Y Error bits
	const uint GSB_XANDYREADYBITS = 0x77;		// X&Y Error bits
	const uint GSB_XANDYOKBITS = 0x33;
	const float FLOAT_NO_MOVE = float.MaxValue;
	const uint EC_NOT_READY = 3;

	private float m_fLaserTimingResolutionInUsecPerTick = 0.01f;

    public string jobList
	{
		get { return m_jobList.ToString(); }
	}

    private int m_iJobMarker = 0;
	private StringBuilder m_jobList = new StringBuilder();

	// The number of head->jobList commands we've applied the job list. We can split
	// the data sent down into segments which are RunSegment'ed after a certain # of elements
	private int m_cmdsProcessed = 0;
	private bool m_bAborted = false;

	private CamTech.SessionMain.Session session = null;  // our instance of the Cambridge Technology namespace
   
    public CTIXmlHelper(CamTech.SessionMain.Session theSession)
	{
        session = theSession;
	}
 
    #region Helpers
    private long round(double r) => (long)Math.Round(r, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Wrapper around StringBuilder.AppendFormat, used to append command and parameters to
    /// the joblist. Numbers are written in the invariant culture, with a decimal point.
    /// </summary>
    /// <param name="fmt">Format string describing the parameters, same as Console.WriteLine</param>
    /// <param name="vars">Variable arg list of parameters, same as Console.WriteLine</param>
    void EC_AppendJobList(string fmt, params object[] vars)
	{
		m_jobList.AppendFormat(CultureInfo.InvariantCulture, fmt, vars);
	}

	/// <summary>
	/// Returns the job list as a string, without altering the StringBuilder object.
	/// </summary>
	public string EC_GetJobXml() => m_jobList.ToString();

	/// <summary>
	/// This method resets the job data string and the associated data count.
	/// </summary>
	public void EC_ResetJobXml()
	{
		m_cmdsProcessed = 0;
		m_jobList.Clear();
	}

	/// <summary>
	/// Application-level. Provide an easy way to abort a long-running CTI packet and return control
	/// to the user.
	/// </summary>
	public void EC_SetAbortFlag(bool state)
	{
		m_bAborted = state;
	}

	/// <summary>
	/// Convert microseconds to the machine's laser timing ticks.
	/// </summary>
    public int EC_uSecToLaserTicks(float uSecs) => (int)round(uSecs / m_fLaserTimingResolutionInUsecPerTick);

	/// <summary>
	/// Used by JumpAndDrillList. Add a bunch of points to a open EC_StartJumpAndDrillList block.
	/// </summary>
	/// <param name="points">List of points containing Point2D (x,y) elements</param>
	public void EC_AddPtsToJumpAndDrillList(List<JumpAndDrillPoint> points)
	{
		for (int i = 0; i < points.Count; i++)
			EC_AppendJobList("<Pt>{0}; {1}</Pt>\n", points[i].x, points[i].y);

		m_cmdsProcessed += points.Count;
	}

	/// <summary>
	/// Used by JumpAndFireList(). Add a bunch of points to a open EC_StartJumpAndFireList block.
	/// </summary>
	/// <param name="points">Array of jump/laserFire commands</param>
	public void EC_AddPtsToJumpAndFireList(JumpAndFirePoint2D[] points)
	{
		for (int i = 0; i < points.Length; ++i)
			EC_AppendJobList("<Pt>{0}; {1}; 0; {2}</Pt>\n", points[i].x, points[i].y, EC_uSecToLaserTicks(points[i].laserData));

		m_cmdsProcessed += points.Length;
	}

  /// <summary>
  /// Add a single (x,y) JumpAndDrill point.
  /// </summary>
  public void EC_AddPtToJumpAndDrillList(float x, float y)
  {
    EC_AppendJobList("<Pt>{0}; {1}</Pt>\n", x, y);
    m_cmdsProcessed++;
  }

  /// <summary>
  /// Add a sinlge (x,y,z,PulseWidth) JumpAndFire point.
  /// </summary>
  public void EC_AddPtToJumpAndFireList(float x, float y, float z, float pulseWidthInUsec)
  {
    EC_AppendJobList("<Pt>{0}; {1}; {2}; {3}</Pt>\n", x, y, z, EC_uSecToLaserTicks(pulseWidthInUsec));
    m_cmdsProcessed++;
  }

  /// <summary>
  /// Delete all segments on the machine and execute the job. No segments to delete is OK.
  /// </summary>
  /// <returns>0 if job list is OK (execution may still fail)</returns>
  public long EC_DeleteAllSegments_ActionCmd()
	{
		EC_StartStructuredPacket();
		// Clear all segments
		EC_StartSequence(1);
		EC_DeleteAllSegments();
		EC_EndSequence();
		EC_EndStructuredPacket();
    uint rc = EC_SendStructuredPacket();

    long result = rc;
    if (rc == 0)
		{
			// Blank packet to execute it
			EC_StartPacket();
			EC_EndPacket();
			result = EC_SendPacket();
		}

    return result;
	}

  /// <summary>
  /// Equivalent to a EndJob() on the segment. Required so you know what the scanner will runsegment.
  /// </summary>
  public void EC_EndDeferredSegment()
	{
		m_jobList.Append("</Segment>\n");   // No error checking done at run-time
	}

  /// <summary>
  /// Ends a JumpAndDrillList.
  /// </summary>
  public void EC_EndJumpAndDrillList()
	{
		EC_AppendJobList("</JumpAndDrillList>\n");
	}

  /// <summary>
  /// Ends a JumpAndFireList.
  /// </summary>
  public void EC_EndJumpAndFireList()
	{
		m_jobList.Append("</JumpAndFireList>\n");
	}

  /// <summary>
  /// End a packet that you started with EC_StartPacket
  /// </summary>
  public void EC_EndPacket()
	{
		const ushort EVENT_JOBMARKER = 0x1;
		
    EC_ApplicationEvent(EVENT_JOBMARKER, (ushort)(++m_iJobMarker));

    m_jobList.Append("</Data>\n");
  }

	/// <summary>
	/// Ends a structure packet.
	/// </summary>
	public void EC_EndStructuredPacket()
	{
		m_jobList.Append("</Data>\n");
	}

  /// <summary>
  /// If there are over xxx data points in the joblist then this will
  /// finish up the packet, send it, and start a new packet (as appropriate).
  /// </summary>
  /// <param name="flushed">Indicates whether EC_Flush resulted in a SendPacket</param>
  /// <returns>0 on packet successfull packet transfer</returns>
  public long EC_Flush(ref bool flushed)
	{
		long rc = 0;
		if (m_cmdsProcessed >= MAX_CMDS_PER_SEGMENT)
		{
			EC_EndPacket();
			rc = EC_SendPacket();
			if (rc == 0)
				EC_StartPacket();

			flushed = true;
		}
		else
			flushed = false;

		return rc;
	}

	public long EC_FlushJumpAndFireList(ref bool flushed)
	{
		long rc = 0;
		if (m_cmdsProcessed >= MAX_CMDS_PER_SEGMENT)
		{
			EC_EndJumpAndFireList();
			EC_EndPacket();
			rc = EC_SendPacket();
			flushed = true;
		}
		else
      flushed = false;

		return rc;
	}

  public long EC_SelectCorTable(int table)
  {
    // start xml packet..
    EC_StartPacket();

    if (table < 1)
	    table = 1;
    else if (table > 4)
	    table = 4;

    EC_SetActiveCorrectionTable((ushort)table);

    EC_EndPacket();
    return EC_SendPacket();
  }

  /// <summary>
  /// Send the current XML data joblist to the controller. Wrapper for CTISessionNamespace.
  /// </summary>
  /// <returns>0 if successfull</returns>
  public uint EC_SendPacket()
	{
        if (session == null)
            return EC_NOT_READY;
    return session.sendStreamData(m_jobList.ToString(), CTI_TRANSACTION_TIMEOUT);
	}

	/// <summary>
	/// Send the current XML data joblist to the controller (as a "structured" job). Wrapper for CTISessionNamespace.
	/// </summary>
	/// <returns>0 if successfull</returns>
	public uint EC_SendStructuredPacket()
	{
		if (session == null)
			return EC_NOT_READY;
    return session.sendStreamData(m_jobList.ToString(), CTI_TRANSACTION_TIMEOUT); 
	}

  /// <summary>
  /// Sets the BMC Raster mode.
  /// </summary>
  /// <param name="state">State of the setting.</param>
  public void EC_SetFPKModulationMode(bool state)
  {
    int bmcModeBits = 0x900;

    EC_SetLaserModeConfig((ushort)(state ? bmcModeBits | 0x4 : bmcModeBits));
  }

  /// <summary>
  /// Enable GSB (galvo scanner board) error checking. Scanlab tells us this is required at
  /// startup and after a power cycle of the GSBs.
  /// </summary>
  /// <param name="nHead">The head number requested (1, 2 or both)</param>
  public void EC_SetGSBErrorCheckMode(bool enable, ScanHead nHead)
	{
		uint mask = 0;
		uint value = 0;

		if (enable)
		{
			switch (nHead)
			{
				case ScanHead.SH_Head1:
					mask = GSB_XANDYOKBITS;
					value = GSB_XANDYOKBITS;
					break;

				case ScanHead.SH_Head2:
					mask = (GSB_XANDYOKBITS << 8);
					value = (GSB_XANDYOKBITS << 8);
					break;

				case ScanHead.SH_HeadBoth:
					mask = (GSB_XANDYOKBITS | (GSB_XANDYOKBITS << 8));
					value = (GSB_XANDYOKBITS | (GSB_XANDYOKBITS << 8));
					break;

				default:
					enable = false;
					break;
			}
		}

		EC_SetGalvoErrorCheckMode(enable, mask, value);
	}

  /// <summary>
  /// Set both laser enable delay and timeout in milliseconds.
  /// </summary>
  public void EC_SetLaserEnableTiming(float enableDelayInMsec, float enableTimeoutInMsec)
  {
    EC_SetLaserEnableDelay(enableDelayInMsec);
    EC_SetLaserEnableTimeout(enableTimeoutInMsec);
  }

  /// <summary>
  /// Mirror of the EZCAD2 Laser Delays page. Called Timing in the main CTI API.
  /// </summary>
  public void EC_SetLaserDelays(float OnDelayInUsec, float OffDelayInUsec, float ModDelayInUsec, float PipelineDelayInUsec)
	{
		EC_SetLaserOnDelay(OnDelayInUsec);
		EC_SetLaserOffDelay(OffDelayInUsec);
		EC_SetLaserModDelay(ModDelayInUsec);
		EC_SetLaserPipelineDelay(PipelineDelayInUsec);
	}

  /// <summary>
  /// Setup an analog percentage laser power. When powered on, EZCAD2 will set these two bits
  /// and send a laser power level of 0x0ccc (zero percent) to enable power laser power control.
  /// This appears to be required by the results.
  /// </summary>
  public void EC_SetLaserPowerPercent(float powerPct)
	{
		EC_WriteDigital(0x66, 27);
		EC_WriteAnalog(0x01, 0xccc);
		EC_SetLaserPower((byte)((powerPct / 100.0d) * 255.0d));
	}

  /// <summary>
  /// Specify the timing resoulution of the laser card in microseconds. For example,
  /// 10usec is 500*0.02. Only certain values are allowed, to match the base 20ns resolution.
  /// @param resolutionInUsec The desired resolution in microseconds. It will be rounded to
  /// a valid value and set..
  /// </summary>
  public void EC_SetLaserTimingResolution(double resolutionInUsec)
  {
    int ticksPer10Usec = (int)round(resolutionInUsec / 0.02f);

    if (ticksPer10Usec == 0)
      ticksPer10Usec = 5;

    m_fLaserTimingResolutionInUsecPerTick = ticksPer10Usec * 0.02f;

    EC_AppendJobList("<set id='LaserTiming'>{0}</set>\n", ticksPer10Usec);
    ++m_cmdsProcessed;
  }

  /// <summary>
  /// Specify the timing resoulution of the laser card in microseconds. For example,
  /// 10usec is 500*0.02. Only certain values are allowed, to match the
  /// laserTimingResolutionInUsecPerTick resolution.
  /// </summary>
  /// <param name="resolutionInUsec">The desired resolution in microseconds. It will
  /// be rounded to a valid value and set.</param>
  /// <param name="laserTimingResolutionInUsecPerTick">Resolution of a tick in us</param>
  public void EC_SetLaserTimingResolution(double resolutionInUsec, float laserTimingResolutionInUsecPerTick)
  {
    int ticksPer10Usec = (int)round(resolutionInUsec / laserTimingResolutionInUsecPerTick);

    if (ticksPer10Usec == 0)
      ticksPer10Usec = 5;

    m_fLaserTimingResolutionInUsecPerTick = ticksPer10Usec * laserTimingResolutionInUsecPerTick;

    EC_AppendJobList("<set id='LaserTiming'>{0}</set>\n", ticksPer10Usec);
    ++m_cmdsProcessed;
  }

  /// <summary>
  /// Legacy function to set laser pulse timings between QSwitch ports 1 and 2 (if supported);
  /// </summary>
  public void EC_SetLaserTimings(float periodInUsec, float pulse1InUsec, float pulse2InUsec)
  {
    EC_SetLaserPulse(1, pulse1InUsec, periodInUsec);
    EC_SetLaserPulse(2, pulse2InUsec, periodInUsec);
  }

  /// <summary>
  /// EZCAD2 set laser pusle 1 period, and delay + pulse 2 period. Units in microseconds. Both pulses
  /// share the period; the pulse 2 delay has no setting of its own here.
  /// </summary>
  public void EC_SetLaserTimings(float periodInUsec, float pulse1InUsec, float pulse2DelayInUsec, float pulse2InUsec)
  {
    EC_SetLaserPulse(1, pulse1InUsec, periodInUsec);
    EC_SetLaserPulse(2, pulse2InUsec, periodInUsec);
  }

  /// <summary>
  /// Set the SCANLAB XY2 settle check mode. See page 48 of the SCANlab Control Cards manual for
  /// enough detail to make any sense.
  /// NOTE: EZCAD2 checks "SwitchOutputBitToIndicateXYSettleCompleted", which sets the
  /// output port SettleCheckPort_OutputBit1. This may be required before settling wilkl happen...
  /// </summary>
  /// <param name="nHead">Heads are #1/#2</param>
  /// <param name="SettleCheckDelayInUsec">Delay time you wish to apply in usec. Good values are based on the model and
  /// SCANIIConfig.xml.</param>
  public void EC_SetScanHeadSettleCheckMode(ScanHead nHead, int SettleCheckDelayInUsec, SettleCheckPort port, SettleCheckMode mode)
  {
    uint mask = 0;
    uint value = 0;  // State of XY2 status port
    uint timeout = 10000; // Timeout in SCANLAB IP steps -- same as EZCAD 2, good enough!!

    switch (port)
    {
      case SettleCheckPort.SettleCheckPort_XY2Status:
        switch (nHead)
        {
          case ScanHead.SH_Head1:
            mask = XY2_ALLBITS << 16;
            value = XY2_ALLBITSSTATE << 16;
            break;
          case ScanHead.SH_Head2:
            mask = XY2_ALLBITS;
            value = XY2_ALLBITSSTATE;
            break;
          case ScanHead.SH_HeadBoth:
            mask = XY2_ALLBITS | (XY2_ALLBITS << 16);
            value = XY2_ALLBITSSTATE | (XY2_ALLBITSSTATE << 16);
            break;
        }
        break;

      case SettleCheckPort.SettleCheckPort_GSBStatus:
        switch (nHead)
        {
          case ScanHead.SH_Head1:
            mask = GSB_XANDYSTATUSBITS;
            value = GSB_XANDYREADYBITS;
            break;

          case ScanHead.SH_Head2:
            mask = (GSB_XANDYSTATUSBITS << 8);
            value = (GSB_XANDYREADYBITS << 8);
            break;

          case ScanHead.SH_HeadBoth:
            mask = GSB_XANDYSTATUSBITS | (GSB_XANDYSTATUSBITS << 8);
            value = GSB_XANDYREADYBITS | (GSB_XANDYREADYBITS << 8);
            break;
        }
        break;

      default:
        port = SettleCheckPort.SettleCheckPort_None;
        break;
    }

    EC_SetSettleCheckMode(port, mask, value, timeout, SettleCheckDelayInUsec, mode);
  }

  /// <summary>
  /// Specify different delays during the various phases of a vector move.
  /// jumps.
  /// </summary>
  /// <param name="jumpDelayInUsec">jump -> mark delay</param>
  /// <param name="markDelayInUsec">mark -> jump delay</param>
  /// <param name="polyDelayInUsec">Delay between mark segments</param>
  public void EC_SetScannerDelays(float jumpDelayInUsec, float markDelayInUsec, float polyDelayInUsec)
  {
    EC_SetJumpDelay(jumpDelayInUsec);
    EC_SetMarkDelay(markDelayInUsec);
    EC_SetPolyDelay(polyDelayInUsec);
  }

  /// <summary>
  /// EZCAD2 has standby settings for each laser port. Presumably so you can use different QSWitch systems concurrently.
  /// </summary>
  public void EC_SetStandby(float pulseInUsec, float periodInUsec)
  {
    EC_SetLaserStandby(1, pulseInUsec, periodInUsec);
    EC_SetLaserStandby(2, pulseInUsec, periodInUsec);
  }

   /// <summary>
  /// Enable XY2 error checking. Scanlab tells us this is required at startup and after a power cycle
  /// of the XY2 controller.
  /// </summary>
  /// <param name="nHead">The head number requested (1, 2 or both)</param>
  public void EC_SetXY2ErrorCheckMode(bool enable, ScanHead nHead)
	{
		uint mask = 0;
		uint value = 0;

		if (enable)
		{
			switch (nHead)
			{
				case ScanHead.SH_Head1:
					mask = (XY2_XANDYREADYBITS | XY2_ALWAYSZEROBITS) << 16;
					value = XY2_XANDYREADYSTATE << 16;
					break;

				case ScanHead.SH_Head2:
					mask = XY2_XANDYREADYBITS | XY2_ALWAYSZEROBITS;
					value = XY2_XANDYREADYSTATE;
					break;

				case ScanHead.SH_HeadBoth:
					mask = XY2_ALWAYSZEROBITS | XY2_XANDYREADYBITS | ((XY2_ALWAYSZEROBITS | XY2_XANDYREADYBITS) << 16);
					value = XY2_XANDYREADYSTATE | (XY2_XANDYREADYSTATE << 16);
					break;

				default:
					enable = false;
					break;
			}
		}

		EC_SetGalvoErrorCheckMode(enable, mask, value);
	}

  /// <summary>
  /// Start building a deferred (and sometimes MotF) segment job list. It will run until its number of consecutive
  /// EC_JumpAbs / EC_MarkAbs / EC_LaserFire (wait) are exhauseted and will stop at that point (it does not wrap around).
  /// EC_MotfEnable
  /// EC_JumpAbs
  /// EC_MarkAbs
  /// EC_JumpAbs
  /// EClaserFire (wait)
  /// EC_JumpAbs
  /// EC_JumpAbs
  /// </summary>
  /// <param name="segmentName">Name of the segment you are building. Use this name when you
  /// RunSegment later.</param>
  public void EC_StartDeferredSegment(string segmentName)
  {
    EC_StartSegment(segmentName, true, 1);
    m_cmdsProcessed = 0;
  }

  /// <summary>
  /// Starts a JumpAndDrillList. 
  /// </summary>
  /// <param name="laserOnTimeInUsec">Time to turn laser on.</param>
  /// <param name="laserFireMode">Modes include waiting until settled, during mark etc.</param>
  /// <param name="extSyncPin">Which pin when extSync mode is wait for pin. Zero means ignore</param>
  /// <param name="extSyncPinState">State of the pin when extSync mode is wait for pin</param>
  public void EC_StartJumpAndDrillList(float laserOnTimeInUsec, LaserFireMode laserFireMode, ushort extSyncPin = 0,
    ushort extSyncPinState = 0)
  {
    if (laserFireMode != LaserFireMode.WaitUntilExtSync)
    {
      EC_AppendJobList("<JumpAndDrillList LaserOnTime='{0}' LaserFireMode='{1}'>\n",
        EC_uSecToLaserTicks(laserOnTimeInUsec), laserFireMode);
    }
    else
    {
      EC_AppendJobList("<JumpAndDrillList LaserOnTime='{0}' LaserFireMode='{1}' ExtSyncPin='{2}' ExtSyncPinState='{3}'>\n",
        EC_uSecToLaserTicks(laserOnTimeInUsec), laserFireMode, extSyncPin, extSyncPinState == 0 ? 0 : 1);
    }
  }

  /// <summary>
  /// Start a jump and fire list.
  /// </summary>
  /// <param name="LaserOnTimeInUsec">Length to turn laser on.</param>
  /// <param name="LaserOnDelayInUsec">Delay before turning laser on.</param>
  /// <param name="OutputMode">Mode of output (zero?)</param>
  public void EC_StartJumpAndFireList(float LaserOnTimeInUsec, float LaserOnDelayInUsec, ushort OutputMode)
  {
    EC_AppendJobList("<JumpAndFireList LaserOnTime='{0}' LaserOnDelay='{1}' OutputMode='{2}'>\n",
        EC_uSecToLaserTicks(LaserOnTimeInUsec), LaserOnDelayInUsec, OutputMode);
  }

  /// <summary>
  /// Start a jump time calibration (used to determine what the physical times are for different head accelerations
  /// </summary>
  /// <param name="head">Head 1 is 0x3, head2 is 0xc, both are 0xf.</param>
  /// <param name="fieldSize">Your field size.</param>
  /// <param name="minStepSize">Your min step size.</param>
  public void EC_StartJumpTimeCalibration(ScanHead head, float fieldSize, float minStepSize)
  {
    ushort axis = 0;
    ushort averagingMode = 0;

    switch (head)
    {
      case ScanHead.SH_Head1:
        axis = 0x3;
        break;
      case ScanHead.SH_Head2:
        axis = 0xC;
        break;
      case ScanHead.SH_HeadBoth:
        axis = 0xF;
        break;
    }

    EC_CalibrateJumpTime(axis, averagingMode, fieldSize, minStepSize, true);
  }

  /// <summary>
  /// Begin a packet to the controller containing configuration statements and raster job information.
  /// </summary>
  public void EC_StartPacket()
	{
    m_jobList.Remove(0, m_jobList.Length);
    m_jobList.Append("<Data type='JobData' rev='2.0'>\n");
    m_cmdsProcessed = 0;
  }

  /// <summary>
  /// Start a structured packet (new-style, not sent immediately!). Segment commands must be sent on  a structured packet, not the old-style EC_StartPacket.
  /// You must use EC_SendStructuredPacket.
  /// </summary>
  public void EC_StartStructuredPacket()
	{
    m_jobList.Remove(0, m_jobList.Length);
    m_jobList.Append("<Data type='JobData' rev='2.0'>\n");
    m_cmdsProcessed = 0;
  }

  /// <summary>
  /// Legacy function. Seriously, see EZ CAD 2 description of this setting...
  /// </summary>
  /// <returns></returns>
  public float EC_TimingResolutionInTicksPerUsec()
  {
    return 1f / m_fLaserTimingResolutionInUsecPerTick;
  }

  public void EC_Write8bitPort(ushort val)
	{
    EC_WriteDigital(0x66, val);
	}
	#endregion

  #region Job settings
  public void EC_SetJobUnits(JobUnits jobUnits)
  {
    EC_AppendJobList("<set id='Units'>{0}</set>\n", (int)jobUnits);
    m_cmdsProcessed++;
  }

  public void EC_SetActuatorUnits(ActuatorUnits actuatorUnits)
  {
    string units;
    switch (actuatorUnits)
    {
      case ActuatorUnits.Bits20:
        units = "bits-20";
        break;
      case ActuatorUnits.Bits24:
        units = "bits-24";
        break;
      default:
        units = "bits-16";
        break;
    }

    EC_AppendJobList("<set id='ActuatorUnits'>{0}</set>\n", units);
    m_cmdsProcessed++;
  }

  public void EC_SetXYCalFactor(float xyCalFactor)
  {
    EC_AppendJobList("<set id='XYCalFactor'>{0}</set>\n", xyCalFactor);
    m_cmdsProcessed++;
  }

  public void EC_SetZCalFactor(float zCalFactor)
  {
    EC_AppendJobList("<set id='ZCalFactor'>{0}</set>\n", zCalFactor);
    m_cmdsProcessed++;
  }

  public void EC_SetCmdRangeCheckMode(bool enable, ushort port, ushort value)
  {
    EC_AppendJobList("<set id='CmdRangeCheckMode'>{0}; {1}; {2}</set>\n", enable ? 1 : 0, port, value);
    m_cmdsProcessed++;
  }

  public void EC_SetJumpDelay(float jumpDelayInUsec)
  {
    EC_AppendJobList("<set id='JumpDelay'>{0}</set>\n", jumpDelayInUsec);
    m_cmdsProcessed++;
  }

  public void EC_SetJumpSpeed(float stepTimeInUsec, float stepSizeInUserUnit)
  {
    EC_AppendJobList("<set id='JumpSpeed'>{0}; {1}</set>\n", stepTimeInUsec, stepSizeInUserUnit);
    m_cmdsProcessed++;
  }

  public void EC_SetJumpSpeed(float jumpSpeedInUserUnit)
  {
    EC_AppendJobList("<set id='JumpSpeed'>{0}</set>\n", jumpSpeedInUserUnit);
    m_cmdsProcessed++;
  }

  public void EC_SetJumpStepTime(float stepTimeInUsec)
  {
    EC_AppendJobList("<set id='JumpStepTime'>{0}</set>\n", stepTimeInUsec);
    m_cmdsProcessed++;
  }

  public void EC_SetMarkDelay(float delayInUsec)
  {
    EC_AppendJobList("<set id='MarkDelay'>{0}</set>\n", delayInUsec);
    m_cmdsProcessed++;
  }

  public void EC_SetMarkSpeed(float stepTimeInUsec, float stepSizeInUserUnit)
  {
    EC_AppendJobList("<set id='MarkSpeed'>{0}; {1}</set>\n", stepTimeInUsec, stepSizeInUserUnit);
    m_cmdsProcessed++;
  }

  public void EC_SetMarkSpeed(float markSpeedInUserUnits)
  {
    EC_AppendJobList("<set id='MarkSpeed'>{0}</set>\n", markSpeedInUserUnits);
    m_cmdsProcessed++;
  }

  public void EC_SetMarkStepTime(float stepTimeInUsec)
  {
    EC_AppendJobList("<set id='MarkStepTime'>{0}</set>\n", stepTimeInUsec);
    m_cmdsProcessed++;
  }

  public void EC_SetPolyDelay(float delayInUsec)
  {
    EC_AppendJobList("<set id='PolyDelay'>{0}</set>\n", delayInUsec);
    m_cmdsProcessed++;
  }

  public void EC_SetVariJumpDelay(float minimumDelayInUsec, float jumpLengthLimitInUserUnit)
  {
    EC_AppendJobList("<set id='VariJumpDelay'>{0}; {1}</set>\n", minimumDelayInUsec, jumpLengthLimitInUserUnit);
    m_cmdsProcessed++;
  }

  public void EC_SetVariPolyDelayFlag(bool enable)
  {
    EC_AppendJobList("<set id='VariPolyDelayFlag'>{0}</set>\n", enable ? "true" : "false");
    m_cmdsProcessed++;
  }

  public void EC_SetWobble(float param, float amplitudeInJobUnit)
  {
    EC_AppendJobList("<set id='Wobble'>{0}; {1}</set>\n", param, amplitudeInJobUnit);
    m_cmdsProcessed++;
  }

  public void EC_SetWobbleMode(ushort mode)
  {
    EC_AppendJobList("<set id='WobbleMode'>{0}</set>\n", mode);
    m_cmdsProcessed++;
  }

  public void EC_SetGalvoErrorCheckMode(bool enable, uint mask, uint value)
  {
    EC_AppendJobList("<set id='GalvoErrorCheckMode'>{0}; 0x{1:X8}; 0x{2:X8}</set>\n", enable ? 1 : 0, mask, value);
    m_cmdsProcessed++;
  }

  public void EC_SetGalvoAxisDisable(ushort head2AxisMask, ushort head1AxisMask)
  {
    EC_AppendJobList("<set id='GalvoAxisDisable'>{0}; {1}</set>\n", head2AxisMask, head1AxisMask);
    m_cmdsProcessed++;
  }

  public void EC_SetXY2AddressMode(XY2AddressMode mode)
  {
    EC_AppendJobList("<set id='XY2AddressMode'>{0}</set>\n", mode.ToString());
    m_cmdsProcessed++;
  }
  #endregion

  #region Vector commands
  public void EC_ArcAbs(float X, float Y, float SweepAngle)
  {
    EC_AppendJobList("<ArcAbs>{0}; {1}; {2}</ArcAbs>\n", X, Y, SweepAngle);
    m_cmdsProcessed++;
  }

  public void EC_JumpAbs(float X, float Y, float Z = FLOAT_NO_MOVE)
  {
    if (Z == FLOAT_NO_MOVE)
      EC_AppendJobList("<JumpAbs>{0}; {1}</JumpAbs>\n", X, Y);
    else
      EC_AppendJobList("<JumpAbs>{0}; {1}; {2}</JumpAbs>\n", X, Y, Z);
    m_cmdsProcessed++;
  }

  public void EC_JumpAbsEx(float X, float Y, float Z = FLOAT_NO_MOVE)
  {
    if (Z == FLOAT_NO_MOVE)
      EC_AppendJobList("<JumpAbsEx>{0}; {1}</JumpAbsEx>\n", X, Y);
    else
      EC_AppendJobList("<JumpAbsEx>{0}; {1}; {2}</JumpAbsEx>\n", X, Y, Z);
    m_cmdsProcessed++;
  }

  public void EC_JumpAbsList(float tickInUsec, List<Point3D> points)
  {
    if (points.Count > 0)
    {
      EC_AppendJobList("<JumpAbsList tick='{0}'>\n", tickInUsec);
      foreach (Point3D point in points)
        EC_AppendJobList("<Pt>{0}; {1}; {2}</Pt>\n", point.X, point.Y, point.Z);
      EC_AppendJobList("</JumpAbsList>\n");
      m_cmdsProcessed += points.Count;
    }
  }

  public void EC_JumpRel(float X, float Y, float Z = FLOAT_NO_MOVE)
  {
    if (Z == FLOAT_NO_MOVE)
      EC_AppendJobList("<JumpRel>{0}; {1}</JumpRel>\n", X, Y);
    else
      EC_AppendJobList("<JumpRel>{0}; {1}; {2}</JumpRel>\n", X, Y, Z);
    m_cmdsProcessed++;
  }

  public void EC_JumpRelEx(float X, float Y, float Z = FLOAT_NO_MOVE)
  {
    if (Z == FLOAT_NO_MOVE)
      EC_AppendJobList("<JumpRelEx>{0}; {1}</JumpRelEx>\n", X, Y);
    else
      EC_AppendJobList("<JumpRelEx>{0}; {1}; {2}</JumpRelEx>\n", X, Y, Z);
    m_cmdsProcessed++;
  }

  public void EC_JumpAndDrillList(float laserOnTimeInUsec, LaserFireMode laserFireMode, List<JumpAndDrillPoint> points,
    ushort extSyncPin = 0, ushort extSyncPinState = 0)
  {
    if (points.Count > 0)
    {
      EC_StartJumpAndDrillList(laserOnTimeInUsec, laserFireMode, extSyncPin, extSyncPinState);
      EC_AddPtsToJumpAndDrillList(points);
      EC_EndJumpAndDrillList();
    }
  }

  public void EC_JumpAndFireList(float laserOnTimeInUsec, float laserOnDelayInUsec, List<JumpAndFirePoint3D> points, ushort outputMode = 0)
  {
    if (points.Count > 0)
    {
      EC_AppendJobList("<JumpAndFireList LaserOnTime='{0}' LaserOnDelay='{1}' OutputMode='{2}'>\n",
        EC_uSecToLaserTicks(laserOnTimeInUsec), laserOnDelayInUsec, outputMode);
      foreach (JumpAndFirePoint3D point in points)
        EC_AppendJobList("<Pt>{0}; {1}; {2}; {3}</Pt>\n", point.x, point.y, point.z, EC_uSecToLaserTicks(point.laserData));
      EC_AppendJobList("</JumpAndFireList>\n");
      m_cmdsProcessed += points.Count;
    }
  }

  public void EC_MarkAbs(float X, float Y, float Z = FLOAT_NO_MOVE)
  {
    if (Z == FLOAT_NO_MOVE)
      EC_AppendJobList("<MarkAbs>{0}; {1}</MarkAbs>\n", X, Y);
    else
      EC_AppendJobList("<MarkAbs>{0}; {1}; {2}</MarkAbs>\n", X, Y, Z);
    m_cmdsProcessed++;
  }

  public void EC_MarkAbsEx(float X, float Y, float Z = FLOAT_NO_MOVE)
  {
    if (Z == FLOAT_NO_MOVE)
      EC_AppendJobList("<MarkAbsEx>{0}; {1}</MarkAbsEx>\n", X, Y);
    else
      EC_AppendJobList("<MarkAbsEx>{0}; {1}; {2}</MarkAbsEx>\n", X, Y, Z);
    m_cmdsProcessed++;
  }

  public void EC_MarkAbsList(float tickInUsec, List<Point3D> points)
  {
    if (points.Count > 0)
    {
      EC_AppendJobList("<MarkAbsList tick='{0}'>\n", tickInUsec);
      foreach (Point3D point in points)
        EC_AppendJobList("<Pt>{0}; {1}; {2}</Pt>\n", point.X, point.Y, point.Z);
      EC_AppendJobList("</MarkAbsList>\n");
      m_cmdsProcessed += points.Count;
    }
  }

  public void EC_MarkRel(float X, float Y, float Z = FLOAT_NO_MOVE)
  {
    if (Z == FLOAT_NO_MOVE)
      EC_AppendJobList("<MarkRel>{0}; {1}</MarkRel>\n", X, Y);
    else
      EC_AppendJobList("<MarkRel>{0}; {1}; {2}</MarkRel>\n", X, Y, Z);
    m_cmdsProcessed++;
  }

  public void EC_MarkRelEx(float X, float Y, float Z = FLOAT_NO_MOVE)
  {
    if (Z == FLOAT_NO_MOVE)
      EC_AppendJobList("<MarkRelEx>{0}; {1}</MarkRelEx>\n", X, Y);
    else
      EC_AppendJobList("<MarkRelEx>{0}; {1}; {2}</MarkRelEx>\n", X, Y, Z);
    m_cmdsProcessed++;
  }

  public void EC_WobbleEnable(bool enable)
  {
    EC_AppendJobList("<WobbleEnable>{0}</WobbleEnable>\n", enable ? 1 : 0);
    m_cmdsProcessed++;
  }
  #endregion

  #region Laser commands
  public void EC_SetLaserEnableDelay(float delayInMsec)
  {
    EC_AppendJobList("<set id='LaserEnableDelay'>{0}</set>\n", delayInMsec);
    m_cmdsProcessed++;
  }

  public void EC_SetLaserEnableTimeout(float timeoutInMsec)
  {
    EC_AppendJobList("<set id='LaserEnableTimeout'>{0}</set>\n", timeoutInMsec);
    m_cmdsProcessed++;
  }

  public void EC_SetLaserFPK(float positionInUsec, float lengthInUsec)
  {
    EC_AppendJobList("<set id='LaserFPK'>{0}; {1}</set>\n", EC_uSecToLaserTicks(positionInUsec), EC_uSecToLaserTicks(lengthInUsec));
    m_cmdsProcessed++;
  }

  public void EC_SetLaserModDelay(float delayInUsec)
  {
    EC_AppendJobList("<set id='LaserModDelay'>{0}</set>\n", EC_uSecToLaserTicks(delayInUsec));
    m_cmdsProcessed++;
  }

  public void EC_SetLaserOffDelay(float delayInUsec)
  {
    EC_AppendJobList("<set id='LaserOffDelay'>{0}</set>\n", delayInUsec);
    m_cmdsProcessed++;
  }

  public void EC_SetLaserOnDelay(float delayInUsec)
  {
    EC_AppendJobList("<set id='LaserOnDelay'>{0}</set>\n", delayInUsec);
    m_cmdsProcessed++;
  }

  public void EC_SetLaserStandby(ushort laserID, float widthInUsec, float periodInUsec)
  {
    if (widthInUsec > periodInUsec)
      widthInUsec = periodInUsec;

    EC_AppendJobList("<set id='LaserStandby'>{0}; {1}; {2}</set>\n", laserID, EC_uSecToLaserTicks(widthInUsec), EC_uSecToLaserTicks(periodInUsec));
    m_cmdsProcessed++;
  }

  public void EC_SetLaserPipelineDelay(float delayInUsec)
  {
    EC_AppendJobList("<set id='LaserPipelineDelay'>{0}</set>\n", delayInUsec);
    m_cmdsProcessed++;
  }

  public void EC_SetLaserPower(byte powerPortInBits)
  {
    EC_AppendJobList("<set id='LaserPower'>{0}</set>\n", powerPortInBits);
    m_cmdsProcessed++;
  }

  public void EC_SetLaserPowerDelay(float durationInUsec)
  {
    EC_AppendJobList("<set id='LaserPowerDelay'>{0}</set>\n", durationInUsec);
    m_cmdsProcessed++;
  }

  public void EC_SetLaserPulse(ushort laserID, float widthInUsec, float periodInUsec)
  {
    if (widthInUsec > periodInUsec)
      widthInUsec = periodInUsec;

    EC_AppendJobList("<set id='LaserPulse'>{0}; {1}; {2}</set>\n", laserID, EC_uSecToLaserTicks(widthInUsec), EC_uSecToLaserTicks(periodInUsec));
    m_cmdsProcessed++;
  }

  public void EC_SetLaserTiming(double valueInUsec)
  {
    EC_SetLaserTimingResolution(valueInUsec);
  }

  public void EC_SetLaserModType(ushort type)
  {
    EC_AppendJobList("<set id='LaserModType'>{0}</set>\n", type);
    m_cmdsProcessed++;
  }

  public void EC_EnableLaser(bool enable)
  {
    EC_AppendJobList("<set id='EnableLaser'>{0}</set>\n", enable ? "true" : "false");
    m_cmdsProcessed++;
  }

  public void EC_LaserEnable(bool enable)
  {
    EC_EnableLaser(enable);
  }

  public void EC_LaserOn(float durationInUsec)
  {
    EC_AppendJobList("<LaserOn>{0}</LaserOn>\n", durationInUsec);
    m_cmdsProcessed++;
  }

  public void EC_LaserFire(ushort waitMode, float durationInUsec)
  {
    EC_AppendJobList("<LaserFire>{0}; {1}</LaserFire>\n", waitMode, durationInUsec);
    m_cmdsProcessed++;
  }

  public void EC_LaserSignalOff()
  {
    EC_AppendJobList("<LaserSignalOff></LaserSignalOff>\n");
    m_cmdsProcessed++;
  }

  public void EC_LaserSignalOn()
  {
    EC_AppendJobList("<LaserSignalOn></LaserSignalOn>\n");
    m_cmdsProcessed++;
  }
  #endregion

  #region I/O and job control
  public void EC_WaitForIO(ushort portNum, IOLevelPolarity levelPolarity, float timeOutInUsec, float debounceInMsec)
  {
    EC_AppendJobList("<WaitForIO>{0}; {1}; {2}; {3}</WaitForIO>\n", portNum, (int)levelPolarity, timeOutInUsec, debounceInMsec);
    m_cmdsProcessed++;
  }

  public void EC_WriteAnalog(ushort portNum, ushort setting)
  {
    EC_AppendJobList("<WriteAnalog>{0}; {1}</WriteAnalog>\n", portNum, setting);
    m_cmdsProcessed++;
  }

  public void EC_WriteDigital(ushort portNum, ushort setting)
  {
    EC_AppendJobList("<WriteDigital>{0}; {1}</WriteDigital>\n", portNum, setting);
    m_cmdsProcessed++;
  }

  public void EC_ApplicationEvent(ushort paramHigh, ushort paramLow)
  {
    EC_AppendJobList("<ApplicationEvent>{0}; {1}</ApplicationEvent>\n", paramHigh, paramLow);
    m_cmdsProcessed++;
  }

  public void EC_BeginJob()
  {
    EC_AppendJobList("<BeginJob></BeginJob>\n");
    m_cmdsProcessed++;
  }

  public void EC_EndJob()
  {
    EC_AppendJobList("<EndJob></EndJob>\n");
    m_cmdsProcessed++;
  }

  public void EC_JobDataCntr(uint value)
  {
    EC_AppendJobList("<JobDataCntr>{0}</JobDataCntr>\n", value);
    m_cmdsProcessed++;
  }

  public void EC_JobMarker(ushort value)
  {
    EC_AppendJobList("<JobMarker>{0}</JobMarker>\n", value);
    m_cmdsProcessed++;
  }

  public void EC_JobTimer(ushort action)
  {
    EC_AppendJobList("<JobTimer>{0}</JobTimer>\n", action);
    m_cmdsProcessed++;
  }

  public void EC_LongDelay(float durationInUsec)
  {
    EC_AppendJobList("<LongDelay>{0}</LongDelay>\n", durationInUsec);
    m_cmdsProcessed++;
  }
  #endregion

  #region Field and transform settings
  public void EC_SetActiveCorrectionTable(ushort table)
  {
    EC_AppendJobList("<set id='ActiveCorrectionTable'>{0}</set>\n", table);
    m_cmdsProcessed++;
  }

  public void EC_SetFieldOffset(float xOffset, float yOffset, float zOffset = 0f)
  {
    EC_AppendJobList("<set id='FieldOffset'>{0}; {1}; {2}</set>\n", xOffset, yOffset, zOffset);
    m_cmdsProcessed++;
  }

  /// <summary>
  /// Rounds the rotation to the nearest multiple of 90 degrees.
  /// </summary>
  public void EC_SetFieldOrientation(ushort rotation)
  {
    int orientation = (rotation + 45) % 360;
    orientation = orientation / 90 * 90;
    EC_AppendJobList("<set id='FieldOrientation'>{0}</set>\n", orientation);
    m_cmdsProcessed++;
  }

  public void EC_SetOffset(float xOffset, float yOffset, float zOffset = 0f)
  {
    EC_AppendJobList("<set id='Offset'>{0}; {1}; {2}</set>\n", xOffset, yOffset, zOffset);
    m_cmdsProcessed++;
  }

  public void EC_SetTransform(float M00, float M01, float M10, float M11)
  {
    EC_AppendJobList("<set id='Transform'>{0}; {1}; {2}; {3}</set>\n", M00, M01, M10, M11);
    m_cmdsProcessed++;
  }

  public void EC_SetTransformEnable(ushort transformID)
  {
    EC_AppendJobList("<set id='TransformEnable'>{0}</set>\n", transformID);
    m_cmdsProcessed++;
  }

  public void EC_SetRTCCompatibility(bool enable)
  {
    EC_AppendJobList("<set id='RTCCompatibility'>{0}</set>\n", enable ? "true" : "false");
    m_cmdsProcessed++;
  }

  public void EC_SetLaserModeConfig(ushort bitmask)
  {
    EC_AppendJobList("<set id='LaserModeConfig'>0x{0:X}</set>\n", bitmask);
    m_cmdsProcessed++;
  }
  #endregion

  #region Raster commands
  public void EC_SetRasterMode(ushort mode)
  {
    EC_AppendJobList("<set id='RasterMode'>{0}</set>\n", mode);
    m_cmdsProcessed++;
  }

  /// <summary>
  /// Sets the pixel map. Only a map of exactly 256 entries is written.
  /// </summary>
  public void EC_SetPixelMap(ushort[] pixels)
  {
    if (pixels.Length == 256)
    {
      EC_AppendJobList("<set id='PixelMap'>");
      for (int i = 0; i < 255; i++)
        EC_AppendJobList("{0}; ", pixels[i]);
      EC_AppendJobList("{0}</set>\n", pixels[255]);
      m_cmdsProcessed++;
    }
  }

  public void EC_SetRasterParams(ushort param)
  {
    EC_AppendJobList("<set id='RasterParams'>{0}</set>\n", param);
    m_cmdsProcessed++;
  }

  public void EC_SetRasterModulationMode(ushort modulationMode)
  {
    EC_AppendJobList("<set id='RasterModulationMode'>{0}</set>\n", modulationMode);
    m_cmdsProcessed++;
  }

  public void EC_SetRasterPixelDepth(ushort pixelDepth)
  {
    EC_AppendJobList("<set id='RasterPixelDepth'>{0}</set>\n", pixelDepth);
    m_cmdsProcessed++;
  }

  public void EC_RasterLine(float x, float y, float z, ushort[] pixels)
  {
    if (pixels.Length != 0)
    {
      EC_AppendJobList("<RasterLine X='{0}' Y='{1}' Z='{2}'>{3}", x, y, z, pixels[0]);
      for (int i = 1; i < pixels.Length; i++)
        EC_AppendJobList("; {0}", pixels[i]);
      EC_AppendJobList("</RasterLine>\n");
      m_cmdsProcessed++;
    }
  }

  public void EC_SetLaserModDelay(int modDelay1InNsec, int modDelay2InNsec)
  {
    EC_AppendJobList("<set id='LaserModDelay'>{0};{1}</set>\n", modDelay1InNsec, modDelay2InNsec);
    m_cmdsProcessed++;
  }
  #endregion

  #region Polygon scanner commands
  public void EC_PolygonSync(float tScanDelayInSec)
  {
    EC_AppendJobList("<set id='PolygonSync'>{0}</set>\n", tScanDelayInSec);
    m_cmdsProcessed++;
  }

  public void EC_SetPolygonMode(ushort polygonMode)
  {
    EC_AppendJobList("<set id='PolygonMode'>{0}</set>\n", polygonMode);
    m_cmdsProcessed++;
  }

  public void EC_SetPolygonEnable(bool polygonEnable)
  {
    EC_AppendJobList("<set id='PolygonEnable'>{0}</set>\n", polygonEnable ? "True" : "False");
    m_cmdsProcessed++;
  }

  public void EC_SetPolygonSingleFacetMode(bool polygonSingleFacetMode)
  {
    EC_AppendJobList("<set id='PolygonSingleFacetMode'>{0}</set>\n", polygonSingleFacetMode ? "True" : "False");
    m_cmdsProcessed++;
  }

  public void EC_PolygonUseFacet(ushort useFacet)
  {
    EC_AppendJobList("<set id='PolygonUseFacet'>{0}</set>\n", useFacet);
    m_cmdsProcessed++;
  }

  public void EC_PolygonLineInset(ushort lineInsetInPercentage)
  {
    EC_AppendJobList("<set id='PolygonLineInset'>{0}</set>\n", lineInsetInPercentage);
    m_cmdsProcessed++;
  }
  #endregion

  #region Marking on the fly
  public void EC_SetMotfCalFactor(float calFactor)
  {
    EC_AppendJobList("<set id='MotfCalFactor'>{0}</set>\n", calFactor);
    m_cmdsProcessed++;
  }

  public void EC_SetMotfDelayComp(float delayInUsec)
  {
    EC_AppendJobList("<set id='MotfDelayComp'>{0}</set>\n", delayInUsec);
    m_cmdsProcessed++;
  }

  /// <summary>
  /// Rounds the direction to the nearest multiple of 90 degrees.
  /// </summary>
  public void EC_SetMotfDirection(ushort direction)
  {
    int motfDirection = (direction + 45) % 360;
    motfDirection = motfDirection / 90 * 90;
    EC_AppendJobList("<set id='MotfDirection'>{0}</set>\n", motfDirection);
    m_cmdsProcessed++;
  }

  public void EC_SetMotfMode(ushort mode)
  {
    EC_AppendJobList("<set id='MotfMode'>{0}</set>\n", mode);
    m_cmdsProcessed++;
  }

  public void EC_SetMotfTrigger(ushort pin, ushort edge)
  {
    EC_AppendJobList("<set id='MotfTrigger'>{0}; {1}</set>\n", pin, edge);
    m_cmdsProcessed++;
  }

  public void EC_SetMotfTriggerEx(ushort pin, ushort edge, uint threshold)
  {
    EC_AppendJobList("<set id='MotfTriggerEx'>{0}; {1}; {2}</set>\n", pin, edge, threshold);
    m_cmdsProcessed++;
  }

  public void EC_MotfEnable(bool enableTracking)
  {
    EC_AppendJobList("<MotfEnable>{0}</MotfEnable>\n", enableTracking ? 1 : 0);
    m_cmdsProcessed++;
  }

  public void EC_MotfWaitForCount(bool absoluteMode, bool primaryEncoder, uint countInBits)
  {
    EC_AppendJobList("<MotfWaitForCount mode='{0}' encoder='{1}'>{2}</MotfWaitForCount>\n",
      absoluteMode ? "absolute" : "relative", primaryEncoder ? "primary" : "secondary", countInBits);
    m_cmdsProcessed++;
  }

  public void EC_MotfWaitForTrigger(uint countInBits)
  {
    EC_AppendJobList("<MotfWaitForTrigger>{0}</MotfWaitForTrigger>\n", countInBits);
    m_cmdsProcessed++;
  }

  public void EC_MotfResetJump(float x, float y, float z, float delayInUsec)
  {
    EC_AppendJobList("<MotfResetJump>{0}; {1}; {2}; {3}</MotfResetJump>\n", x, y, z, delayInUsec);
    m_cmdsProcessed++;
  }

  public void EC_LaserScribe(uint countInBits)
  {
    EC_AppendJobList("<LaserScribe>{0}</LaserScribe>\n", countInBits);
    m_cmdsProcessed++;
  }

  public void EC_LaserRegulation(ushort fMin, ushort fMax, float dcMin, float dcMax)
  {
    EC_AppendJobList("<LaserRegulation>{0}; {1}; {2}; {3}</LaserRegulation>\n", fMin, fMax, dcMin, dcMax);
    m_cmdsProcessed++;
  }
  #endregion

  #region Scan head tuning
  public void EC_SetVelocityComp(ushort mode, ushort maxComp, ushort aggressivity)
  {
    EC_AppendJobList("<set id='VelocityComp'>{0}; {1}; {2}</set>\n", mode, maxComp, aggressivity);
    m_cmdsProcessed++;
  }

  public void EC_SetSettleCheckMode(SettleCheckPort input, uint mask, uint value, float timeoutInUsec, float checkDelayInUsec, SettleCheckMode mode)
  {
    EC_AppendJobList("<set id='SettleCheckMode'>{0}; 0x{1:X8}; 0x{2:X8}; {3}; {4}; {5}</set>\n",
      (int)input, mask, value, timeoutInUsec, checkDelayInUsec, (int)mode);
    m_cmdsProcessed++;
  }

  public void EC_CalibrateJumpTime(uint axisMask, uint averagingMode, float maxDistance, float smallestStep, bool logData)
  {
    EC_AppendJobList("<CalibrateJumpTime>0x{0:X}; {1}; {2}; {3}; {4}</CalibrateJumpTime>\n",
      axisMask, averagingMode, maxDistance, smallestStep, logData ? "true" : "false");
    m_cmdsProcessed++;
  }

  public void EC_CalibrateJumpTime(uint axisMask, uint averagingMode, float maxDistance, float smallestStep, bool logData, uint maxErrors)
  {
    EC_AppendJobList("<CalibrateJumpTime>0x{0:X}; {1}; {2}; {3}; {4}; {5}</CalibrateJumpTime>\n",
      axisMask, averagingMode, maxDistance, smallestStep, logData ? "true" : "false", maxErrors);
    m_cmdsProcessed++;
  }
  #endregion

  #region Segments and sequences
  public void EC_StartSegment(string segmentName, bool deferred, ushort iterations = 1)
  {
    EC_AppendJobList("<Segment id='{0}' iterations='{1}' deferred='{2}'>\n", segmentName, iterations, deferred ? "true" : "false");
    m_cmdsProcessed = 0;
  }

  public void EC_EndSegment()
  {
    EC_AppendJobList("</Segment>\n");
  }

  public void EC_StartSequence(int iterations)
  {
    EC_AppendJobList("<Sequence iterations='{0}'>\n", iterations);
  }

  public void EC_EndSequence()
  {
    EC_AppendJobList("</Sequence>\n");
  }

  public void EC_RunSegment(string segmentName, int iterations)
  {
    EC_AppendJobList("<RunSegment>{0}; {1}</RunSegment>\n", segmentName, iterations);
  }

  public void EC_DeleteSegment(string segmentName)
  {
    EC_AppendJobList("<DeleteSegment>{0}</DeleteSegment>\n", segmentName);
  }

  public void EC_DeleteAllSegments()
  {
    EC_AppendJobList("<DeleteAllSegments></DeleteAllSegments>\n");
  }

  public void EC_DisableSegment(string segmentName)
  {
    EC_AppendJobList("<DisableSegment>{0}</DisableSegment>\n", segmentName);
  }

  public void EC_EnableSegment(string segmentName)
  {
    EC_AppendJobList("<EnableSegment>{0}</EnableSegment>\n", segmentName);
  }
  #endregion
}
