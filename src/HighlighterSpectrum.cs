/*
 * Each frame pushes the color field to h as a constant highlight. damage flashes white and eases
 * back toward targetColor, and fadeToColor sets that target to black. Both use coroutines that
 * step color once per frame until it matches.
 */
using UnityEngine;
using System.Collections;
using HighlightingSystem;

public class HighlighterSpectrum : HighlighterInteractive {

	public Color color;
	public Color targetColor;
	// Use this for initialization
	protected override void Awake () {
		base.Awake ();
		// Starting the target at the inspector color makes damage fade back to the original tint
		// until fadeToColor changes it.
		targetColor = color;
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update ();
		h.ConstantOnImmediate (color);
	}

	public void damage(){
		StartCoroutine (backToBlack ());
	}
	
	public void fadeToColor(){
		StartCoroutine (fadeToColorCoroutine ());
	}

	IEnumerator fadeToColorCoroutine(){
		targetColor = Color.black;
		while (color != targetColor) {
			// A rate of 0.01 per second makes this fade far slower than the damage flash.
			color = Color.Lerp (color, targetColor, 0.01f*Time.deltaTime);
			yield return null;
		}
	}

	IEnumerator backToBlack(){
		color = Color.white;
		while (color != targetColor) {
			color = Color.Lerp (color, targetColor, 2.5f*Time.deltaTime);
			yield return null;
		}
	}
}
