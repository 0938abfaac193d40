using CrazyMinnow.SALSA.Sync;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The friend-greet scene as the start builds it, on the sample sandbox: greets g1, g2, g3, an effect for g1 only.
/// </summary>
public class FriendGreetTests
{
    private const string Root = "FriendGreet/CharacterRoot";

    private static GameObject Enter()
    {
        Scene.Open();
        Program.BuildFriendGreet();
        // Eight frames of 1/30 s each, about 0.27 s, pass before any test reads the scene; the
        // first test's assertions (no LoadingView, the first greet playing) depend on loading
        // being done by then.
        Player.Frames(8);
        return Scene.Character(Root);
    }

    /// <summary>
    /// The count text shows how many greets are left: 3 on entering with g1, g2 and g3, and 2 once
    /// g1 has played to its end.
    /// </summary>
    private static string CountText => Scene.Find("FriendGreet/FriendGreetView/TopView/Border/TxtGreetCount").GetComponent<Text>().text;

    [Fact]
    public void EnteringAssemblesTheFriendAndPlaysTheFirstGreet()
    {
        GameObject character = Enter();

        Assert.Equal("FemaleCharacter(Clone)", character.name);
        Assert.Equal("3", CountText);
        Assert.Null(GameObject.Find("LoadingView"));
        Assert.True(Scene.Plays(character, "hello_body_0"));
        Assert.True(Scene.Plays(Scene.Find(Root + "/FemaleCharacter(Clone)/Eyes"), "hello_eyes_0a"));
        Assert.Equal("greeting", Scene.Salsa(character).audioClip.name);
        Assert.True(Scene.Salsa(character).isPlaying);
        Assert.True(character.GetComponent<CM_SalsaSync>().enabled);
        Assert.True(Scene.Find(Root + "/FemaleCharacter(Clone)/Hair").GetComponent<DynamicBone>().enabled);
        GameObject effect = Scene.Find(Root + "/hello_prop(Clone)");
        Assert.True(effect.activeSelf);
        Assert.Null(effect.transform.Find("EffectCamera"));
        Assert.Equal(new[] { "_unityGreetPlayNext(g1)", "_unityAssembleCharacterFinish(FriendGreet)" }, HomeNative.received);
    }

    [Fact]
    public void AGreetPlayedToItsEndCountsOnceEvenWhenThenSkipped()
    {
        GameObject character = Enter();
        // Thirty-five more frames, about 1.17 s, let the first greet play to its end, so lip sync
        // is off, breathing plays and the effect is hidden.
        Player.Frames(35);

        Assert.Equal(1, Scene.Count("_unityGreetPlayFinish(g1)"));
        Assert.Equal("2", CountText);
        Assert.False(character.GetComponent<CM_SalsaSync>().enabled);
        Assert.True(Scene.Plays(character, "breath"));
        Assert.False(Scene.Find(Root + "/hello_prop(Clone)").activeSelf);

        // A tap after the greet has finished moves on to g2 without adding a second finish call
        // for g1.
        Program.Run("tap 0 100");
        Assert.Equal(1, Scene.Count("_unityGreetPlayFinish(g1)"));
        Assert.Equal("2", CountText);
        Assert.Equal(1, Scene.Count("_unityGreetPlayNext(g2)"));
    }

    [Fact]
    public void TappingSkipsToTheNextGreetAndPastTheLastShowsNoMoreGreets()
    {
        GameObject character = Enter();
        // A tap at x 300 changes nothing: the two calls sent on entering are still the only ones.
        Program.Run("tap 300 100");
        Assert.Equal(2, HomeNative.received.Count);

        Program.Run("tap 0 100");
        Player.Frames(8);
        Assert.Equal(1, Scene.Count("_unityGreetPlayFinish(g1)"));
        Assert.True(Scene.Plays(character, "wave_body_0"));
        Assert.Null(Scene.Find(Root + "/hello_prop(Clone)"));

        Program.Run("tap 0 100");
        Player.Frames(8);
        Program.Run("tap 0 100");
        Player.Frames(2);
        // Past the last greet the shell is sent an empty id; ^1 picks the most recent call.
        Assert.Equal("_unityGreetPlayNext()", HomeNative.received[^1]);
        Assert.True(Scene.Find("FriendGreet/FriendGreetView/NoGreetView").activeSelf);
        Assert.False(Scene.Find("FriendGreet/FriendGreetView/TopView/Border").activeSelf);
        Assert.True(Scene.Plays(character, "no_message"));
        Player.Frames(35);
        Assert.True(Scene.Plays(character, "breath"));

        Program.Run("tap 0 100");
        // A tap on the no-greet screen sends the empty id again rather than nothing, so the count
        // rises to 2.
        Assert.Equal(2, Scene.Count("_unityGreetPlayNext()"));
    }

