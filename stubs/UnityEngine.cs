// Stand-in for the Unity engine: only the members that are called. Nothing is rendered or heard;
// Engine.Frame plays the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public class Object
{
    public string name;

    /// <summary>
    /// Takes effect at once and calls OnDestroy straight away, whereas Unity delays destruction
    /// until after the current frame's update loop.
    /// </summary>
    public static void Destroy(Object _obj)
    {
        foreach (Component component in (_obj as GameObject)?.GetComponents<Component>() ?? new[] { (Component)_obj })
        {
            Engine.s_components.Remove(component);
            (component as MonoBehaviour)?.Send("OnDestroy");
        }
    }

    /// <summary>
    /// Does nothing in this stub, unlike Unity, which keeps the object through scene loads.
    /// </summary>
    public static void DontDestroyOnLoad(Object _target)
    {
    }
}

public class GameObject : Object
{
    public GameObject(string _name)
    {
        name = _name;
    }

    /// <summary>A new MonoBehaviour runs Awake and then OnEnable at once.</summary>
    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        Engine.s_components.Add(component);
        (component as MonoBehaviour)?.Send("Awake");
        (component as MonoBehaviour)?.Send("OnEnable");
        return component;
    }

    public T[] GetComponents<T>()
    {
        return Engine.s_components.Where(c => c.gameObject == this).OfType<T>().ToArray();
    }
}

public class Component : Object
{
    public GameObject gameObject;
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool m_started;

    public void StartCoroutine(IEnumerator _routine)
    {
        Engine.Resume(_routine);
    }

    internal void Send(string _message)
    {
        GetType().GetMethod(_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }
}

public class WaitForSeconds
{
    internal readonly float m_seconds;

    public WaitForSeconds(float _seconds)
    {
        m_seconds = _seconds;
    }
}

public class WaitForEndOfFrame
{
}

public static class Engine
{
    internal static readonly List<Component> s_components = new List<Component>();
    private static readonly List<(IEnumerator routine, double resumeAt)> s_coroutines = new();
    private static double s_time;

    /// <summary>1/60 s of game time, scaled, with these keys pressed: Starts, Updates, then coroutines.</summary>
    public static void Frame(params KeyCode[] _keys)
    {
        s_time += Time.timeScale / 60.0;
        Input.s_keys = _keys;
        MonoBehaviour[] behaviours = s_components.OfType<MonoBehaviour>().ToArray();
        foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.m_started))
        {
            behaviour.m_started = true;
            behaviour.Send("Start");
        }

        foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled))
            behaviour.Send("Update");

        foreach (var coroutine in s_coroutines.Where(c => c.resumeAt <= s_time).ToArray())
        {
            s_coroutines.Remove(coroutine);
            Resume(coroutine.routine);
        }
    }

    /// <summary>WaitForSeconds waits that much game time, less a rounding margin; anything else a frame.</summary>
    internal static void Resume(IEnumerator _routine)
    {
        if (_routine.MoveNext())
            s_coroutines.Add((_routine, s_time + ((_routine.Current as WaitForSeconds)?.m_seconds ?? 0f) - 1e-6));
    }
}

/// <summary>A blank placeholder with no samples.</summary>
public class AudioClip : Object
{
    public float length;
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;

    public bool isPlaying;

    public void Play()
    {
        // isPlaying stays true until Stop, unlike Unity, where it turns false once a non-looping
        // clip ends.
        isPlaying = clip != null;
    }

    public void Stop()
    {
        isPlaying = false;
    }
}

public class Canvas : Behaviour
{
}

public enum KeyCode
{
    D,
    N,
    P,
    Escape
}

public static class Input
{
    internal static KeyCode[] s_keys = new KeyCode[0];

    public static bool GetKeyDown(KeyCode _key)
    {
        return s_keys.Contains(_key);
    }
}

public static class Time
{
    public static float timeScale = 1f;
}

public enum RuntimePlatform
{
    WindowsEditor,
    WindowsPlayer,
    LinuxPlayer
}

public static class Application
{
    public static int targetFrameRate;
    public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

    public static event Action quitting;

    /// <summary>
    /// Only raises quitting and leaves the process running, unlike a Unity player, which then shuts
    /// down.
    /// </summary>
    public static void Quit()
    {
        quitting?.Invoke();
    }
}

/// <summary>Kept in a file beside the program, from one run to the next.</summary>
public static class PlayerPrefs
{
    private static readonly string s_path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
    private static readonly Dictionary<string, int> s_values = File.Exists(s_path)
        ? File.ReadAllLines(s_path).ToDictionary(l => l[..l.LastIndexOf('=')], l => int.Parse(l[(l.LastIndexOf('=') + 1)..]))
        : new Dictionary<string, int>();

    public static bool HasKey(string _key)
    {
        return s_values.ContainsKey(_key);
    }

    public static int GetInt(string _key)
    {
        return s_values.GetValueOrDefault(_key);
    }

    public static void SetInt(string _key, int _value)
    {
        s_values[_key] = _value;
        // Writes the file on every set, while Unity writes to disk only on Save or on quitting.
        Save();
    }

    public static void DeleteAll()
    {
        s_values.Clear();
        Save();
    }

    private static void Save()
    {
        File.WriteAllLines(s_path, s_values.Select(p => p.Key + "=" + p.Value));
    }
}
