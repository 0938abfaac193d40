// Stand-in for the native app that embeds the game (the shell), not the shell itself. Its answers come from files
// in the sandbox folder (Application.persistentDataPath); the messages that the game sends it are printed as
// "native <- name(argument)" and kept, in order, in received.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class HomeNative
{
    public static readonly List<string> received = new List<string>();

    /// <summary>The full path of friend.json in the sandbox, or "" when there is none.</summary>
    public static string _unityGetFriendJsonPath()
    {
        string path = Path.Combine(Application.persistentDataPath, "friend.json");
        return File.Exists(path) ? path : "";
    }

    public static string _unityGetFriendGreetJson() => Read("greet.json");

    public static string _getMyHomeJsonData() => Read("myhome.json");

    public static string _getPhotoBoothOtherJson() => Read("other.json");

    public static void _unityAssembleCharacterFinish(string sceneName) => Receive("_unityAssembleCharacterFinish", sceneName);

    public static void _unityGreetPlayNext(string id) => Receive("_unityGreetPlayNext", id);

    public static void _unityGreetPlayFinish(string id) => Receive("_unityGreetPlayFinish", id);

    public static void _unityExitFriendGreetScene() => Receive("_unityExitFriendGreetScene", "");

    private static string Read(string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }

    private static void Receive(string name, string argument)
    {
        string message = name + "(" + argument + ")";
        received.Add(message);
        Debug.Log("native <- " + message);
    }
}