    [Fact]
    public void TappingOnWhileAGreetStillLoadsPlaysNothingOfIt()
    {
        GameObject character = Enter();
        // Each tap gets only one frame, so the next greet is still loading when the tap after it
        // comes; the greet that was skipped must neither animate nor speak.
        Program.Run("tap 0 100");
        Player.Frame();
        Program.Run("tap 0 100");
        Player.Frame();
        Assert.False(Scene.Plays(character, "wave_body_0"));
        Assert.False(Scene.Salsa(character).isPlaying);

        Program.Run("tap 0 100");
        Player.Frames(3);
        Assert.True(Scene.Plays(character, "no_message"));
        Assert.False(Scene.Salsa(character).isPlaying);
    }

    [Fact]
    public void ATapCountsOnlyWhenReleasedWithinFivePixels()
    {
        Enter();
        // The release lands 10 pixels from the press, which is more than five, so it is no tap and
        // g2 is not requested.
        Player.Press(0, 100);
        Player.Frame();
        Player.Release(10, 100);
        Player.Frame();
        Assert.Equal(0, Scene.Count("_unityGreetPlayNext(g2)"));

        Player.Press(0, 100);
        Player.Frame();
        // From (0,100) to (3,104) is sqrt(9 + 16) = 5 pixels, so a release at exactly five pixels
        // still counts as a tap.
        Player.Release(3, 104);
        Player.Frame();
        Assert.Equal(1, Scene.Count("_unityGreetPlayNext(g2)"));
    }

    [Fact]
    public void ReplayFromTheShellOrTheButtonPlaysTheCurrentGreetAgainUntilPastTheLast()
    {
        GameObject character = Enter();
        Player.Frames(35);
        Program.Run("send FriendGreet NativeReplayGreet");
        Player.Frames(8);
        Assert.True(Scene.Plays(character, "hello_body_0"));
        Assert.True(Scene.Salsa(character).isPlaying);

        Player.Frames(35);
        Program.Run("click UTFriendGreet/BtnReplay");
        Player.Frames(8);
        Assert.True(Scene.Plays(character, "hello_body_0"));

        // Three taps, each followed by eight frames to load, step past g2 and g3 and then beyond
        // the last greet, after which replay falls back to breathing.
        for (int i = 0; i < 3; i++)
        {
            Program.Run("tap 0 100");
            Player.Frames(8);
        }
        Player.Frames(35);
        Program.Run("click UTFriendGreet/BtnReplay");
        Player.Frames(8);
        Assert.True(Scene.Plays(character, "breath"));
        Assert.False(Scene.Salsa(character).isPlaying);
    }

    [Fact]
    public void TheShellsGreetFinishPlaysTheReceivedClipThenBreathing()
    {
        GameObject character = Enter();
        Program.Run("send FriendGreet NativeSendGreetFinish");
        Assert.True(Scene.Plays(character, "rec_msg"));
        Assert.False(character.GetComponent<CM_SalsaSync>().enabled);
        Player.Frames(35);
        Assert.True(Scene.Plays(character, "breath"));
    }

