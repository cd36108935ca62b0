/*
 * A button cycles the quality anti-aliasing level through 0, 2, 4 and 8, then back to 0. Its first
 * child's Text shows the current level.
 */
using UnityEngine;
using UnityEngine.UI;

public class antialiasing_button_script : MonoBehaviour
{
		private Text t;

		// Use this for initialization
		void Start ()
		{
				// setButtonText writes to t, so calling setAntiAliasing before Start has run would
				// fail.
				t = transform.GetChild (0).GetComponent<Text> ();
				setButtonText ();

		}

		void setButtonText ()
		{
				int tempAntialiasingSetting = QualitySettings.antiAliasing;
				string buttonText = string.Empty;

				switch (tempAntialiasingSetting) {
				case 0:
						buttonText = "none";
						break;
				case 2:
						buttonText = "x2";
						break;
				case 4:
						buttonText = "x4";
						break;
				case 8:
						buttonText = "x8";
						break;
				// Any sample count outside 0, 2, 4 and 8 is labelled "0".
				default:
						buttonText = "0";
						break;

				}


				t.text = ("ANTI-ALIASING : " + buttonText);



		}

		public void setAntiAliasing ()
		{
				int tempAntialiasingSetting = QualitySettings.antiAliasing;


				int nextSetting = tempAntialiasingSetting;

				switch (tempAntialiasingSetting) {
				case 0:
						nextSetting = 2;
						
						break;
				case 2:
						nextSetting = 4;
						
						break;
				case 4:
						nextSetting = 8;
						
						break;
				case 8:
						nextSetting = 0;
						
						break;
				// An unlisted level, for example 3, restarts the cycle at 0.
				default:
						nextSetting = 0;
						break;
				
				}


				QualitySettings.antiAliasing = nextSetting;

				// The label is rebuilt from QualitySettings, not from nextSetting, so it shows
				// whatever value was actually applied.
				setButtonText ();
		}

}
