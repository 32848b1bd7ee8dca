using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The tests share the console, the environment and the controllers of the stand-in.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the user of SBCLDevIO and the controllers that it finds: lists the controllers, keeps
/// their storage, answers the message boxes by their text, types at the prompts and reads back
/// what the program printed.
/// </summary>
public class Bench : IDisposable
{
    static readonly FieldInfo messageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
        .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

    protected readonly string storage = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    // The folder that holds "Sample Test Jobs", as the start command sets it, and that path as
    // ECSession builds it.
    protected static readonly string root = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
    protected static readonly string jobsPath = root + "Sample Test Jobs\\";
    /// <summary>The text of each message box, in the order shown.</summary>
    protected readonly List<string> boxes = new List<string>();

    /// <summary>Each controller is a line of the stand-in's list: name, address, local-only address, port.</summary>
    public Bench(params string[] controllers)
    {
        Directory.CreateDirectory(storage);
        string list = Path.Combine(storage, "controllers.txt");
        File.WriteAllLines(list, controllers);
        Environment.SetEnvironmentVariable("CTI_CONTROLLER_LIST", list);
        Environment.SetEnvironmentVariable("CTI_CONTROLLER_STORAGE", storage);
        Environment.SetEnvironmentVariable("CTI_SELLEZO_ROOT", root);
        // The stand-in sees one network interface, the loopback one, where the controllers answer.
        Environment.SetEnvironmentVariable("CTI_LOCAL_ADDRESSES", "127.0.0.1");
    }

    public virtual void Dispose() => Directory.Delete(storage, true);

    /// <summary>
    /// Runs the program's code on this thread: each message box is answered with answer(its text),
    /// "Yes", "No" or "OK", and the typed lines are read at its prompts. Returns what it printed.
    /// </summary>
    protected string Run(Func<string, string> answer, Action program, params string[] typed)
    {
        var answered = new HashSet<Form>();
        var timer = new Timer { Interval = 20 };
        timer.Tick += (sender, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (box.GetType().DeclaringType != typeof(MessageBox) || !answered.Add(box))
                    continue;
                string text = (string)messageText.GetValue(box);
                boxes.Add(text);
                box.Controls.OfType<Button>().First(button => button.Text == answer(text)).PerformClick();
            }
        };
        TextWriter stdout = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(printed));
        Console.SetIn(new StringReader(string.Join("\n", typed) + "\n"));
        timer.Start();
        try
        {
            program();
        }
        finally
        {
            timer.Stop();
            Console.SetOut(stdout);
        }
        return printed.ToString();
    }

    protected static string No(string question) => "No";
}
