// The start: the part of Unity that loads and runs these scenes, and no more. It builds a scene as its prefab would
// have it, then reads the shell's and the player's part from standard input, one command a line, each echoed
// before it runs: frames N, tap X Y, key K, click PATH, send OBJECT METHOD [ARG]. A line starting with # is a note.
using System;
using System.Globalization;
using System.IO;
using FriendGreet;
using MyHome;
using PhotoBooth;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2 || (args[0] != "friendgreet" && args[0] != "myhome") || !Directory.Exists(args[1]))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- friendgreet|myhome <sandbox folder> < commands");
            return 2;
        }

        Player.Open(args[1]);
        if (args[0] == "friendgreet")
        {
            BuildFriendGreet();
        }
        else
        {
            BuildMyHome();
        }

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("bad command: " + e.Message);
            }
        }

        return 0;
    }

    public static void Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }

        switch (words[0])
        {
            case "frames":
                Player.Frames(int.Parse(words[1]));
                return;
            case "tap":
                float x = float.Parse(words[1], CultureInfo.InvariantCulture), y = float.Parse(words[2], CultureInfo.InvariantCulture);
                Player.Press(x, y);
                Player.Release(x, y);
                break;
            case "key":
                Player.KeyDown(Enum.Parse<KeyCode>(words[1]));
                break;
            case "click":
                Find(words[1]).GetComponent<Button>().onClick.Invoke();
                break;
            case "send":
                Find(words[1]).SendMessage(words[2], words.Length > 3 ? words[3] : null);
                break;
            default:
                throw new ArgumentException("no command " + words[0]);
        }

        Player.Frame();
    }

    /// <summary>
    /// GameObject.Find on the path's first part, Transform.Find on the rest.
    /// </summary>
    private static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        GameObject go = GameObject.Find(parts[0]);
        Transform found = go == null || parts.Length == 1 ? go?.transform : go.transform.Find(parts[1]);
        if (found == null)
        {
            throw new ArgumentException("no object " + path);
        }

        return found.gameObject;
    }

    /// <summary>
    /// The friend-greet scene. Children come before components, so that each Awake finds them.
    /// </summary>
    public static FriendGreetComponent BuildFriendGreet()
    {
        BuildCamera();
        var root = new GameObject("FriendGreet");
        GameObject view = Child(root, "FriendGreetView");
        GameObject topView = Child(view, "TopView");
        Child(Child(topView, "Border"), "TxtGreetCount").AddComponent<Text>();
        Child(topView, "BtnClose").AddComponent<Button>();
        Child(view, "NoGreetView");
        view.AddComponent<FriendGreetView>();
        Child(root, "CharacterRoot");
        Child(root, "MicroPhone").AddComponent<MicroPhoneManager>();
        var friendGreet = root.AddComponent<FriendGreetComponent>();
        friendGreet.loadingView = new GameObject("LoadingView").AddComponent<LoadingView>();

        var replay = new GameObject("UTFriendGreet");
        var utFriendGreet = replay.AddComponent<UTFriendGreet>();
        utFriendGreet.friendGreet = friendGreet;
        Child(replay, "BtnReplay").AddComponent<Button>().onClick.AddListener(utFriendGreet.OnBtnReplayGreet);
        return friendGreet;
    }

    /// <summary>
    /// The photo-booth home: StartMyHome and the prefab it instantiates, kept under an inactive object, out of the
    /// running scene.
    /// </summary>
    public static StartMyHome BuildMyHome()
    {
        BuildCamera();
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject photoBooth = Child(prefabs, "PhotoBooth");
        Child(photoBooth, "CharacterRoot");
        GameObject otherCharacterRoot = Child(photoBooth, "OtherCharacterRoot");
        var microPhone = Child(photoBooth, "MicroPhone").AddComponent<MicroPhoneManager>();
        GameObject rePlayCamGo = Child(photoBooth, "RePlayCam");
        var rePlayCam = rePlayCamGo.AddComponent<MyHomeRePlayCam>();
        rePlayCam.audioSource = rePlayCamGo.AddComponent<AudioSource>();
        photoBooth.AddComponent<MyHomeComponent>();
        var greeting = photoBooth.AddComponent<PlayMyHomeGreetinig>();
        greeting._characterRootTf = otherCharacterRoot.transform;
        greeting._microPhoneManager = microPhone;
        greeting._myHomeRePlayCam = rePlayCam;

        var startMyHome = new GameObject("StartMyHome").AddComponent<StartMyHome>();
        startMyHome.photoBoothPrefab = photoBooth;
        startMyHome.loadingCanvas = new GameObject("LoadingCanvas");
        startMyHome.doubleStickerRenderObj = new GameObject("DoubleStickerRender");
        startMyHome.HomeRenderNeedTexture = new GameObject("HomeRenderNeedTexture").AddComponent<RenderNeedTexture>();
        return startMyHome;
    }

    private static void BuildCamera()
    {
        var camera = new GameObject("MainCamera");
        camera.transform.localPosition = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
