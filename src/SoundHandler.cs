/*
 * Keeps the sound and music switches in static flags used by other code, loads them from
 * PlayerPrefs on enable, shows them on the two named toggles and mutes the main camera's audio
 * source; setSounds and setMusic save toggle changes back.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;


public class SoundHandler : MonoBehaviour {

	// переключатель "компонент - главное меню"
	public bool isMenu;

	private Toggle MusicToggle;
	private Toggle SoundsToggle;
	private AudioSource musicSource;

	public static bool enableSounds;
	public static bool enableMusic;
	public static bool enableClicks;

	private string ENABLE_SOUNDS = "enableSounds";
	private string ENABLE_MUSIC = "enableMusic";

	void Awake()
	{
		MusicToggle = GameObject.Find ("MusicToggle").GetComponent<Toggle> ();
		SoundsToggle = GameObject.Find ("SoundsToggle").GetComponent<Toggle> ();

	}

	void OnEnable (){
		musicSource = GameObject.Find ("Main Camera").GetComponent<AudioSource> ();




		// ставим значения из префов
		enableSounds = PlayerPrefs.GetInt(ENABLE_SOUNDS, 1) > 0 ? true : false;
		// A missing key reads as 1, so both settings default to on.
		enableMusic = PlayerPrefs.GetInt(ENABLE_MUSIC, 1) > 0 ? true : false;

			if (MusicToggle!=null) {
				MusicToggle.isOn = enableMusic;
			}

			if (SoundsToggle!=null) {
				SoundsToggle.isOn = enableSounds;
			}

		// Clicks copy the saved sound setting before the menu override below, so clicks in the
		// menu still follow it.
		enableClicks = enableSounds;

		musicSource.mute = !enableMusic;

		if (isMenu) {
			// а отсюда клики не работают - разные тригерились
			enableSounds = false;
		}

	}

	public void setSounds() {

		if (SoundsToggle.isOn == true) {
			enableSounds = true;
		} else {
			enableSounds = false;
		}

		// на всякий случай
		enableClicks = enableSounds;

		// The saved value is the toggle state; the menu override only changes the static flag
		// afterward.
		PlayerPrefs.SetInt (ENABLE_SOUNDS, enableSounds ? 1 : 0);
		if (isMenu) {
			enableSounds = false;
		}
	}

	public void setMusic() {

		if (MusicToggle.isOn == true) {
			enableMusic = true;
		} else {
			enableMusic = false;
		}
		PlayerPrefs.SetInt (ENABLE_MUSIC, enableMusic ? 1 : 0);
		musicSource.mute = !enableMusic;
	}
}
