using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A run of the game as the README starts it, on a fresh device with its own saved settings; what
/// the game prints is kept. Disposing it checks that no script threw.
/// </summary>
sealed class Play : IDisposable
{
    public readonly string prefs;
    public readonly Host host;
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    public Play(string prefsFile = null, Action beforeStart = null)
    {
        prefs = prefsFile ?? NewPrefsFile();
        Console.SetOut(output);
        host = new Host(prefs);
        if (beforeStart != null)
        {
            beforeStart();
        }
        host.Start();
    }

    /// <summary>A player back for another run: named, with the first slidesDone tutorial slides done.</summary>
    public static Play Returning(Action beforeStart = null, int slidesDone = 7)
    {
        string file = NewPrefsFile();
        Dictionary<string, string> saved = Enumerable.Range(0, slidesDone).ToDictionary(i => "Tutorial_TutorialSlide" + i + "_State", i => "Complete");
        saved["inputNameShow"] = "1";
        File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(saved));
        return new Play(file, beforeStart);
    }

    /// <summary>A settings file of its own for each run, in the temporary folder.</summary>
    private static string NewPrefsFile()
    {
        return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "stones-" + Guid.NewGuid() + ".json");
    }

    public string Output
    {
        get { return output.ToString(); }
    }

    /// <summary>How many times the text has been printed.</summary>
    public int Count(string text)
    {
        return Regex.Matches(Output, Regex.Escape(text)).Count;
    }

    public string Show()
    {
        return host.Show();
    }

    /// <summary>Starts a local game and puts stones on the points in turn, yellow first.</summary>
    public void Local(params int[] points)
    {
        host.Tap("PlayLocal");
        host.Wait(3);
        Put(points);
    }

    public void Put(params int[] points)
    {
        foreach (int point in points)
        {
            host.Tap("Point" + point);
        }
    }

    public string Board()
    {
        string[] lines = Show().Split('\n');
        return string.Join("|", lines.Where(line => line.StartsWith("  ")).Select(line => line.Trim()));
    }

    /// <summary>The next launch on the same device.</summary>
    public Play Again()
    {
        Dispose();
        return new Play(prefs);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.Empty(Engine.errors);
    }
}
