/*
 * Tests the home that Program.BuildMyHome builds from a fresh sandbox copy: where the sofa and
 * both characters go, the empty default home, rebuilding with key F, the greet playback cycle and
 * the public stop methods. Each test first opens a new sandbox through Scene.Open, which deletes
 * the previous copy, then builds and runs frames before it asserts. Files are changed or deleted
 * after Open and before the first frame, because that is when the scene reads them.
 */
using System.IO;
using System.Linq;
using CrazyMinnow.SALSA.Sync;
using Jalnetro.Characters;
using QFrame;
using UnityEngine;
using Xunit;

/// <summary>
/// The photo-booth home as the start builds it, on the sample sandbox: a sofa, my male character and the friend.
/// </summary>
public class MyHomeTests
{
    /// <summary>
    /// Looked up again on each use, so it follows rebuilds; it is null when the root has no child.
    /// </summary>
    private static GameObject Friend => Scene.Character("PhotoBooth/OtherCharacterRoot");

    /// <summary>
    /// Open, build, then run six frames, in that order, so assertions read the scene after those
    /// frames.
    /// </summary>
    private static void Enter()
    {
        Scene.Open();
        Program.BuildMyHome();
        Player.Frames(6);
    }

    private static void PlayNextGreet()
    {
        // Sends the command through Program.Run and then runs eight frames before the caller
        // checks the friend.
        Program.Run("send PhotoBooth PlayNextGreet");
        Player.Frames(8);
    }

    [Fact]
    public void EnteringPlacesTheHomeAndBothCharacters()
    {
        Enter();

        // Compares the formatted strings, so the position only has to match as Vector3 prints it.
        Assert.Equal(new Vector3(-150, 0, 0).ToString(), Scene.Find("PhotoBooth/Sofa(Clone)").transform.position.ToString());
        GameObject me = Scene.Character("PhotoBooth/CharacterRoot");
        Assert.Equal("MaleCharacter(Clone)", me.name);
        Assert.Equal(0, me.GetComponent<Character>().index);
        Assert.Equal(1, Friend.GetComponent<Character>().index);
        Assert.True(GameObject.Find("DoubleStickerRender").activeSelf);
        Assert.Null(GameObject.Find("LoadingCanvas"));
        // The list must hold exactly this one message, so a repeated or extra message fails.
        Assert.Equal(new[] { "_unityAssembleCharacterFinish(Myhome)" }, HomeNative.received);
        Assert.True(MonoSingleton<Home>.instance.mCurrentSceneShown);
    }

    [Fact]
    public void WithoutSavedHomeOrFriendTheDefaultEmptyHomeShows()
    {
        string sandbox = Scene.Open();
        File.Delete(System.IO.Path.Combine(sandbox, "myhome.json"));
        File.Delete(System.IO.Path.Combine(sandbox, "other.json"));
        Program.BuildMyHome();
        Player.Frames(6);

        Assert.Equal(4, GameObject.Find("PhotoBooth").transform.childCount);
        Assert.Null(Scene.Character("PhotoBooth/CharacterRoot"));
        Assert.Null(Friend);
        Assert.Null(GameObject.Find("DoubleStickerRender"));
        Assert.Null(GameObject.Find("LoadingCanvas"));
        Assert.Equal(new[] { "_unityAssembleCharacterFinish(Myhome)" }, HomeNative.received);
    }

    [Fact]
    public void KeyFRebuildsASingleHome()
    {
        Enter();
        GameObject oldHome = GameObject.Find("PhotoBooth"), oldSofa = Scene.Find("PhotoBooth/Sofa(Clone)"), oldFriend = Friend;
        // Set to true first, so the check below shows that the rebuild resets it.
        MonoSingleton<Home>.instance.mMyEditNow = true;

        Program.Run("key F");
        Player.Frames(6);

        // Unity's overloaded == is true for destroyed objects, so this passes only when all three
        // old objects were destroyed.
        Assert.True(oldHome == null && oldSofa == null && oldFriend == null);
        Assert.NotNull(Scene.Find("PhotoBooth/Sofa(Clone)"));
        Assert.False(MonoSingleton<Home>.instance.mMyEditNow);
        Assert.Equal(1, Friend.GetComponent<Character>().index);
    }

    [Fact]
    public void PlayNextGreetReplaysTheGreetsInOrderWithTheSecondSlot()
    {
        Enter();
        AudioSource replayAudio = Scene.Find("PhotoBooth/RePlayCam").GetComponent<AudioSource>();
        // The fourth clip repeats the first, so after three greets playback wraps back to the
        // start.
        foreach (string clip in new[] { "hello_body_1", "wave_body_1", "hug_body_1", "hello_body_1" })
        {
            PlayNextGreet();
            Assert.True(Scene.Plays(Friend, clip));
            // The eyes clip name comes from the body clip, e.g. hello_body_1 becomes hello_eyes_1.
            Assert.True(Scene.Plays(Friend.transform.Find("Eyes").gameObject, clip.Replace("body", "eyes")));
            Assert.Equal("greeting", Scene.Salsa(Friend).audioClip.name);
            Assert.Same(Scene.Salsa(Friend).audioClip, replayAudio.clip);
            Assert.True(Scene.Salsa(Friend).isPlaying);
            Assert.True(Friend.GetComponent<CM_SalsaSync>().enabled);
            // A missing prop counts as inactive through ?. and == true, so only hello greets need
            // an active prop.
            Assert.Equal(clip.StartsWith("hello"), Scene.Find("PhotoBooth/OtherCharacterRoot/hello_prop(Clone)")?.activeSelf == true);
        }
    }

    [Fact]
    public void WithNoGreetsTheFriendPlaysTheNoGreetingClipThenBreathes()
    {
        string sandbox = Scene.Open();
        File.Delete(System.IO.Path.Combine(sandbox, "greet.json"));
        Program.BuildMyHome();
        Player.Frames(6);

        PlayNextGreet();
        Assert.True(Scene.Plays(Friend, "no_greeting"));
        // Thirty-five more frames pass before the friend is expected to breathe.
        Player.Frames(35);
        Assert.True(Scene.Plays(Friend, "breath"));
    }

    [Fact]
    public void ThePublicStopsDoWhatTheySay()
    {
        Enter();
        var greeting = GameObject.Find("PhotoBooth").GetComponent<PlayMyHomeGreetinig>();
        PlayNextGreet();
        GameObject effect = Scene.Find("PhotoBooth/OtherCharacterRoot/hello_prop(Clone)");
        Assert.Null(effect.transform.Find("EffectCamera"));

        // Closing the mouth only disables lip sync; the audio keeps playing.
        greeting.CloseMouthIsOpen();
        Assert.False(Friend.GetComponent<CM_SalsaSync>().enabled);
        Assert.True(Scene.Salsa(Friend).isPlaying);
        greeting.HideAndStopGreetingEffect();
        Assert.False(effect.activeSelf);

        Program.Run("key X");
        Assert.False(Scene.Salsa(Friend).isPlaying);
        Assert.Null(Scene.Salsa(Friend).audioClip);
        Assert.True(Scene.Plays(Friend, "breath"));

        greeting.DestoryGreetingEffect();
        Assert.True(effect == null);
        // A one-item greet list, so the next greet must create a new hello prop after the old one
        // was destroyed.
        Scene.Write("greet.json", "{\"friendGreetItemLst\": [{\"id\": \"g1\", \"animPath\": \"greets/hello_female\", \"audioPath\": \"hello.wav\"}]}");
        PlayNextGreet();
        Assert.True(Scene.Find("PhotoBooth/OtherCharacterRoot/hello_prop(Clone)").activeSelf);
    }
}
