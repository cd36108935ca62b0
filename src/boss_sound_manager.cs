/*
 * Crossfades from the parent camera's music to this object's own audio source 32 seconds after
 * Start, and can later fade both sources out together. The endGameFadedOut flag, set when that
 * fade-out ends, keeps a late crossfade from raising the music again.
 */
using UnityEngine;
using System.Collections;

public class boss_sound_manager : MonoBehaviour
{
    AudioSource audio;
    AudioSource mainCameraAudioSource;
    public AudioClip[] clips;

    bool endGameFadedOut;


    // Use this for initialization
    void Start()
    {
        mainCameraAudioSource = transform.parent.GetComponent<AudioSource>();
        audio = GetComponent<AudioSource>();
        Invoke("startFade", 32);
    }

    void FixedUpdate()
    {

    }

    void startFade()
    {
        // endGameFadedOut is set only when the end-game fade-out finishes, so this crossfade
        // cannot bring the music back afterwards.
        if(!endGameFadedOut)
            StartCoroutine(fade());
    }

    IEnumerator fade()
    {
        float lerp = 0;
        while (audio.volume != 1)
        {
            // Adding 0.1 each frame brings this source to full volume in about ten frames, while
            // the camera music drops by the same amount.
            lerp += 0.1f;
            audio.volume = lerp;
            mainCameraAudioSource.volume = 1 - lerp;
            yield return null;
        }
    }

    void StartendGameFadeOut()
    {
        StartCoroutine(endGameFadeOut());
        print("fade started on frame "+Time.frameCount);
    }

    IEnumerator endGameFadeOut()
    {

        float lerp = 1;
        while (lerp > 0)
        {
            // A step of 0.01 per frame takes about a hundred frames to reach silence, with both
            // sources held at the same level.
            lerp -= 0.01f;
            audio.volume = lerp;
            mainCameraAudioSource.volume = lerp;
            
            yield return null;
        }
        endGameFadedOut = true;
    }
}
