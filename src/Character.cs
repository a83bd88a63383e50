/*
 * Drives the player character: each frame it scores, steers toward the Controller's marker through
 * its rigidbody velocity, and adds the pull of every GravityObj that has entered its list. It also
 * tracks HP, damage with a short invincibility flicker, equipment bonuses, the end dialog, restart
 * and sharing of the score. GravityObj instances fill objList themselves, and Controller and
 * GameManager read isTransition and isPause to stop input and pausing. Awake needs controller,
 * tweet and charCollider assigned, and Start runs CalcEnchant once; calling it again would stack
 * the bonuses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
	/// <summary>
	/// The marker this character chases; Update steers toward its position and takes its speed
	/// limits from the marker's power.
	/// </summary>
	public Controller controller;

	/// <summary>
	/// Length in seconds of the blinking invincibility window that Damaging runs after a hit.
	/// </summary>
	int DamageTime = 3;
	public int HP = 45;
	/// <summary>
	/// True while play is halted for the title or the end dialog, so Update skips movement and
	/// scoring and Controller ignores clicks; Restart clears it.
	/// </summary>
	public bool isTransition = true;
	public BoxCollider charCollider;
	public UILabel HPLabel;
	public UILabel ScoaLabel;

	public AudioSource source;
	public GameObject body;
	public AudioSource seSource;
	public EMTransition GameOver;
	public ObjectController objCont;
	/// <summary>
	/// Set by DamageEvent and cleared when Damaging finishes, so further hits are ignored and
	/// gravity is not applied in between.
	/// </summary>
	private bool isDamaging = false;
	public bool isPause = false;
	private bool GameChanging = false;
	private int score = 0;

	/// <summary>
	/// Percent chance, rolled in DamageObj, that touching a damaging object destroys it instead of
	/// costing HP.
	/// </summary>
	public int DestroyRate;
	/// <summary>
	/// HP lost per hit. It starts at 15 and is lowered by DEFENCE gear and set bonuses, so 45 HP
	/// lasts three hits without gear.
	/// </summary>
	int DamageRate = 15;
	/// <summary>
	/// Percent chance that a hit is ignored as lucky, rolled in DamageEvent against 0–100.
	/// </summary>
	public int IgnoreRate = 0;

	int bonus_Hokuto = 0;
	int bonus_iroma = 0;

	/// <summary>
	/// GravityObj instances add and remove themselves here by distance, and LateUpdate applies the
	/// pull of each entry.
	/// </summary>
	public List<GravityObj> objList = new List<GravityObj>();

	public enum SE
	{
		DAMAGE,
		DESTROY,
		LUCKY,
		ITEM
	}

	public Notification notification;
	public Notification pointNotification;

	static float volume = 0.3f;

	public LineRenderer m_Line;

	Vector3 m_CalcPos;
	/// <summary>
	/// Counts active frames. It paces the score, the velocity line and the damage flicker, and
	/// Restart resets it to 0.
	/// </summary>
	int m_nCount = 0;

	/// <summary>
	/// Spawn positions of the character and the marker, captured in Awake so Restart can put both
	/// back.
	/// </summary>
	Vector3 firstPosVellaria;
	Vector3 firstPosKoro;

	public GameObject Dialog;
	public UILabel DialogScore;

	public WebPlayerTweetScript tweet;
	/// <summary>
	/// The untouched tweet text with its {X0} placeholder, kept so that every Tweet call can fill
	/// in a fresh score.
	/// </summary>
	string tweetText;

	public static Character instance;
	
	void Awake ()
	{
		instance = this;
		firstPosVellaria = transform.position;
		firstPosKoro = controller.transform.position;
		tweetText = tweet.text;
		// Stops the physics engine from making contacts between the character and the marker it
		// keeps moving onto.
		Physics.IgnoreCollision(charCollider, controller.collider);
	}

	void Start()
	{
		if (GameManager.instance.VolumeSlider)
		{
			GameManager.instance.VolumeSlider.value = PlayerParam.instance.Volume;
		}
		HPLabel.text = "HP:" + HP;
		
		CalcEnchant();
	}

	void Update ()
	{
		if (isTransition || isPause)
		{
			return;
		}

		objCont.Run();

		m_nCount++;
		// One point every 10 frames; at the 60 fps target set by GameManager this is six points a
		// second.
		if (m_nCount % 10 == 0) {
			score++;
			ScoaLabel.text = "SCORE : " + score;
		}

		m_CalcPos = controller.transform.localPosition - transform.localPosition;
		m_CalcPos.z = 0;
		// Within 1.5 units on the XY plane the character stops, so it does not jitter around the
		// marker.
		if (m_CalcPos.magnitude < 1.5f) {
			rigidbody.velocity = Vector3.zero;
			
			return;
		}
		// With the default power of 18 the speed stays between 3.6 and 54. At a distance of 5 it
		// is 3.6 + 15 = 18.6.
		float speed = Mathf.Clamp((controller.power / 5) + (m_CalcPos.magnitude * 3), controller.power / 5, controller.power * 3);
		m_CalcPos.Normalize();
		rigidbody.velocity = m_CalcPos * speed;
	}

	void LateUpdate ()
	{
		// Keeps the character inside the vertical band of ±6.5, the same limit Controller uses for
		// the marker.
		if (Mathf.Abs(transform.localPosition.y) >= 6.5f) {
			m_CalcPos = transform.localPosition;
			m_CalcPos.y = transform.localPosition.y > 0 ? 6.5f : -6.5f;
			transform.localPosition = m_CalcPos;
		}

		if (isDamaging) {
			// While damaged, the velocity line collapses to the origin and the gravity pull is
			// skipped.
			m_Line.SetPosition(1, Vector3.zero);
			return;
		}
		
		foreach(GravityObj obj in objList) {
			m_CalcPos = obj.transform.localPosition;
			// Only objects inside their own radius pull. AddVelocity fades the pull toward zero as
			// the distance grows.
			if ((m_CalcPos - transform.localPosition).magnitude < obj.radius) {
				AddVelocity(m_CalcPos, obj.power);
			}
		}

		if (m_nCount % 10 == 0) {
			// The line's second point shows the current velocity, updated every 10 frames.
			m_Line.SetPosition(1, rigidbody.velocity);
		}
	}

	/// <summary>
	/// Adds this run's score to the saved points, then resets score, HP, spawned objects and both
	/// positions, so a new run starts from the spawn state.
	/// </summary>
	public void Restart()
	{
		PlayerParam.instance.Point += score;
		PlayerParam.instance.SaveParam();
		score = 0;
		m_nCount = 0;
		HP = 45;
		HPLabel.text = "HP:" + HP;
		objCont.Reset();
		transform.position = firstPosVellaria;
		controller.StopMove();
		controller.transform.position = firstPosKoro;
		Dialog.gameObject.SetActive(false);
		
		isTransition = false;
		isDamaging = false;
		// Stopping by name only works because DamageEvent starts Damaging by name too.
		StopCoroutine("Damaging");
		charCollider.enabled = true;
		body.SetActive(true);
	}

	/// <summary>
	/// Applies the equipped items' DEFENCE, LUCK and DESTROY powers, counts set pieces across the
	/// four slots, then applies the set bonuses. The changes are additive, so each call stacks on
	/// the last.
	/// </summary>
	public void CalcEnchant()
	{
		DamageRate -= (int)PlayerParam.instance.CheckItemParam(PlayerParam.PowerType.DEFENCE);
		IgnoreRate += (int)PlayerParam.instance.CheckItemParam(PlayerParam.PowerType.LUCK);
		controller.speed += controller.speed * (PlayerParam.instance.CheckItemParam(PlayerParam.PowerType.DEFENCE)/100);
		DestroyRate += (int)PlayerParam.instance.CheckItemParam(PlayerParam.PowerType.DESTROY);
		
		foreach (string part in new string[] { PlayerParam.instance.EBody, PlayerParam.instance.EHead, PlayerParam.instance.EShoulder, PlayerParam.instance.EFace }) {
			// An empty slot has no set id.
			if (part != string.Empty) {
				BonusCount(part);
			}
		}
		HokutoBonus();
		IromaBonus();
	}

	void HokutoBonus()
	{
		switch (bonus_Hokuto)
		{
			case 3:
				DamageRate -= 3;
				// Integer math truncates: a DestroyRate of 20 becomes 25 here, and with two pieces
				// 10 becomes 11 but 5 stays 5.
				DestroyRate = DestroyRate * 125  / 100;
				break;
			case 2:
				DamageRate --;
				DestroyRate = DestroyRate * 110  / 100;
				break;
			default:
				return;
		}
		
		notification.SetText("装備ボーナス発生！", Color.red);
	}
	
	void IromaBonus()
	{
		switch (bonus_iroma)
		{
			case 2:
				Debug.Log("IromaBonus!!");
				IgnoreRate += 33;
				break;
			default:
				return;
		}
		
		notification.SetText("装備ボーナス発生！", Color.red);
	}
	
	void BonusCount (string name)
	{
		// The set id is the first two characters of the item name, for example "08" from a name
		// starting "08_", so every name passed in needs at least two characters.
		string id = name.Substring(0, 2);
		if (GameManager.instance.isHokuto(id))
		{
			bonus_Hokuto++;
		}
		else if (GameManager.instance.isIroma(id))
		{
			bonus_iroma++;
		}
	}
	
	public void ShopMenu()
	{
		GameManager.instance.SaveVolume();
		Application.LoadLevel(2);
	}

	public void GoResult()
	{
		PlayerParam.instance.Point += score;
		PlayerParam.instance.SaveParam();
		Application.LoadLevel(Application.loadedLevel);
	}

	public void Tweet()
	{
		// Works from the copy taken in Awake, so the placeholder is still there on later calls.
		tweet.text = tweetText.Replace("{X0}", "" + score);
		tweet.text += " #GravityVellaria ";
		tweet.ShareTweet();
	}

	public void OpenFigyua()
	{
		Application.OpenURL("http://store.example/item/1/");
	}

	void AddVelocity(Vector3 objPos, float power)
	{
		Vector3 power_vec = objPos - transform.localPosition;
		power_vec.z = 0f;
		// Pull strength falls off linearly with distance. With power 8, an object 3 units away
		// adds 5 toward itself, and from 8 units on it adds nothing.
		float power_f = Mathf.Clamp(power - power_vec.magnitude, 0f, power);
		power_vec.Normalize();
		rigidbody.velocity +=  power_vec * power_f;
	}

	public void GameEnd()
	{
		// Guards against playing the game-over transition twice.
		if (GameChanging) {
			return;
		}
		GameChanging = true;
		GameOver.gameObject.SetActive(true);
		GameOver.SetFlipCurve();
		GameOver.Play();
	}

	public void GetItem()
	{
		HP ++;
		HPLabel.text = "HP:" + HP;
		score += 10;
		pointNotification.SetText("10ポイント!", Color.yellow);
		PlaySE((int)SE.ITEM);
	}

	public void DamageEvent()
	{
		
		if (isDamaging) {
			return;
		}

		// For example, an IgnoreRate of 33 makes about one hit in three a lucky miss, with no HP
		// lost and no invincibility started.
		if (IgnoreRate > Random.Range(0f, 100f)) {
			Debug.Log("Lucky!");
			notification.SetText("Lucky!!", Color.yellow);
			PlaySE((int)SE.LUCKY);
			return;
		}
		HP -= DamageRate;

		// HP is clamped at 0 and the end dialog is started, but the hit still shows its feedback
		// and starts the flicker below.
		if (HP <= 0) {
			HP = 0;
			StartCoroutine(OpenEndDialog());
		}

		HPLabel.text = "HP:" + HP;
		notification.SetText("いたっ!!", Color.white);
		isDamaging = true;
		PlaySE((int)SE.DAMAGE);
		// Started by name so that Restart can stop it with StopCoroutine("Damaging").
		StartCoroutine("Damaging");
	}

	IEnumerator OpenEndDialog()
	{
		// Setting isTransition freezes Update and Controller input while the dialog opens. The
		// score goes into the Score singleton, which Result reads later.
		isTransition = true;
		Score scoreClass = Score.GetScoreClass();
		scoreClass.GameScore = score;
		if (PlayerParam.instance.HiScore < score) {
			PlayerParam.instance.HiScore = score;
		}
		charCollider.enabled = false;
		// The wait uses scaled time, so it does not advance while the game is paused.
		yield return new WaitForSeconds(1f);
		Dialog.gameObject.SetActive(true);
		DialogScore.text = "スコア：" + score.ToString();
	}

	public void PlaySE(int index)
	{
		seSource.clip = GameManager.instance.clip[index];
		seSource.Play();
	}

	IEnumerator Damaging()
	{
		float time = Time.time;
		while(Time.time - time < DamageTime) {
			// m_nCount advances once per frame, so the body toggles visibility every 10 frames,
			// for DamageTime seconds, and then shows again.
			if (m_nCount % 10 == 0) {
				body.SetActive(!body.activeInHierarchy);
			}
			yield return 0;
		}
		isDamaging = false;
		body.SetActive(true);		
	}
}
