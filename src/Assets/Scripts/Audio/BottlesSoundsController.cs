/*
 * Plays the bottle pickup clip from a ring of AudioSources so quick pickups overlap instead of
 * cutting each other off. The pitch rises with each pickup in a streak. PlayNew starts a streak at
 * base pitch and PlayNext continues it.
 */
using UnityEngine;

public class BottlesSoundsController : MonoBehaviour {
	public AudioClip bottlesSound;
	public int sourcesCount;
	public float deltaPitch;

	AudioSource[] audioSource;
	int nextSourceToPlay;
	float pitch;
	int bottlesPlayed;

	public static BottlesSoundsController Instance;
	public BottlesSoundsController() {
	}
	void Awake() {
		Instance = this;
	}

	void Start () {
		bottlesSound = SoundsProperties.Instance.bottlesSound;
		audioSource = new AudioSource[sourcesCount];
		for (int i = 0; i != sourcesCount; i++) {
			audioSource[i] = gameObject.AddComponent<AudioSource>();
			audioSource[i].clip = bottlesSound;
			// Volume is copied once here, so later changes to AudioController.SoundVolume do not
			// reach these sources.
			audioSource[i].volume = AudioController.SoundVolume;
			audioSource[i].playOnAwake = false;
			audioSource[i].minDistance = audioSource[i].maxDistance;
		}
		nextSourceToPlay = 0;
		bottlesPlayed = 0;
	}
	
	void Update () {
	}

	void Play() {
		// Pitch grows linearly with the streak; for example, deltaPitch 0.05 gives 1.0, 1.05 and
		// 1.1 for the first three pickups. The modulo then wraps back to source 0 after the last
		// source.
		audioSource[nextSourceToPlay].pitch = 1 + bottlesPlayed * deltaPitch;
		audioSource[nextSourceToPlay].Play();
		nextSourceToPlay++;
		nextSourceToPlay = nextSourceToPlay % sourcesCount;
		bottlesPlayed++;
	}

	public static void PlayNew() {
		Instance.bottlesPlayed = 0;
		Instance.Play();
	}

	public static void PlayNext() {
		Instance.Play();
	}
}