    [Fact]
    public void CloseStopsTheVoiceAndTheShellsExitDestroysTheCharacter()
    {
        GameObject character = Enter();
        Program.Run("click FriendGreet/FriendGreetView/TopView/BtnClose");
        Assert.False(Scene.Salsa(character).isPlaying);
        Assert.Equal("_unityExitFriendGreetScene()", HomeNative.received[^1]);
        Assert.NotNull(Scene.Character(Root));

        Program.Run("send FriendGreet NativeExitFriendGreetScene");
        // The comparison uses UnityEngine.Object's == operator, under which a destroyed object
        // equals null even though the reference remains.
        Assert.True(character == null);
        Assert.Null(Scene.Find(Root + "/FemaleCharacter(Clone)"));
    }

    [Theory]
    [InlineData("hello.mp3")]
    [InlineData("missing.wav")]
    [InlineData("eight.wav")]
    public void AVoiceThatIsNotA16BitWavPlaysNoVoiceAndNoLipSync(string audioPath)
    {
        Scene.Open();
        // An 8-bit PCM WAV: the format chunk says 8 bits a sample.
        var eight = new System.IO.MemoryStream();
        var writer = new System.IO.BinaryWriter(eight);
        writer.Write("RIFF"u8.ToArray()); writer.Write(44); writer.Write("WAVEfmt "u8.ToArray()); writer.Write(16);
        writer.Write((short)1); writer.Write((short)1); writer.Write(8000); writer.Write(8000); writer.Write((short)1); writer.Write((short)8);
        writer.Write("data"u8.ToArray()); writer.Write(8); writer.Write(new byte[8]);
        // The file goes into the sandbox's remote folder under the name that the eight.wav case
        // puts in greet.json.
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "remote", "eight.wav"), eight.ToArray());
        Scene.Write("greet.json", "{\"friendGreetItemLst\": [{\"id\": \"g1\", \"animPath\": \"greets/hello_female\", \"audioPath\": \"" + audioPath + "\"}]}");
        Program.BuildFriendGreet();
        Player.Frames(8);

        GameObject character = Scene.Character(Root);
        Assert.Null(Scene.Salsa(character).audioClip);
        Assert.False(Scene.Salsa(character).isPlaying);
        Assert.False(character.GetComponent<CM_SalsaSync>().enabled);
        Assert.False(character.GetComponent<Animation>().isPlaying);
    }

    [Fact]
    public void WithoutGreetsOrBundlesTheCharacterStillAppearsAndNothingPlays()
    {
        string sandbox = Scene.Open();
        // Without greet.json the character is still assembled, and the assemble-finish call is the
        // only one sent to the shell.
        System.IO.File.Delete(System.IO.Path.Combine(sandbox, "greet.json"));
        Program.BuildFriendGreet();
        Player.Frames(8);
        Assert.NotNull(Scene.Character(Root));
        Assert.Equal(new[] { "_unityAssembleCharacterFinish(FriendGreet)" }, HomeNative.received);

        Scene.Open();
        Scene.Write("greet.json", "{\"friendGreetItemLst\": [{\"id\": \"g1\", \"animPath\": \"greets/none_female\", \"audioPath\": \"hello.wav\"}]}");
        Program.BuildFriendGreet();
        Player.Frames(8);
        Assert.False(Scene.Character(Root).GetComponent<Animation>().isPlaying);
        Assert.False(Scene.Salsa(Scene.Character(Root)).isPlaying);

        Scene.Open();
        // A body bundle path with no file behind it leaves no character, and nothing at all is
        // sent to the shell.
        Scene.Write("friend.json", "{\"sex\": \"female\", \"body\": \"bundles/None\"}");
        Program.BuildFriendGreet();
        Player.Frames(8);
        Assert.Null(Scene.Character(Root));
        Assert.Empty(HomeNative.received);
    }

    [Fact]
    public void AClipGetsItsStartAndEndEventsOnce()
    {
        var clip = new AnimationClip();
        // This test needs no sandbox: a bare object with a QAnimation is enough, and no frames are
        // run.
        var animation = new GameObject("Body").AddComponent<QAnimation>();
        animation.SetAnimEvent(clip);
        // The second call on the same clip must not add the start and end events again.
        animation.SetAnimEvent(clip);
        Assert.Equal(new[] { "OnAnimStart", "OnAnimEnd" }, System.Array.ConvertAll(clip.events, e => e.functionName));
    }
}
