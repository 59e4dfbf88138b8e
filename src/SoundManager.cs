/*
 * Restores the static sound flag from the saved "soundOn" preference (default 1, meaning on) and
 * shows the matching sprite; soundSwitch flips flag, sprite and saved value together.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {
	public Sprite on, off;
	public static bool soundOn = true;
	// Use this for initialization
	void Start () {
		if (PlayerPrefs.GetInt ("soundOn", 1) == 1) {
			soundOn = true;
			GetComponent<Image>().sprite = on;
		} else {
			soundOn = false;
			GetComponent<Image>().sprite = off;
		}
	}

	public void soundSwitch() {
		if (soundOn == false) {
			GetComponent<Image>().sprite = on;
			soundOn = true;
			PlayerPrefs.SetInt("soundOn", 1);
			PlayerPrefs.Save();
		} else {
			GetComponent<Image>().sprite = off;
			soundOn = false;
			PlayerPrefs.SetInt("soundOn", 0);
			PlayerPrefs.Save();
		}
	}
}
