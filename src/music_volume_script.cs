/*
 * A UI slider handler converts a linear slider value into decibels on an AudioMixer parameter:
 * FXVolume for an object named "FX Volume", MusicVolume for any other. The Select and Unselect
 * methods raise or lower the alpha of the child images and text.
 */
using UnityEngine.Audio;
using UnityEngine;
using UnityEngine.UI;

public class music_volume_script : MonoBehaviour 
{
    public AudioMixer mixer;

    public void SetLevel(float sliderValue)
    {
        if(gameObject.name == "FX Volume")
        {
            // 20·log10 maps 1 to 0 dB and 0.1 to -20 dB; a value of 0 gives negative infinity.
            mixer.SetFloat("FXVolume", Mathf.Log10(sliderValue) * 20);
        }
        else
        {
            mixer.SetFloat("MusicVolume", Mathf.Log10(sliderValue) * 20);
        }
    }

    public void Select()
    {
        // Child 0 is the background image, child 3 the label, and child 1's first child the fill
        // image; Select sets alphas to 0.5/1, Unselect to 0.25/0.5.
        Image bgImage = transform.GetChild(0).GetComponent<Image>();
        Text text = transform.GetChild(3).GetComponent<Text>();
        Color c = bgImage.color;
        c.a = 0.5f;
        bgImage.color = c;

        Image rectImage = transform.GetChild(1).transform.GetChild(0).GetComponent<Image>();
        c = rectImage.color;
        c.a = 1f;
        rectImage.color = c;
        text.color = c;
    }
    
    public void Unselect()
    {
        Text text = transform.GetChild(3).GetComponent<Text>();
        Image bgImage = transform.GetChild(0).GetComponent<Image>();
        Color c = bgImage.color;
        c.a = 0.25f;
        bgImage.color = c;
        
        Image rectImage = transform.GetChild(1).transform.GetChild(0).GetComponent<Image>();
        c = rectImage.color;
        c.a = 0.5f;
        rectImage.color = c;
        text.color = c;
    }
}
