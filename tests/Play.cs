// Starts the example host as a player would and keeps what it prints; the scene is the example's.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play
{
    readonly StringWriter output = new StringWriter(), errors = new StringWriter();
    readonly Host host;

    public Play(params string[] args) => host = new Host(args, output, errors);

    /// <summary>Runs the command lines and returns what they printed.</summary>
    public string Run(params string[] lines)
    {
        int mark = output.GetStringBuilder().Length;
        foreach (var line in lines) host.Run(line);
        return output.ToString().Substring(mark);
    }

    public string Errors => errors.ToString();

    /// <summary>A scene object by name, active or not.</summary>
    public static GameObject Obj(string name) => Engine.SceneObjects.First(g => g.name == name);
    public static T Get<T>(string name) => Obj(name).GetComponent<T>();
}
