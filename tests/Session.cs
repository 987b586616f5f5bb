using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh start of the example for each test, with its own player prefs.
public abstract class Session
{
    protected Session()
    {
        // Each test class gets its own prefs file, deleted first so that nothing saved by an
        // earlier run is read back.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "thelady-tests-" + GetType().Name + ".txt");
        File.Delete(PlayerPrefs.path);
        Program.Start();
    }

    /// <summary>
    /// Joins the output of every command, so one assertion can span several steps.
    /// </summary>
    protected static string Run(params string[] lines) => string.Concat(lines.Select(Program.Run));

    protected static T Find<T>() => Object.FindObjectOfType<T>();

    // Alice hosts and the others join from their machines.
    protected static void Lobby(params string[] others)
    {
        Run("type NameInput Alice", "click Host");
        foreach (string name in others) Run("join " + name);
    }

    // Everyone ready, the host starts, the table is set and the deck dealt.
    protected static void Table(params string[] others)
    {
        Lobby(others);
        Run("click Ready");
        foreach (string name in others) Run("as " + name + " SetReady");
        Run("click Start", "wait 3", "click Deal");
    }

    // Alice, Bob and Carol at the table with Alice in turn.
    protected static void Table3()
    {
        Table("Bob", "Carol");
        // Fixes Alice in turn whoever the deal picked.
        Find<TheLadyScript>().playerTurn = 0;
        Run("wait 1");
    }

    // Draws the card and lets its announcement pass.
    protected static string Draw(string card) => Run("click " + card, "wait 5", "show");

    protected static PlayerStats Stats(string name) => Find<Statistics>().GetPlayerStatistics().First(s => s.playerName == name);
}
