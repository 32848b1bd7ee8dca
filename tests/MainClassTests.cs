/*
 * Runs MainClass.Main from start to end with two listed controllers, or fewer after ListOnly trims
 * the list. Message boxes are answered through Bench.Run. The tests check which controller is
 * logged into, that the session test questions follow the login, and the single box shown when no
 * controller is found.
 */
using System.IO;
using System.Linq;
using Xunit;

public class MainClassTests : Bench
{
    public MainClassTests() : base("MSN-1 127.0.0.21 127.0.0.22 5121", "MSN-2 127.0.0.31 127.0.0.32 5131") { }

    /// <summary>
    /// Keeps the first count lines of the controller list. A count of 0 leaves the file empty.
    /// </summary>
    void ListOnly(int count) =>
        File.WriteAllLines(System.Environment.GetEnvironmentVariable("CTI_CONTROLLER_LIST"),
            File.ReadAllLines(System.Environment.GetEnvironmentVariable("CTI_CONTROLLER_LIST")).Take(count));

    [Fact]
    public void OneControllerIsFoundLoggedIntoAndTested()
    {
        ListOnly(1);

        // With only one controller, no box asks which one to use, so the first box is already the
        // first session-test question.
        string printed = Run(No, () => MainClass.Main(new string[0]));

        // The address and port come from the controller's system info.
        Assert.Contains("<IP>127.0.0.21</IP>", printed);
        Assert.Contains("cS.loginSession(127.0.0.21, 5121, ) = 0", printed);
        Assert.Equal("Do you want to SET INTERLOCKS ?", boxes[0].Split('\n')[0]);
        Assert.Contains("cS.logoutSession(, , ) = 0", printed);
        Assert.Contains("iBroadcast.Detach", printed);
    }

    [Fact]
    public void NoControllerFoundShowsItsBox()
    {
        ListOnly(0);

        string printed = Run(question => "OK", () => MainClass.Main(new string[0]));

        Assert.Equal(new[] { "ERROR: Search did not find any controllers" }, boxes);
        Assert.DoesNotContain("loginSession", printed);
    }

    [Fact]
    public void OfTwoControllersTheOneAnsweredYesIsUsed()
    {
        string printed = Run(question => question == "Want to connect to controller: 127.0.0.31 ?" ? "Yes" : "No",
            () => MainClass.Main(new string[0]));

        Assert.Equal("Want to connect to controller: 127.0.0.21 ?", boxes[0]);
        Assert.Contains("cS.loginSession(127.0.0.31, 5131, ) = 0", printed);
        Assert.DoesNotContain("cS.loginSession(127.0.0.21", printed);
    }
}
