/*
 * Keeps one looping music player alive across scene loads. The first instance persists and plays
 * its AudioSource, falling back to one on the same object, while any later copy destroys itself
 * before touching audio.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {
    public static MusicManager Instance;
    public AudioSource audioSource;

    void Awake() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else {
            Destroy(gameObject);
            return;
        }

        if (audioSource == null) {
            audioSource = GetComponent<AudioSource>();
        }

        if (audioSource != null) {
            audioSource.loop = true;
            if (!audioSource.isPlaying) {
                audioSource.Play();
            }
        }
        else {
            Debug.LogWarning("MusicManager: No AudioSource found!");
        }
    }
}
