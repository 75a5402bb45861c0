/*
 * Drives the game's scripts through the engine stub by hand, with frames, keys, Lua and direct
 * calls, then checks audio sources, time scale, PlayerPrefs and console output. The constructor
 * wipes PlayerPrefs, clears the AudioManager singleton so the new scene's manager is not taken for
 * a second copy, resets the platform, builds the scene and runs one frame so that every Start has
 * run before a test begins. Engine state, such as its component list and Time.timeScale, is static
 * and is shared by all the tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

/// <summary>One test a job, each on a new scene from the start's GameScene.Build; one class, run in sequence.</summary>
public class GameTests
{
    private readonly Dictionary<string, GameObject> m_scene;
    private readonly AudioSource m_heartBeat, m_ambient;

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        AudioManager.Instance = null;
        Application.platform = RuntimePlatform.LinuxPlayer;
        m_scene = GameScene.Build();
        m_heartBeat = AudioManager.Instance.heartBeatAudioSource;
        m_ambient = AudioManager.Instance.ambientSoundAC;
        Engine.Frame();
    }

    private static void Wait(float _seconds)
    {
        // Runs frames at one sixtieth of a second each, ignoring timeScale, so Wait(1) is 60
        // frames and Wait(9.5f) is 570.
        for (int i = 0; i < _seconds * 60; i++)
            Engine.Frame();
    }

    [Fact]
    public void HeartBeatSwitchesOnlyOnANewType()
    {
        AmbientManager ambientManager = AmbientManager.Instance;
        foreach (string type in new[] { "Normal", "Dramatic", "Stress", "Terrified" })
        {
            ambientManager.SetHeartBeats(type);
            Assert.Equal((type, true), (m_heartBeat.clip.name, m_heartBeat.isPlaying));
        }
        // With the clip stopped, asking again for the type already set must not restart it.
        m_heartBeat.Stop();
        ambientManager.SetHeartBeats("Terrified");
        Assert.False(m_heartBeat.isPlaying);
        ambientManager.SetHeartBeats("Normal");
        // An unrecognised type ends with no clip and nothing playing.
        ambientManager.SetHeartBeats("Calm");
        Assert.Equal((null, false), (m_heartBeat.clip, m_heartBeat.isPlaying));
    }

    [Fact]
    public void AmbientSoundFadesInOnANewPitch()
    {
        Engine.Frame(KeyCode.D);
        Assert.Equal((0.6f, 0.01f), (m_ambient.pitch, m_ambient.volume));
        Wait(9.5f);
        Assert.True(m_ambient.volume < 0.5f);
        Wait(1);
        // By now the fade has reached the base volume of 0.5; pressing D again keeps the same
        // pitch 0.6, so the volume is not reset to 0.01.
        Engine.Frame(KeyCode.D);
        Assert.Equal(0.5f, m_ambient.volume);
        Engine.Frame(KeyCode.P);
        Assert.Equal(0.2f, m_ambient.pitch);
        Engine.Frame(KeyCode.N);
        Assert.Equal(0.1f, m_ambient.pitch);
        AmbientManager.Instance.SetAmbientSound("Calm");
        Assert.Equal(0f, m_ambient.pitch);
    }

    [Fact]
    public void DialogueLuaCallsTheScriptsUntilTheyAreDestroyed()
    {
        Lua.Run("if IsPC() then SetHeartBeats('Stress') end SetAmbientSound('Devil') UnlockEnding('Hope') ShowEndingAlert()");
        Assert.Equal(("Stress", 0.6f, 1), (m_heartBeat.clip.name, m_ambient.pitch, PlayerPrefs.GetInt("UnlockedEndings")));
        // The stub's Destroy runs OnDestroy at once, so the unregistered functions can be checked
        // straight away; calling a missing global in MoonSharp throws.
        UnityEngine.Object.Destroy(m_scene["AmbientManager"]);
        UnityEngine.Object.Destroy(m_scene["GameManager"]);
        foreach (string function in new[] { "SetHeartBeats", "SetAmbientSound", "UnlockEnding", "ShowEndingAlert", "IsPC" })
            Assert.ThrowsAny<Exception>(() => Lua.Run(function + "('Normal')"));
    }

    [Fact]
    public void SecondAudioManagerDestroysItsOwnObject()
    {
        AudioManager first = AudioManager.Instance;
        GameObject copy = new GameObject("Copy");
        copy.AddComponent<AudioManager>();
        Assert.Same(first, AudioManager.Instance);
        // The copy's Awake destroyed its whole object, so none of its components remain.
        Assert.Empty(copy.GetComponents<Component>());
    }

    [Fact]
    public void OneShotPlaysOnANewSourceForTheClipsLength()
    {
        GameObject audioManager = m_scene["AudioManager"];
        AudioManager.Instance.PlayOneShot("Scream", 1.2f, 0.8f);
        // Single holds because the heartbeat and ambient sources live on other objects.
        AudioSource source = Assert.Single(audioManager.GetComponents<AudioSource>());
        Assert.Equal(("Scream", true, 1.2f, 0.8f), (source.clip.name, source.isPlaying, source.pitch, source.volume));
        // The Scream clip is 2 s long, so its source is still there at 1.9 s and gone by 2.1 s.
        Wait(1.9f);
        Assert.Single(audioManager.GetComponents<AudioSource>());
        Wait(0.2f);
        AudioManager.Instance.PlayOneShot("Whisper", 1f, 1f);
        Wait(3);
        // An unknown clip name leaves one source with no clip behind, even after 3 s.
        Assert.Null(Assert.Single(audioManager.GetComponents<AudioSource>()).clip);
    }

    [Fact]
    public void FadeOutStepsDownEachFrame()
    {
        AudioManager.Instance.StartCoroutine(AudioManager.Instance.FadeOut(m_ambient));
        // The coroutine's first step runs on StartCoroutine, taking 0.5 to 0.4, and each later
        // frame takes off another 0.1.
        Assert.Equal(0.4f, m_ambient.volume, 3);
        Engine.Frame();
        Assert.Equal(0.3f, m_ambient.volume, 3);
        Wait(1);
        // Float steps can stop a little below zero, hence the range.
        Assert.InRange(m_ambient.volume, -0.1f, 0f);
    }

    [Fact]
    public void EndingsCountOnceAndAlertOncePerUnlock()
    {
        // With NewLine set to "|", each alert ends in "|", so the whole output can be compared as
        // one string.
        StringWriter console = new StringWriter { NewLine = "|" };
        Console.SetOut(console);
        GameManager gameManager = m_scene["GameManager"].GetComponents<GameManager>()[0];
        gameManager.ShowEndingAlert();
        gameManager.UnlockEnding("Hope");
        gameManager.UnlockEnding("Hope");
        gameManager.UnlockEnding("Ghost");
        gameManager.ShowEndingAlert();
        gameManager.ShowEndingAlert();
        // Builds a second GameManager after the first run's unlocks; after its Start, Ghost is
        // already counted, so only Devil is new, giving 3/7.
        GameManager nextRun = new GameObject("Next").AddComponent<GameManager>();
        Engine.Frame();
        nextRun.UnlockEnding("Ghost");
        nextRun.UnlockEnding("Devil");
        nextRun.ShowEndingAlert();
        // The first alert comes before any unlock and prints nothing, Hope counts once, and the
        // repeated alert prints nothing.
        Assert.Equal("<color=yellow>!!</color> New Ending Unlocked (2/7) <color=yellow>!!</color>|<color=yellow>!!</color> New Ending Unlocked (3/7) <color=yellow>!!</color>|", console.ToString());
    }

    [Fact]
    public void EscapeTogglesThePauseMenuOnPC()
    {
        Canvas pauseMenu = m_scene["PauseMenu"].GetComponents<Canvas>()[0];
        Engine.Frame(KeyCode.Escape);
        Assert.True(pauseMenu.enabled);
        Engine.Frame(KeyCode.Escape);
        Assert.False(pauseMenu.enabled);
        Application.platform = RuntimePlatform.WindowsEditor;
        // In the editor Escape leaves the pause menu alone.
        Engine.Frame(KeyCode.Escape);
        Assert.False(pauseMenu.enabled);
    }

    [Fact]
    public void MenuSlowsTimeAndQuits()
    {
        Menu menu = m_scene["Menu"].GetComponents<Menu>()[0];
        bool quit = false;
        Application.quitting += () => quit = true;
        menu.SlowTime(true);
        Assert.Equal(0.5f, Time.timeScale);
        menu.SlowTime(false);
        Assert.Equal(1f, Time.timeScale);
        menu.ExitGame();
        // ExitGame reaches Application.Quit, which in the stub only raises quitting.
        Assert.True(quit);
    }
}
