/*
 * Switches the heartbeat loop and the ambient sound's pitch by a named mood, driving AudioSources
 * owned by the AudioManager singleton. Both setters are registered as Dialogue System Lua
 * functions while this component is enabled, and the ambient setter can also be triggered with the
 * N, D and P keys. Start caches AudioManager.Instance, so it must run before either setter is
 * called.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;


public class AmbientManager : MonoBehaviour
{
    private AudioManager m_audioManager;

    public static AmbientManager Instance;


    [SerializeField]
    private AudioClip m_normalHeartBeatAC, m_dramaticHeartBeatAC, m_stressHeartBeatAC, m_terrifiedHeartBeatAC;


    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        m_audioManager = AudioManager.Instance;



    }
    #region Heart Beat


    /// <summary>
    /// Maps a mood name to a clip. An unrecognised name leaves clip null, so any playing heartbeat
    /// is stopped and replaced with no clip.
    /// </summary>
    public void SetHeartBeats(string _type)
    {
        AudioClip clip = null;
        AudioSource ac = m_audioManager.heartBeatAudioSource;
        switch (_type)
        {
            case "Normal":
                clip = m_normalHeartBeatAC;
                break;

            case "Dramatic":
                clip = m_dramaticHeartBeatAC;
                break;

            case "Stress":
                clip = m_stressHeartBeatAC;
                break;

            case "Terrified":
                clip = m_terrifiedHeartBeatAC;
                break;
        }




        // Asking for the clip already assigned returns early, so the loop is not restarted
        // mid-beat.
        if (clip != ac.clip)
        {
            ac.Stop();
            ac.clip = clip;
        }
        else
            return;

        ac.Play();


    }
    #endregion

    #region Ambient Sound

    /// <summary>
    /// An unrecognised name gives pitch 0. For example, "Devil" sets pitch 0.6, and the fade then
    /// raises volume from 0 back to the current level.
    /// </summary>
    public void SetAmbientSound(string _type)
    {
        AudioSource ac = m_audioManager.ambientSoundAC;
        float pitch = 0f;
        switch (_type)
        {
            case "Normal":
                pitch = 0.1f;
                break;
            case "Devil":
                pitch = 0.6f;
                break;
            case "PreDevil":
                pitch = 0.2f;
                break;
        }




        if (pitch != ac.pitch)
        {
            ac.pitch = pitch;
            // The coroutine runs on this component, so disabling or destroying this GameObject
            // stops the fade.
            StartCoroutine(m_audioManager.FadeIn(ac, ac.volume));
        }
        else
            return;


        ac.pitch = pitch;



    }
    #endregion

    private void OnEnable()
    {
        // The lambda only identifies the method to bind; string.Empty is never actually passed.
        Lua.RegisterFunction("SetHeartBeats", this, SymbolExtensions.GetMethodInfo(() => SetHeartBeats(string.Empty)));
        Lua.RegisterFunction("SetAmbientSound", this, SymbolExtensions.GetMethodInfo(() => SetAmbientSound(string.Empty)));
    }

    private void OnDestroy()
    {
        Lua.UnregisterFunction("SetHeartBeats");
        Lua.UnregisterFunction("SetAmbientSound");
    }

    void Update()
    {
        // Only the first matching key in this order is handled each frame.
        if (Input.GetKeyDown(KeyCode.N))
        {
            SetAmbientSound("Normal");
            return;
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            SetAmbientSound("Devil");
            return;
        }

        if (Input.GetKeyDown(KeyCode.P))
        {
            SetAmbientSound("PreDevil");
            return;
        }

    }


}
