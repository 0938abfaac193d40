using System;
using System.IO;
using System.Linq;
using CrazyMinnow.SALSA;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens a fresh copy of the sample sandbox (stubs/sandbox) and reads the scene's state.
/// </summary>
internal static class Scene
{
    private static string _lastCopy;

    /// <summary>
    /// The copy's folder; change its files before the first frame, when the scene reads them.
    /// </summary>
    public static string Open()
    {
        string sample = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(sample, "stubs", "sandbox"))) sample = Path.GetDirectoryName(sample);
        sample = Path.Combine(sample, "stubs", "sandbox");
        if (_lastCopy != null) Directory.Delete(_lastCopy, true);
        _lastCopy = Directory.CreateTempSubdirectory("greet-tests-").FullName;
        foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(_lastCopy, Path.GetRelativePath(sample, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Player.Open(_lastCopy);
        return _lastCopy;
    }

    public static void Write(string file, string text) => File.WriteAllText(Path.Combine(Application.persistentDataPath, file), text);

    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        return GameObject.Find(parts[0]).transform.Find(parts[1])?.gameObject;
    }

    /// <summary>The character under that root, or null.</summary>
    public static GameObject Character(string root) => Find(root).transform.childCount == 0 ? null : Find(root).transform.GetChild(0).gameObject;

    public static bool Plays(GameObject go, string clipName) => go.GetComponent<Animation>().IsPlaying(clipName);

    public static Salsa3D Salsa(GameObject character) => character.GetComponent<Salsa3D>();

    public static int Count(string message) => HomeNative.received.Count(m => m == message);
}
