/*
 * Drives ECSession's interactive test round, its file execution, its event handlers and its login,
 * against one listed controller. The constructor writes the Admin and Control data into storage,
 * where each file names the next by its storage name, then logs the session in, so every test
 * starts logged in. Message boxes are answered through Bench.Run, and each test reads the printed
 * call log, whose lines have the form "cS.call(arguments) = code".
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using CamTech.ECUtilsMain;
using CamTech.SessionMain;
using SELLEZOSessionTest;
using Xunit;

public class ECSessionTests : Bench
{
    // The storage names that the Admin and Control data give, in ECSession's order.
    static readonly string[] dataFiles = { "ControlMain", "Lens100", "LaserA", "UserA", "Corr100", "PerfA", "ServoA", "VectorA" };

    readonly ECSession session;

    public ECSessionTests() : base("MSN-1 127.0.0.21 127.0.0.22 5121")
    {
        // AdminConfig names ControlMain, and ControlMain.xml names the other seven files.
        File.WriteAllText(Path.Combine(storage, "AdminConfig.xml"), "<AdminData><ControlFile>ControlMain</ControlFile></AdminData>");
        File.WriteAllText(Path.Combine(storage, "ControlMain.xml"), "<ControlConfigData><LensFile>Lens100</LensFile>" +
            "<LaserFile>LaserA</LaserFile><UserFile>UserA</UserFile><CorrFile1>Corr100</CorrFile1><PerformanceFile>PerfA</PerformanceFile>" +
            "<ServoFile>ServoA</ServoFile><VectorFile>VectorA</VectorFile></ControlConfigData>");
        // Skip(1) leaves out ControlMain, because its file was written above with real content.
        // The others get only an empty element.
        foreach (string name in dataFiles.Skip(1))
            File.WriteAllText(Path.Combine(storage, name + ".xml"), "<" + name + " />");
        session = new ECSession("127.0.0.22", 5121, new ECUtils());
        Run(No, () => Assert.True(session.Login("127.0.0.21")));
    }

    // Each call that the session makes is shown with its code; 0 is no error.
    static void AssertNoCallFailed(string printed) => Assert.DoesNotMatch(@"\) = [1-9]", printed);

    [Fact]
    public void EveryTestAnsweredYesRunsInTurn()
    {
        // Yes to every box except REPEAT, so the round runs once. The typed lines answer the
        // console prompts in the order they are asked.
        string printed = Run(question => question.Contains("REPEAT") ? "No" : "Yes", () => session.SessionTest(),
            "5", "FF", "1", "2", "", "2", "", "0", "DefaultJob.xml");

        string[] steps = { "SET INTERLOCKS", "SET DIGITAL INPUTS", "SET JOB TRANSFORM", "SET JOB OFFSET", "CorrectionData",
            "FixData", "saved XML", "saveJobData", "stress-test", "SUSPEND", "RESUME", "ABORT", "Stop Current", "Stop All",
            "EXECUTE LOCAL JOB ?", "Continuous", "FPGA REGISTERS", "race condition", "Streaming Job", "Structured Job",
            "Jump and Fire", "Jump and Drill", "REPEAT", "RESTART" };
        // One box per step, in this order. Zip pairs each expected fragment with the box at the
        // same index.
        Assert.Equal(steps.Length, boxes.Count);
        Assert.All(steps.Zip(boxes, (step, box) => box.Contains(step)), Assert.True);
        AssertNoCallFailed(printed);
        Assert.Contains("cS.sendStreamData(CorrectionData, CorrRotated10Degrees.xml, <Data type='CorrectionData'", printed);
        // Fixed data is read and written back under the names that the Admin and Control data give.
        foreach (string name in dataFiles)
            Assert.Contains("cS.sendFixedData(" + name + ", ", printed);
        // Fixed data is expected to finish without the wait for its done event.
        Assert.DoesNotContain("waiting for FixedData Event Done", printed);
        // The saved job goes to each location, is sent twice and then runs from location 0.
        Assert.All(new[] { 0, 1, 2 }, location => Assert.True(File.Exists(Path.Combine(storage, "Location" + location, "DefaultJob.xml"))));
        Assert.Contains("cS.sendStreamData(1, , ) = 0", printed);
        Assert.Contains("name='DefaultJob.xml'/> </Data>, ) = 0", printed);
        // The registers give back what the first tests set.
        Assert.Contains("<InterlockEnable>0x15</InterlockEnable><DigitalInputConfig>0x0FF,0x01,0x02</DigitalInputConfig>" +
            "<RTJobTransform2D>1,45.0,20.0,-20.0</RTJobTransform2D>", printed);
        Assert.Contains("cS.sendPriorityData(RESTART TARGET, , ) = 0", printed);
    }

    [Fact]
    public void TheStressThreadEndsWithASendLoopOfNone()
    {
        // Only the stress-test question is answered Yes, so the job runs with the register-reading
        // thread started.
        Run(question => question.Contains("stress-test") ? "Yes" : "No", () => session.ExecuteXMLFile(jobsPath, "DefaultJob.xml"), "0", "");

        // The thread that reads the registers ends its last read, then reads no more.
        Run(No, () => Thread.Sleep(300));
        Assert.DoesNotMatch(@"(?m)^cS\.getPriorityData\(GetRegisters", Run(No, () => Thread.Sleep(300)));
    }

    [Fact]
    public void EachTestAnsweredNoIsSkipped()
    {
        string printed = Run(No, () => session.SessionTest());

        // Answered No throughout, the round shows 16 boxes, the 15th of them REPEAT.
        Assert.Equal(16, boxes.Count);
        Assert.Contains("REPEAT", boxes[14]);
        // Only the first three send, to reset what they set.
        Assert.Equal(new[] { "SetInterlockEnable, none 00, ", "SetDigitalInputConfig, none 00, 00", "SetRTJobTransform2D, none, Offset (0,0), )" },
            Regex.Matches(printed, @"cS\.send\w+\((.*)\) = 0").Cast<Match>().Select(match => match.Groups[1].Value));
    }

    [Fact]
    public void AFailingTestEndsTheRoundAtTheRestart()
    {
        // Yes only to the local-job question. The typed "1" and "Missing.job" answer its prompts.
        string printed = Run(question => question.StartsWith("Do you want to EXECUTE LOCAL JOB ?") ? "Yes" : "No",
            () => session.SessionTest(), "1", "Missing.job");

        // The job that is not found returns code 7. The round then skips ahead to RESTART, so
        // later steps such as the FPGA registers never ask.
        Assert.Contains("name='Missing.job'/> </Data>, ) = 7 File not found", printed);
        Assert.Contains("RESTART", boxes.Last());
        Assert.DoesNotContain(boxes, box => box.Contains("FPGA REGISTERS"));
    }

    [Fact]
    public void SavedLogAndJobFilesRun()
    {
        string folder = root + "Sample Test Jobs/";
        // Three parts separated by lines of asterisks. The last part has no closing tag and no
        // separator after it, so only two stream sends are expected.
        File.WriteAllText(folder + "Test.log", "<Data type='JobData'><BeginJob />\n<EndJob /></Data>\n*************\n" +
            "<Data type='JobData'><JumpAbs>1; 1</JumpAbs></Data>\n*************\n<Data type='JobData'>after the last separator\n");
        File.WriteAllText(folder + "Test.job", "job");

        string log = Run(No, () => Assert.Equal(0u, session.ExecuteFile(jobsPath, "Test.log")), "1", "");
        // Yes to the question containing "Data ()" makes the .job file go to flash.
        string job = Run(question => question.Contains("Data ()") ? "Yes" : "No", () => Assert.Equal(0u, session.ExecuteFile(jobsPath, "Test.job")));

        // The text after the last separator is never sent.
        Assert.Equal(2, Regex.Matches(log, @"cS\.sendStreamData\(, , \) = 0").Count);
        AssertNoCallFailed(log + job);
        Assert.Contains("cS.requestJobNameList(1, in USB, <JobList><Job>Test.job</Job></JobList>) = 0", job);
        Assert.Contains("cS.sendJobData (to FLASH, " + jobsPath + "Test.job, ) = 0", job);
        // The .txt extension is not run, and the call returns 1.
        Assert.Equal(1u, session.ExecuteFile(jobsPath, "Test.txt"));
    }

    [Fact]
    public void InterlockEventAbortsAndDataErrorResendsTheLastJob()
    {
        // Reads the private Session inside ECSession. Raise then invokes its private event
        // delegates directly, with the arguments a controller would send.
        Session cS = (Session)typeof(ECSession).GetField("cS", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session);
        // Raises an event of the session, as the controller does.
        void Raise(string name, params object[] args) =>
            ((Delegate)typeof(Session).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cS)).DynamicInvoke(args);

        // The first argument has 9021 in its high 16 bits and 0x5040 in its low 16 bits. With 3 as
        // the second argument, the handler prints the interlock and aborts the job.
        string interlock = Run(No, () => Raise("OnMessageEvent", (9021u << 16) | 0x5040u, 3u));
        // A data event with code 5 makes the session resend the last job, while code 4 makes it
        // send nothing.
        string timeout = Run(No, () => Raise("OnDataEvent", 2u, 5u, "timeout"));
        string other = Run(No, () => Raise("OnDataEvent", 2u, 4u, "other"));

        Assert.Contains("<=Interlock 0x0003", interlock);
        Assert.Contains("cS.sendPriorityData(ABORT JOB, , ) = 0", interlock);
        Assert.Contains("cS.sendStreamData(0, , ) = 0", timeout);
        Assert.DoesNotContain("sendStreamData", other);
    }

    [Fact]
    public void AFailedLoginShowsItsBoxAndIsTriedAgain()
    {
        // Port 5999 is not in the list, so the login is expected to fail with code 3.
        var other = new ECSession("127.0.0.22", 5999, new ECUtils());

        // A failed login leaves the session logged out, so the second call tries again.
        string printed = Run(question => "OK", () => Assert.False(other.Login("127.0.0.21") || other.Login("127.0.0.21")));

        Assert.Equal(2, Regex.Matches(printed, @"cS\.loginSession\(127\.0\.0\.21, 5999, \) = 3").Count);
        Assert.Equal(Enumerable.Repeat("ERROR: failed to login to target: 127.0.0.21", 2), boxes);
    }
}
