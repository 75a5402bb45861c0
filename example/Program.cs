// The host's part: makes the scene, then runs a frame for each typed line (a key, "wait S", a UI event
// "Object.Method words", or else Lua) and prints the state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PixelCrushers.DialogueSystem;
using UnityEngine;

Dictionary<string, GameObject> scene = GameScene.Build();
AudioSource heartBeat = AudioManager.Instance.heartBeatAudioSource;
AudioSource ambient = AudioManager.Instance.ambientSoundAC;
bool running = true;
Application.quitting += () => running = false;
Engine.Frame();
PrintState();
string line;
while (running && (line = Console.ReadLine()?.Trim()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string[] call = line.Split(' ')[0].Split('.');
    if (Enum.TryParse(line, out KeyCode key))
        Engine.Frame(key);
    else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], CultureInfo.InvariantCulture, out float seconds))
        for (int i = 0; i < Math.Round(seconds * 60 / Time.timeScale); i++)
            Engine.Frame();
    else
    {
        try
        {
            if (call.Length > 1 && scene.ContainsKey(call[0]))
                CallEvent(scene[call[0]], call[1], words);
            else
                Lua.Run(line);
        }
        catch (Exception e)
        {
            Console.WriteLine((e.InnerException ?? e).Message);
        }
        Engine.Frame();
    }
    PrintState();
}

/// <summary>Calls the public method on a component of the object with the words after the first, as a UI event does.</summary>
void CallEvent(GameObject _target, string _method, string[] _words)
{
    Component component = _target.GetComponents<Component>().First(c => c.GetType().GetMethod(_method) != null);
    MethodInfo method = component.GetType().GetMethod(_method);
    object[] arguments = method.GetParameters().Select((p, i) => typeof(UnityEngine.Object).IsAssignableFrom(p.ParameterType)
        ? scene[_words[i + 1]].GetComponents<Component>().First(p.ParameterType.IsInstanceOfType)
        : Convert.ChangeType(_words[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
    if (method.Invoke(component, arguments) is IEnumerator routine)
        ((MonoBehaviour)component).StartCoroutine(routine);
}

void PrintState()
{
    Console.WriteLine(FormattableString.Invariant(
        $"heartbeat {heartBeat.clip?.name ?? "none"} {(heartBeat.isPlaying ? "playing" : "stopped")} | ambient pitch {ambient.pitch} volume {ambient.volume:0.00} | sources {scene["AudioManager"].GetComponents<AudioSource>().Length} | endings {GameScene.Field<GameManager>("unlockedEndings").GetValue(scene["GameManager"].GetComponents<GameManager>()[0])}/{GameManager.AllEndings} | pause menu {(scene["PauseMenu"].GetComponents<Canvas>()[0].enabled ? "shown" : "hidden")} | timeScale {Time.timeScale}"));
}

/// <summary>The game's scene, made in code as Unity's loader makes it from the scene file.</summary>
public static class GameScene
{
    /// <summary>Made before the first frame, so each Awake runs before any Start.</summary>
    public static Dictionary<string, GameObject> Build()
    {
        Dictionary<string, GameObject> scene = new[] { "AudioManager", "HeartBeat", "Ambient", "AmbientManager", "GameManager", "PauseMenu", "Menu" }
            .ToDictionary(n => n, n => new GameObject(n));
        AudioManager audioManager = scene["AudioManager"].AddComponent<AudioManager>();
        audioManager.heartBeatAudioSource = scene["HeartBeat"].AddComponent<AudioSource>();
        audioManager.ambientSoundAC = scene["Ambient"].AddComponent<AudioSource>();
        audioManager.ambientSoundAC.volume = 0.5f;
        audioManager.clips = new[] { new AudioClip { name = "Door", length = 1f }, new AudioClip { name = "Scream", length = 2f } };

        AmbientManager ambientManager = scene["AmbientManager"].AddComponent<AmbientManager>();
        foreach (string type in new[] { "Normal", "Dramatic", "Stress", "Terrified" })
            Field<AmbientManager>("m_" + type.ToLowerInvariant() + "HeartBeatAC").SetValue(ambientManager, new AudioClip { name = type });

        Canvas pauseMenu = scene["PauseMenu"].AddComponent<Canvas>();
        pauseMenu.enabled = false;
        Field<GameManager>("_pauseMenuCanvas").SetValue(scene["GameManager"].AddComponent<GameManager>(), pauseMenu);
        scene["Menu"].AddComponent<Menu>();
        return scene;
    }

    /// <summary>A private [SerializeField] field, which Unity's loader fills.</summary>
    internal static FieldInfo Field<T>(string _name)
    {
        return typeof(T).GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
