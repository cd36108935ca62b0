/*
 * Drives the level's music through the boss encounter, using the parent camera's audio source and
 * this object's own source. Once the player passes z 757, the camera music fades out, switches to
 * clips[0] and fades back in. Thirty-two seconds later a crossfade hands over to this object's
 * source. A separate switch to clips[2] first silences the "Boss_sound" object. The clips array
 * needs at least three entries for these indices.
 */
using UnityEngine;
using System.Collections;

public class boss_sound_manager_Level7 : MonoBehaviour
{
    AudioSource audio;
    AudioSource mainCameraAudioSource;
    public AudioClip[] clips;
    Transform player;

    bool switchStarted;
    

    // Use this for initialization
    void Start()
    {
        mainCameraAudioSource = transform.parent.GetComponent<AudioSource>();
        audio = GetComponent<AudioSource>();


        player = GameObject.Find("Player").transform;
    }

    void FixedUpdate()
    {
        // switchStarted makes the switch start only once, on the first fixed step after the
        // player passes z 757.
        if(player.position.z > 757 && !switchStarted)
        {
            switchStarted = true;
            StartCoroutine(switchSoundToBossApproach());
        }
    }

    void startFade()
    {
        StartCoroutine(fade());
    }

    IEnumerator switchSoundToBossApproach()
    {
        // At 0.001 per frame, a track at full volume takes about a thousand frames to fade before
        // its clip is swapped.
        while (mainCameraAudioSource.volume > 0)
        {
            mainCameraAudioSource.volume -= 0.001f;
            yield return null;
        }
        mainCameraAudioSource.clip = clips[0];
        mainCameraAudioSource.Play();
        Invoke("startFade", 32);

        while (mainCameraAudioSource.volume < 1)
        {
            mainCameraAudioSource.volume += 0.05f;
            yield return null;
        }
    }

    void startSwitchSoundToCurse()
    {

        // Started by name, so it can also be stopped by name with StopCoroutine.
        StartCoroutine("switchSoundToCurse");
    }

	IEnumerator switchSoundToCurse()
	{
        AudioSource bossSound = GameObject.Find("Boss_sound").GetComponent<AudioSource>();
        while (bossSound.volume > 0)
        {
            bossSound.volume -= 0.1f;
            yield return null;
        }

        mainCameraAudioSource.clip = clips[2];
        mainCameraAudioSource.Play();

        while (mainCameraAudioSource.volume < 1)
        {
            mainCameraAudioSource.volume += 0.1f;
            yield return null;
        }
    }

    IEnumerator fade()
    {
        float lerp = 0;
        while (audio.volume != 1)
        {
            lerp += 0.01f;
            audio.volume = lerp;
            mainCameraAudioSource.volume = 1 - lerp;
            yield return null;
        }
    }
}
