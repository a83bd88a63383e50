/*
 * Scene-level singleton that sets the frame rate, pauses and resumes the game, starts play from
 * the title, keeps the volume in step with PlayerParam, and holds the set-id tables used for
 * equipment bonuses.
 */
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour {

	[SerializeField]
	private UISlider m_VolumeSlider;
	public GameObject titleRoot;
	public AudioClip[] clip;
	public EMTransition titleIn;
	public Parameter Param;
	public UISprite sprite;
	bool isPause = false;
	public GameObject PauseLabel;

	public float Volume;

	public static GameManager instance;
	public Character charcter;

	public UISlider VolumeSlider
	{
		get { return m_VolumeSlider; }
	}

	
	void Awake()
	{
		// The first instance wins, and later copies destroy their own GameObject.
		if (instance != null) {
			Destroy(gameObject);
			return;
		}

		// With vSync off, the 60 fps target holds, and Character's per-frame scoring relies on it.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;

		this.Param = new Parameter();
		instance = this;
	}

	void Start()
	{
	}

	public void SetPause()
	{
		if (charcter.isTransition) {
			return;
		}
		// Pausing zeroes time scale and audio. Resuming restores the saved Volume, not the slider
		// value, and pauses are ignored during a transition.
		isPause = !isPause;
		PauseLabel.SetActive(isPause);
		if (isPause) {
			Time.timeScale = 0f;
			sprite.spriteName = "Buttons_Next";
			charcter.isPause = true;
			AudioListener.volume = 0f;
		}
		else {
			AudioListener.volume = Volume;
			charcter.isPause = false;
			sprite.spriteName = "Buttons_Pause";
			Time.timeScale = 1;
		}
	}

	public void TransitionIn()
	{
		PlayerParam.instance.SetEquip();
		AudioListener.volume = m_VolumeSlider.value;
		SaveVolume();
		Time.timeScale = 1;
		titleIn.Play();
		Destroy (titleRoot);
	}

	public void SaveVolume()
	{
		Volume = m_VolumeSlider.value;
		// Writes to disk only when the slider value has actually changed.
		if (PlayerParam.instance.Volume != Volume) {		
			PlayerParam.instance.Volume = Volume;
			PlayerParam.instance.SaveParam();
		}
	}

	public bool isHokuto (string id)
	{
		// Item ids are the first two characters of an item name, as BonusCount extracts them.
		return IsAny(id, "08", "09", "12");
	}

	public bool isIroma (string id)
	{
		return IsAny(id, "02", "04");
	}

	public bool IsAny(string key, params string[] values)
	{	return values.Any(c => c == key);
	}
}
