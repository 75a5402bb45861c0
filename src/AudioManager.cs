/*
 * Keeps shared audio sources and a clip library in a singleton that persists across scene loads,
 * with coroutine helpers for fades and one-shot playback. PlayOneShot adds a temporary AudioSource
 * to this object, and RemoveSource destroys it once the clip's length has elapsed.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioSource heartBeatAudioSource;
    public AudioSource ambientSoundAC;


    public static AudioManager Instance;
    public  AudioClip[] clips;

    private AudioSource theSource;

    private float pitch = 0.2f;

    void Awake()
    {
        // The first instance survives scene changes. Any later copy destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
        else
        {
            if (Instance != this)
                Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sets volume to 0, then adds 0.01 every 0.2 seconds until it reaches _endValue, then restores
    /// the starting volume. An _endValue of 0.5 takes about 50 steps, roughly 10 seconds.
    /// </summary>
    public IEnumerator FadeIn(AudioSource _ac, float _endValue)
    {
        float initialVolume = _ac.volume;



        _ac.volume = 0;
        while (_ac.volume < _endValue)
        {
            _ac.volume += 0.01f;
            yield return new WaitForSeconds(0.2f);
        }

        _ac.volume = initialVolume;

    }

    /// <summary>
    /// Lowers volume by 0.1 each frame until it is no longer above 0.
    /// </summary>
    public IEnumerator FadeOut(AudioSource _ac)
    {
        while (_ac.volume > 0)
        {
            _ac.volume -= 0.1f;
            yield return new WaitForEndOfFrame();
        }
    }




    private IEnumerator RemoveSource(AudioSource _source)
    {
        yield return new WaitForSeconds(_source.clip.length);
        Destroy(_source);
    }

    /// <summary>
    /// Looks up the clip by asset name, and only the first match plays. The new source gets its own
    /// pitch and volume, so shared sources are left alone.
    /// </summary>
    public void PlayOneShot(string name, float pitch, float volume)
    {
        AudioSource theSource = gameObject.AddComponent<AudioSource>();

        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i].name == name)
            {
                theSource.pitch = pitch;
                theSource.volume = volume;
                theSource.clip = clips[i];
                theSource.Play();
                StartCoroutine(RemoveSource(theSource));
                return;
            }
        }
    }
}
