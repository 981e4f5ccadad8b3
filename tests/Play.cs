/*
 * Each test starts the example as a player would, in a save folder of its own, and types commands.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test instance its own save folder under the temp path and starts the game in it. The
/// helpers read shared static state such as PlayerPrefs, so the assembly runs tests one at a time.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly string Save = Path.Combine(Path.GetTempPath(), "drift-tests", Guid.NewGuid().ToString());
    protected string Out;

    protected Play()
    {
        // The seed is set before Game.Start so anything random at start-up comes out the same on
        // each run.
        UnityEngine.Random.InitState(3);
        Out = Game.Start(Save);
    }

    public void Dispose() => Directory.Delete(Save, true);

    /// <summary>
    /// Out keeps only this call's outputs, one line per command, and replaces what earlier calls
    /// stored.
    /// </summary>
    protected string Do(params string[] commands) => Out = string.Join("\n", commands.Select(Game.Run));

    protected static GameObject Obj(string name) => Game.Find(name);
    protected static string Text(string name) => Obj(name).GetComponent<Text>().text;
    protected static T Get<T>(string name) => Obj(name).GetComponent<T>();
    protected static int Cash => PlayerPrefs.GetInt("Cash");
    protected static Menu Menu => Get<Menu>("Menu");
    protected static Car Player => GameObject.FindGameObjectWithTag("Player").GetComponent<Car>();
    protected static bool Shown(string name) => Obj(name).activeInHierarchy;

    /// <summary>The garage's console code: 100000$ and 100¥ more.</summary>
    protected void Rich() => Do("click Menu SetCode 106155", "click Menu RunConsole");
}
