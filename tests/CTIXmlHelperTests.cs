/*
 * Checks the XML that CTIXmlHelper writes for a job and the codes its send calls return, against
 * the one controller that the base constructor lists. Each test builds commands in the helper,
 * which wraps a Session, and reads the text back through EC_GetJobXml. Tests that must send first
 * log the session in. After a send that succeeds, the tests expect the helper to hold only the
 * NewPacket header.
 */
using System.Globalization;
using CamTech.SessionMain;
using SBCLDevIO;
using Xunit;

public class CTIXmlHelperTests : Bench
{
    /// <summary>
    /// The header of a fresh packet. When the XML starts with it, the tests take that as proof that
    /// the last packet was sent and a new one begun.
    /// </summary>
    const string NewPacket = "<Data type='JobData' rev='2.0'>\n";
    readonly Session session = new Session();
    readonly CTIXmlHelper helper;

    public CTIXmlHelperTests() : base("MSN-1 127.0.0.21 127.0.0.22 5121")
    {
        helper = new CTIXmlHelper(session);
    }

    /// <summary>
    /// Logs the session into the listed controller on port 5121. The tests treat a return of 0 as a
    /// successful login.
    /// </summary>
    uint Login() => session.loginSession("127.0.0.22", "127.0.0.21", 5121, "", "", 10);

    // Sends a structured packet whose one sequence runs the segment.
    long RunSegment(string name)
    {
        // Builds the packet in order: start the packet, open sequence 1, run the segment, close
        // the sequence, close the packet, then send. The send's code is returned, and the deletion
        // test expects it to be nonzero once the segment is gone.
        helper.EC_StartStructuredPacket();
        helper.EC_StartSequence(1);
        helper.EC_RunSegment(name, 1);
        helper.EC_EndSequence();
        helper.EC_EndStructuredPacket();
        return helper.EC_SendStructuredPacket();
    }

    [Fact]
    public void FlushSendsALongListAndStartsANewPacket()
    {
        bool flushed = true;
        helper.EC_StartPacket();
        // 4999 commands are expected to stay in the packet, because the flush reports flushed
        // false and returns 0.
        for (int i = 0; i < 4999; i++)
            helper.EC_JumpAbs(i, i);
        Assert.Equal(0, helper.EC_Flush(ref flushed));
        Assert.False(flushed);

        // This makes 5000 commands, and now the flush tries to send.
        helper.EC_MarkAbs(1, 1);
        // Not logged in, the packet is not sent and stays as it is.
        Assert.Equal(2, helper.EC_Flush(ref flushed));
        Assert.True(flushed);
        // The send failed, but the packet was still closed with its end tag.
        Assert.EndsWith("</Data>\n", helper.EC_GetJobXml());

        Assert.Equal(0u, Login());
        helper.EC_StartPacket();
        // Once logged in, a flush of 5000 marks sends them, and the helper then holds only the
        // header of a new packet.
        for (int i = 0; i < 5000; i++)
            helper.EC_MarkAbs(i, i);
        Assert.Equal(0, helper.EC_Flush(ref flushed));
        Assert.True(flushed);
        Assert.Equal(NewPacket, helper.EC_GetJobXml());
    }

    [Fact]
    public void DeleteAllSegmentsForgetsTheDefinedSegments()
    {
        Login();
        helper.EC_StartStructuredPacket();
        // Defines the segment "Marks" inside a structured packet, so that a later sequence can run
        // it by name.
        helper.EC_StartDeferredSegment("Marks");
        helper.EC_MarkAbs(1, 1);
        helper.EC_EndDeferredSegment();
        helper.EC_EndStructuredPacket();
        Assert.Equal(0u, helper.EC_SendStructuredPacket());
        Assert.Equal(0, RunSegment("Marks"));

        // The deletion is sent at once and returns 0 when the controller accepts it.
        Assert.Equal(0, helper.EC_DeleteAllSegments_ActionCmd());
        // A blank packet follows the deletion to run it.
        Assert.StartsWith(NewPacket + "<ApplicationEvent>1; ", helper.EC_GetJobXml());

        // After the deletion, running "Marks" must fail.
        Assert.NotEqual(0, RunSegment("Marks"));
    }

    [Theory]
    [InlineData(ScanHead.SH_Head2, "0x00007700; 0x00007700")]
    [InlineData(ScanHead.SH_HeadBoth, "0x00007777; 0x00007777")]
    public void GsbSettleCheckWatchesTheStatusByteOfEachHead(ScanHead head, string maskAndValue)
    {
        // The expected line has mode 3, then the mask and value from the data row (0x7700 for head
        // 2, 0x7777 for both heads), then 10000, the 80 passed here, and 0.
        helper.EC_SetScanHeadSettleCheckMode(head, 80, SettleCheckPort.SettleCheckPort_GSBStatus, SettleCheckMode.SettleCheckMode_BeforeFiring);

        Assert.Equal("<set id='SettleCheckMode'>3; " + maskAndValue + "; 10000; 80; 0</set>\n", helper.EC_GetJobXml());
    }

    [Fact]
    public void LaserPulsesShareTheirPeriodAndTimesAreInLaserTicks()
    {
        // 0.01 us a tick until a resolution is set.
        helper.EC_SetLaserTimings(100, 10, 5, 20);
        // 2.5 us at 0.01 us a tick gives LaserOnTime 250, while the delay 3 and output mode 0 are
        // written as given.
        helper.EC_StartJumpAndFireList(2.5f, 3, 0);

        // Both pulses share the period 100 us, which is 10000 ticks. The widths 10 and 20 become
        // 1000 and 2000 ticks.
        Assert.Equal("<set id='LaserPulse'>1; 1000; 10000</set>\n<set id='LaserPulse'>2; 2000; 10000</set>\n" +
            "<JumpAndFireList LaserOnTime='250' LaserOnDelay='3' OutputMode='0'>\n", helper.EC_GetJobXml());
    }

    [Fact]
    public void NumbersAreWrittenWithADecimalPointInEveryCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German formatting uses a comma as the decimal separator, so any number written through
        // the current culture would show up as 1,5 instead of 1.5.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            helper.EC_JumpAbs(1.5f, -2.25f);
            helper.EC_AddPtToJumpAndDrillList(0.5f, 1);
        }
        finally
        {
            // Restored in finally so that a failing write cannot leave later tests in the German
            // culture.
            CultureInfo.CurrentCulture = culture;
        }

        Assert.Equal("<JumpAbs>1.5; -2.25</JumpAbs>\n<Pt>0.5; 1</Pt>\n", helper.EC_GetJobXml());
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(3, 3)]
    [InlineData(9, 4)]
    public void SelectCorTableSendsATableFromOneToFour(int table, int selected)
    {
        Login();

        // The data rows show the table being kept within 1 to 4: 0 becomes 1, 3 stays 3, and 9
        // becomes 4.
        Assert.Equal(0, helper.EC_SelectCorTable(table));

        // The selection is sent at once with an ApplicationEvent after it, and the helper then
        // starts a new packet.
        Assert.StartsWith(NewPacket + "<set id='ActiveCorrectionTable'>" + selected + "</set>\n<ApplicationEvent>1; ", helper.EC_GetJobXml());
    }
}
