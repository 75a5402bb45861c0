// Stand-in for the Unity engine, which can't be had here: only the members that the game's scripts,
// the start and the tests call, written from those callers. Nothing is rendered or heard; Engine.Frame
// plays the part of Unity's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Destroying a GameObject destroys each of its components; a destroyed component leaves its
        /// object, and a MonoBehaviour gets OnDestroy.
        /// </summary>
        public static void Destroy(Object _obj)
        {
            if (_obj is GameObject gameObject)
            {
                foreach (Component component in gameObject.GetComponents<Component>())
                    Destroy(component);
                return;
            }

            Component destroyed = (Component)_obj;
            destroyed.gameObject.m_components.Remove(destroyed);
            (destroyed as MonoBehaviour)?.Send("OnDestroy");
        }

        /// <summary>No scene is ever unloaded here, so the call only has to be accepted.</summary>
        public static void DontDestroyOnLoad(Object _target)
        {
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject(string _name)
        {
            name = _name;
            Engine.s_objects.Add(this);
        }

        /// <summary>Adds the component and, for a MonoBehaviour, runs its Awake and then OnEnable at once.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            m_components.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            (component as MonoBehaviour)?.Send("OnEnable");
            return component;
        }

        public T[] GetComponents<T>()
        {
            return m_components.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal bool IsAlive => gameObject.m_components.Contains(this);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        /// <summary>Runs the coroutine to its first yield now; Engine.Frame resumes it.</summary>
        public void StartCoroutine(IEnumerator _routine)
        {
            Engine.Resume(this, _routine);
        }

        /// <summary>Calls the script's own method of that name, private or not, as Unity's messages do.</summary>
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

    /// <summary>The player loop that Unity runs; the start's loop and the tests call Frame.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();

        private static readonly List<(MonoBehaviour owner, IEnumerator routine, double resumeAt)> s_coroutines = new List<(MonoBehaviour, IEnumerator, double)>();

        private static double s_time;

        /// <summary>
        /// Runs 1/60 s of game time, scaled by Time.timeScale, with these keys pressed: pending Starts,
        /// then Update of every enabled behaviour, then the coroutines that are due.
        /// </summary>
        public static void Frame(params KeyCode[] _keys)
        {
            s_time += Time.timeScale / 60.0;
            Input.s_keys = _keys;
            MonoBehaviour[] behaviours = s_objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.m_started))
            {
                behaviour.m_started = true;
                behaviour.Send("Start");
            }

            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.IsAlive && b.enabled))
                behaviour.Send("Update");

            foreach (var coroutine in s_coroutines.Where(c => c.resumeAt <= s_time).ToArray())
            {
                s_coroutines.Remove(coroutine);
                if (coroutine.owner.IsAlive)
                    Resume(coroutine.owner, coroutine.routine);
            }
        }

        /// <summary>Runs to the next yield: WaitForSeconds waits that much game time, anything else one frame.</summary>
        internal static void Resume(MonoBehaviour _owner, IEnumerator _routine)
        {
            if (_routine.MoveNext())
                s_coroutines.Add((_owner, _routine, s_time + ((_routine.Current as WaitForSeconds)?.m_seconds ?? 0f) - 1e-6));
        }
    }

    public class AudioClip : Object
    {
        /// <summary>A blank placeholder: a name and a length in seconds, with no samples.</summary>
        public AudioClip(string _name, float _length)
        {
            name = _name;
            length = _length;
        }

        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        public bool isPlaying { get; private set; }

        /// <summary>With no clip there is nothing to play.</summary>
        public void Play()
        {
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

        /// <summary>True for a key pressed in this frame.</summary>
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

        /// <summary>LinuxPlayer here; a test may set another.</summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        /// <summary>Raised by Quit; whoever runs the loop ends it.</summary>
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    /// <summary>Kept in a key=value file beside the program, so that values last from one run to the next.</summary>
    public static class PlayerPrefs
    {
        private static readonly string s_path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        private static readonly Dictionary<string, int> s_values = File.Exists(s_path)
            ? File.ReadAllLines(s_path).ToDictionary(l => l.Substring(0, l.LastIndexOf('=')), l => int.Parse(l.Substring(l.LastIndexOf('=') + 1)))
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
}
