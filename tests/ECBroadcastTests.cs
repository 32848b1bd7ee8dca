/*
 * Checks ECBroadcast's search for controllers. A search must find the listed controllers before
 * ReadSysInfo or ReadStatInfo can read one by its name, and ClearList or ClearBroadcastList makes
 * those reads fail until the next search. Dispose detaches the search before the base deletes the
 * storage.
 */
using System;
using System.IO;
using CamTech.ECUtilsMain;
using Xunit;

public class ECBroadcastTests : Bench
{
    readonly ECBroadcast search;

    public ECBroadcastTests() : base("MSN-1 127.0.0.21 127.0.0.22 5121")
    {
        search = new ECBroadcast(new ECUtils());
    }

    public override void Dispose()
    {
        search.Detach();
        base.Dispose();
    }

    void Search()
    {
        // Exactly one controller is expected, because the base list has one line.
        Assert.Equal(ECUtils.SUCCESS, search.SearchSMCs(out int count, out string list, 1));
        Assert.Equal(1, count);
    }

    [Fact]
    public void ClearingTheListForgetsTheControllersUntilTheNextSearch()
    {
        Search();
        Assert.Equal(ECUtils.SUCCESS, search.ReadSysInfo("MSN-1", out string info));
        // A successful read by name fills in the port and address of that controller.
        Assert.Equal(5121, search.iCurrECPortNumber);
        Assert.Equal("127.0.0.21", search.strCurrECAddress);

        search.ClearList();
        Assert.NotEqual(ECUtils.SUCCESS, search.ReadSysInfo("MSN-1", out info));
        // The read that fails after the list is cleared leaves state code 128.
        Assert.Equal(128, search.iCurrStateCode);

        Search();
        Assert.Equal(ECUtils.SUCCESS, search.ReadStatInfo("MSN-1", out info));
        search.ClearBroadcastList();
        Assert.NotEqual(ECUtils.SUCCESS, search.ReadStatInfo("MSN-1", out info));
    }

    [Fact]
    public void ASearchFindsTheControllersOnEveryInterface()
    {
        File.AppendAllLines(Environment.GetEnvironmentVariable("CTI_CONTROLLER_LIST"), new[] { "MSN-2 127.0.0.31 127.0.0.32 5131 127.0.0.9" });
        Environment.SetEnvironmentVariable("CTI_LOCAL_ADDRESSES", "127.0.0.1,127.0.0.9");

        Assert.Equal(ECUtils.SUCCESS, search.SearchSMCs(out int count, out string list, 1));
        Assert.Equal(2, count);
        Assert.Contains("name='MSN-1'", list);
        // The controller on the second interface is read through the client that found it.
        Assert.Equal(ECUtils.SUCCESS, search.ReadSysInfo("MSN-2", out string info));
        Assert.Equal(5131, search.iCurrECPortNumber);
    }

    [Theory]
    [InlineData("", "\nERROR: SELLEZO Server did not reply to request.")]
    [InlineData("busy", "\nERROR: SELLEZO invalid Server response. exception: ")]
    [InlineData("5", "Aborted")]
    public void JobStatusDescriptionOfAReply(string code, string description)
    {
        Assert.StartsWith(description, search.GetJobStatusDescription(code));
    }
}
