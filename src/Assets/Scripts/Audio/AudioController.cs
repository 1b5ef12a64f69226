/*
 * Plays music and single sounds through two AudioSources that Start adds at runtime, and keeps the
 * music and sound volumes in static properties saved to PlayerPrefs. The static play methods all
 * go through Instance, so Awake and Start must have run first. Update applies the music volume
 * every frame, so changes to IsMusicEnabled or MusicVolume take effect without touching the source
 * directly.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{

    public AudioListener listener;
    public AudioClip ButtonsSound { get; set; }
    private AudioSource musicSource;

    public static bool IsMusicEnabled { get; set; }
    public static float MusicVolume { get; set; }
    public static float SoundVolume { get; set; }
    public static AudioController Instance;
    AudioSource source;

    void Awake()
    {
        AudioController.Instance = this;
    }

	// Use this for initialization
	void Start () {
		// Reset to true on every Start, whatever value was set before.
		IsMusicEnabled = true;
        // Music plays from the listener's object and loops until StopMusic or another PlayMusic
        // call.
        musicSource = listener.gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		source = Instance.gameObject.AddComponent<AudioSource>();
        LoadVolumes();
    }
	

    public static void SaveVolumes()
    {
        PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
        PlayerPrefs.SetFloat("AudioVolume", SoundVolume);
    }

    public static void LoadVolumes()
    {
        // Defaults of 0.7 for music and 1.0 for sounds apply when nothing has been saved; the keys
        // match those in SaveVolumes.
        MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.7f);
        SoundVolume = PlayerPrefs.GetFloat("AudioVolume", 1.0f);
    }

	// Update is called once per frame
	void Update () {
        musicSource.volume = IsMusicEnabled ? MusicVolume : 0.0f;
	}

    public static void PlaySound(AudioClip clip)
    {
        // There is only one sound source, so stopping first means each new sound cuts off the
        // previous one.
        Instance.source.Stop();
        Instance.source.clip = clip;
        Instance.source.volume = SoundVolume;
        // With minDistance equal to maxDistance, the listener's distance does not lower the
        // volume.
        Instance.source.minDistance = Instance.source.maxDistance;
        Instance.source.Play();
    }

    public static void PlayMusic(AudioClip clip)
    {
        Instance.musicSource.clip = clip;
        Instance.musicSource.Play();
    }

    public static void StopMusic()
    {
        Instance.musicSource.Stop();
    }

    public static void PlayButtonSound()
    {
        PlaySound(Instance.ButtonsSound);
    }

    /// <summary>
    /// Call it in onGUI as normal call to GUI.Button
    /// </summary>
    public static bool ButtonSound(Rect rect, Texture2D texture)
    {
        // Returns GUI.Button's result unchanged and plays ButtonsSound only on the call where the
        // click registers.
        bool result = GUI.Button(rect, texture);
        if (result)
        {
            PlayButtonSound();
        }
        return result;
    }

    /// <summary>
    /// Call it in onGUI as normal call to GUI.Button
    /// </summary>
    public static bool ButtonSound(Rect rect, string caption)
    {
        bool result = GUI.Button(rect, caption);
        if (result)
        {
            PlaySound(Instance.ButtonsSound);
        }
        return result;
    }

    /// <summary>
    /// Call it in onGUI as normal call to GUI.Button
    /// </summary>
    public static bool ButtonSound(Rect rect, string caption, GUIStyle style)
    {
        bool result = GUI.Button(rect, caption, style);
        if (result)
        {
            PlaySound(Instance.ButtonsSound);
        }
        return result;
    }
}
