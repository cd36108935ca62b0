/*
 * Plays clips from the sounds array on the attached AudioSource, either by given index or picked
 * at random from fixed index ranges; each call replaces the current clip.
 */
using UnityEngine;

public class playSoundInAnim_script : MonoBehaviour {
    public AudioClip[] sounds;
    AudioSource audioSource;

    // Use this for initialization
    void Start () {
        audioSource = GetComponent<AudioSource>();
    }

    void playSound(int i)
    {
        audioSource.clip = sounds[i];
        audioSource.Play();
    }

    void playRandomSound()
    {
        // Integer Random.Range excludes the upper bound, so this picks index 2, 3 or 4.
        int i = Random.Range(2, 5);
        audioSource.clip = sounds[i];
        audioSource.Play();
    }

    void swooshSound()
    {
        int i = Random.Range(8, 17);
        audioSource.clip = sounds[i];
        audioSource.Play();
    }

    void playDashSound()
    {
        int i = Random.Range(19, 22);
        audioSource.clip = sounds[i];
        audioSource.Play();
    }
}
