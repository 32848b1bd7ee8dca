/*
 * Runs the entry point of ZendeNor.LicenseConverter through reflection, with command-line
 * arguments, and checks what it prints and writes. Each test gets its own temporary folder with a
 * 32-byte input file. A conversion must write a copy that differs in one byte and leave the input
 * unchanged. Refused arguments must print their message and leave no output file.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

public class LicenseConverterTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly string input, output;
    /// <summary>
    /// Static and shared by all tests, but refilled by each constructor with the bytes 100 to 131,
    /// so its content never varies.
    /// </summary>
    static readonly byte[] License = new byte[32];

    public LicenseConverterTests()
    {
        Directory.CreateDirectory(dir);
        input = Path.Combine(dir, "latest.lic");
        output = Path.Combine(dir, "old.lic");
        for (int i = 0; i < License.Length; i++)
            License[i] = (byte)(100 + i);
        File.WriteAllBytes(input, License);
    }

    public void Dispose() => Directory.Delete(dir, true);

    // Runs ZendeNor as its users do and returns what it printed.
    static string Run(params string[] args)
    {
        // Main is static and not public, so it is looked up by name. Invoke passes args as the
        // single element of the argument array.
        MethodInfo main = Assembly.Load("ZendeNor").GetType("ZendeNor.LicenseConverter")
            .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
        TextWriter stdout = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        // Restored in finally, so that an exception from Main, which reflection wraps in
        // TargetInvocationException, does not leave the console redirected.
        try { main.Invoke(null, new object[] { args }); }
        finally { Console.SetOut(stdout); }
        return text.ToString();
    }

    [Theory]
    [InlineData("2.4", 25)]
    [InlineData("2.2", 20)]
    [InlineData("4.0", 117)]
    public void ConvertsTheCopyForTheVersion(string version, byte marker)
    {
        Assert.Contains("Conversion Succeeded", Run("-v", version, "-i", input, "-o", output));

        byte[] expected = (byte[])License.Clone();
        // Only byte 17 changes, to the marker expected for that version in the data row.
        expected[17] = marker;
        Assert.Equal(expected, File.ReadAllBytes(output));
        Assert.Equal(License, File.ReadAllBytes(input));
    }

    [Theory]
    [InlineData("Error: Not supported version", "-v", "2.40", "-i", "IN", "-o", "OUT")]
    [InlineData("Error: Input file does not exists", "-v", "2.4", "-i", "missing.lic", "-o", "OUT")]
    [InlineData("All required arguments are not provided", "-v", "2.4", "-i", "IN")]
    [InlineData("Bad option: -x", "-v", "2.4", "-x", "IN", "-o", "OUT")]
    public void RefusesBadArguments(string message, params string[] args)
    {
        // IN and OUT become this test's temporary paths, because attribute data cannot refer to
        // instance fields.
        string printed = Run(Array.ConvertAll(args, a => a == "IN" ? input : a == "OUT" ? output : a));

        Assert.Contains(message, printed);
        Assert.DoesNotContain("Conversion Succeeded", printed);
        // The help is printed for a missing argument or an unknown option, not for an error.
        Assert.Equal(!message.StartsWith("Error"), printed.Contains("Usage:"));
        Assert.False(File.Exists(output));
        Assert.Equal(License, File.ReadAllBytes(input));
    }
}
