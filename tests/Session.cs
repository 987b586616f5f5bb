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
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "thelady-tests-" + GetType().Name + ".txt");
        File.Delete(PlayerPrefs.path);
        Program.Start();
    }

    protected static string Run(params string[] lines) => string.Concat(lines.Select(Program.Run));

    protected static T Find<T>() => Object.FindObjectOfType<T>();
}
