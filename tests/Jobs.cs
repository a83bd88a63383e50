/*
 * Drives the game with the same command strings the host reads, then checks results through
 * labels, the game's singleton instances, printed output and saved files. Tests must run one at a
 * time, because the scene list, coroutines, Time, Input and the button table all live in static
 * fields that no test resets. Time.time, for example, keeps growing from one test to the next.
 * Each test starts from a fresh Boot in a fresh working folder, so saved preferences begin empty
 * and the defaults load. The game's JSON still comes from the build folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test boots the game as the host does, with its saves in a new temporary folder, and plays it
// through the host's commands. The jobs are those of DESIGN.md.
public class Jobs
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test searches only what it printed itself.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	public Jobs()
	{
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		Console.SetOut(output);
		Reboot();
	}

	static Character Chr { get { return Character.instance; } }
	static PlayerParam Player { get { return PlayerParam.instance; } }

	// A new run of the program: the kept PlayerParam goes with the old one.
	static void Reboot()
	{
		foreach (PlayerParam p in Object.FindObjectsOfType<PlayerParam>()) {
			Object.Destroy(p.gameObject);
		}
		// Boot builds a new level table, so a test that replaces an entry in it changes only its
		// own run.
		Program.Boot();
	}

	static void Run(params string[] commands)
	{
		foreach (string command in commands) {
			Program.Run(command);
		}
	}

	static UILabel Label(string name)
	{
		// Throws when no active label has the name; inactive labels are never found.
		return Object.FindObjectsOfType<UILabel>().First(l => l.name == name);
	}

	static bool Worn(string part)
	{
		// Counts only active parts, and throws when no active model is in the scene.
		return GameObject.Find("vellaria_kangaeru").transform.GetComponentsInChildren<Transform>().Any(t => t.name == part);
	}

	static void Near(Vector3 expected, Vector3 actual, float within)
	{
		Assert.True((expected - actual).magnitude <= within, actual + " is not within " + within + " of " + expected);
	}

	// Puts a new fruit or rice ball on the character for one frame.
	static GameObject Touch(string prefab)
	{
		// A clone of the registered prefab, awoken on creation. The name drops the "(Clone)"
		// suffix. The position is set after parenting so that it is a world position.
		GameObject obj = Object.Instantiate(Resources.Load(prefab)) as GameObject;
		obj.name = prefab;
		obj.transform.parent = ObjectController.instance.transform;
		obj.transform.position = Chr.transform.position;
		// In that frame, Physics.Step sees the new overlap with the character. Because the
		// prefab's box is a trigger, it sends OnTriggerEnter to both sides.
		Run("wait 1");
		return obj;
	}

	// Plays a short game (score 3) and ends it with a hit at 1 HP; the end dialog is then open.
	static void EndGame()
	{
		// The score is 3 by the end of these frames, one point every ten frames. The hit at 1 HP
		// then ends the game, and 61 frames are enough for the dialog to open, as
		// HitCostsHpBlinksAndEndsAtZero also finds.
		Run("press start", "tap 960 360", "wait 30");
		Chr.HP = 1;
		Touch("mikan");
		Run("wait 61");
		Assert.Equal("スコア：3", Chr.DialogScore.text);
	}

	static void Wear(string body, string head, string shoulder, string face)
	{
		Player.EBody = body;
		Player.EHead = head;
		Player.EShoulder = shoulder;
		Player.EFace = face;
		// Equipment set in PlayerParam takes effect only when level 1 is rebuilt and play starts.
		Run("load 1", "press start");
	}

	// HP after one hit that neither luck nor destroy power can turn aside.
	static int HpAfterPlainHit()
	{
		Chr.IgnoreRate = 0;
		Chr.DestroyRate = 0;
		// With nothing worn, a mikan takes HP from 45 to 30, a loss of 15. The other tests compare
		// against that.
		Touch("mikan");
		return Chr.HP;
	}

	[Fact]
	public void BootLoadsDefaultsAndShowsTitle()
	{
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(600, Player.Point);
		Assert.Equal("00_normal", Player.EBody);
		Assert.True(Player.BoughtItem[0]);
		Assert.Equal("0", Label("hiscore").text);
		Assert.Equal(0.3f, GameManager.instance.VolumeSlider.value);
		Assert.Equal(13, Parameter.instance.itemParameter.ItemParameterList.Length);
	}

	[Fact]
	public void StartWearsPartsAndBeginsPlay()
	{
		Run("press start");
		Assert.True(Worn("00_normal"));
		Assert.Null(GameObject.Find("title"));
		Assert.Equal(0.3f, AudioListener.volume);
		Assert.Equal("HP:45", Label("HP").text);
		Assert.False(Chr.isTransition);
	}

	[Fact]
	public void TapShowsEffectAndMovesGuideWithinBand()
	{
		Run("press start", "tap 960 360");
		GameObject effect = Chr.controller.particle.gameObject;
		// Worked example: screen (960, 360) through the main camera at (0, 0) with size 9 gives x
		// = (960·2/1280 − 1)·16 = 8 and y = (360·2/720 − 1)·9 = 0.
		Near(new Vector3(8, 0, 0), effect.transform.position, 0.01f);
		// The tap at (640, 700) maps to world (0, 8.5), above the band the guide is expected to
		// stop in.
		Run("wait 10", "tap 640 700", "wait 60");
		Assert.False(effect.activeSelf);
		Vector3 guide = Chr.controller.transform.position;
		Assert.InRange(guide.y, 5f, 6.4f);
		Near(new Vector3(0, 6.5f, 0), guide, 1.3f);
	}

	[Fact]
	public void CharacterChasesGuideAndStops()
	{
		Run("press start", "tap 960 360", "wait 8");
		float speed = Chr.rigidbody.velocity.magnitude;
		Assert.InRange(speed, 18f / 5, 18f * 3);
		Assert.Equal(Chr.rigidbody.velocity, Chr.m_Line.positions[1]);
		Run("wait 70");
		Assert.Equal(Vector3.zero, Chr.rigidbody.velocity);
		Assert.InRange((Chr.controller.transform.position - Chr.transform.position).magnitude, 1f, 1.5f);
	}

	[Fact]
	public void ScoreRisesEveryTenFrames()
	{
		Run("press start", "wait 29");
		Assert.Equal("SCORE : 3", Label("score").text);
	}

	[Fact]
	public void SpawnsReusePoolDriftAndReturn()
	{
		Run("press start", "wait 99");
		CommonObject fruit = Object.FindObjectsOfType<GravityObj>().Single().GetComponent<CommonObject>();
		// After 100 frames one fruit is out, and it is the first object in its pool.
		Assert.Same(ObjectController.instance.PoolList[fruit.name][0], fruit.gameObject);
		Assert.InRange(fruit.transform.position.x, 18f, 32f);
		Assert.InRange(fruit.transform.position.y, -7f, 7f);
		Assert.Single(Object.FindObjectsOfType<ItemObject>());
		float x = fruit.transform.position.x;
		System.Collections.Generic.List<GameObject> pool = ObjectController.instance.PoolList[fruit.name];
		int pooled = pool.Count;
		Run("wait 60");
		// 60 frames is one second at the stub's 1/60 deltaTime, so this checks a drift of 5 to 9
		// units a second.
		Assert.InRange(x - fruit.transform.position.x, 5f, 9f);
		// Placed just to the right of local x -25. One more frame is expected to deactivate it and
		// append it to the end of its pool.
		fruit.transform.localPosition = new Vector3(-24.99f, 0, 0);
		Run("wait 1");
		Assert.False(fruit.gameObject.activeSelf);
		Assert.Equal(pooled + 1, pool.Count);
		Assert.Same(fruit.gameObject, pool.Last());
	}

	[Fact]
	public void FruitInRadiusPullsCharacter()
	{
		Run("press start");
		GameObject fruit = ObjectController.instance.PoolList["suika"][0];
		fruit.SetActive(true);
		// 5 units above the character counts as inside the suika's radius. 20 units along x,
		// below, counts as outside.
		fruit.transform.position = Chr.transform.position + new Vector3(0, 5, 0);
		Run("wait 1");
		Assert.Contains(fruit.GetComponent<GravityObj>(), Chr.objList);
		Assert.True(Chr.rigidbody.velocity.y > 0);
		fruit.transform.position = new Vector3(20, 0, 0);
		Run("wait 1");
		Assert.Empty(Chr.objList);
	}

	[Fact]
	public void HitCostsHpBlinksAndEndsAtZero()
	{
		Run("press start");
		Touch("mikan");
		Assert.Equal("HP:30", Label("HP").text);
		Assert.Equal("いたっ!!", Chr.notification.label.text);
		Run("wait 10");
		Assert.False(Chr.body.activeSelf);
		// A second hit during the blink is expected to cost nothing.
		Touch("kabotya");
		Assert.Equal(30, Chr.HP);
		Run("wait 180");
		Assert.True(Chr.body.activeSelf);
		// 15 HP and a suika leave exactly 0, which starts the game-over path.
		Chr.HP = 15;
		Touch("suika");
		Assert.Equal(0, Chr.HP);
		Run("wait 59");
		Assert.False(Chr.Dialog.activeSelf);
		Run("wait 2");
		Assert.True(Chr.Dialog.activeSelf);
		Assert.Equal(Score.instance.GameScore, Player.HiScore);
	}

	[Fact]
	public void DestroyAndIgnoreRatesSpareTheCharacter()
	{
		Run("press start");
		Chr.DestroyRate = 100;
		Assert.False(Touch("mikan").activeSelf);
		Assert.Equal("ヒャッハー！　破壊だ！", Chr.notification.label.text);
		Chr.DestroyRate = 0;
		Chr.IgnoreRate = 100;
		Touch("kabotya");
		Assert.Equal("Lucky!!", Chr.notification.label.text);
		Assert.Equal(45, Chr.HP);
	}

	[Fact]
	public void RiceBallHealsAndScores()
	{
		Run("press start");
		Assert.False(Touch("onigiri").activeSelf);
		// A rice ball adds 1 HP (45 to 46) and 10 points. Eight frames later the score reads 11:
		// the ten points plus one ten-frame step.
		Assert.Equal("HP:46", Label("HP").text);
		Assert.Equal("10ポイント!", Chr.pointNotification.label.text);
		Run("wait 8");
		Assert.Equal("SCORE : 11", Label("score").text);
	}

	[Fact]
	public void PauseFreezesAndMutesThenResumes()
	{
		Run("press start", "tap 960 360", "press pause");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("Buttons_Next", GameManager.instance.sprite.spriteName);
		Assert.True(GameManager.instance.PauseLabel.activeSelf);
		Vector3 guide = Chr.controller.transform.position;
		Run("wait 30");
		Assert.Equal(guide, Chr.controller.transform.position);
		Assert.Equal("SCORE : 0", Label("score").text);
		Run("press pause", "wait 30");
		Assert.Equal(0.3f, AudioListener.volume);
		Assert.Equal("Buttons_Pause", GameManager.instance.sprite.spriteName);
		Assert.Equal("SCORE : 3", Label("score").text);
	}

	[Fact]
	public void PauseAndTapsIgnoredDuringTransitionAndInCorner()
	{
		// Before start is pressed, the pause press leaves timeScale at 1 and the tap shows no
		// effect.
		Run("press pause", "tap 960 360");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GameManager.instance.PauseLabel.activeSelf);
		Assert.False(Chr.controller.particle.gameObject.activeSelf);
		// A tap at (1270, 715), in the top-right corner, neither shows the effect nor moves the
		// guide from (-5, 0).
		Run("press start", "tap 1270 715", "wait 30");
		Assert.False(Chr.controller.particle.gameObject.activeSelf);
		Near(new Vector3(-5, 0, 0), Chr.controller.transform.position, 0.01f);
	}

	[Fact]
	public void VolumeIsSavedOnlyWhenChanged()
	{
		Run("press shop");
		Assert.False(File.Exists("PlayerParam.prefs"));
		Run("press back", "volume 0.7", "press shop");
		Assert.Contains("\"Volume\":0.7", File.ReadAllText("PlayerParam.prefs"));
	}

	[Fact]
	public void RetryBanksScoreAndRestarts()
	{
		EndGame();
		Run("press retry");
		Assert.Equal(603, Player.Point);
		Assert.Equal("HP:45", Label("HP").text);
		Assert.False(Chr.Dialog.activeSelf);
		Near(new Vector3(-5, 0, 0), Chr.controller.transform.position, 0.01f);
		Near(new Vector3(-8, 0, 0), Chr.transform.position, 1f);
	}

	[Fact]
	public void TitleBanksScoreAndReloads()
	{
		EndGame();
		Run("press title", "wait 1");
		Assert.Equal(603, Player.Point);
		Assert.Equal("3", Label("hiscore").text);
		Assert.NotNull(GameObject.Find("title"));
	}

	[Fact]
	public void DialogShopOpensShop()
	{
		EndGame();
		Run("press shop");
		Assert.True(Chr.GameOver.flipCurve);
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void DialogTweetsScoreAndOpensStore()
	{
		EndGame();
		Run("press tweet", "press store");
		Assert.Contains("tweet?text=My%20score%3A%203%20%23GravityVellaria", output.ToString());
		Assert.Contains("[open http://store.example/item/1/]", output.ToString());
		// A second game tweets its own score under one hashtag.
		Run("press retry");
		Chr.HP = 1;
		Touch("mikan");
		Run("wait 61", "press tweet");
		// The second game scores 0. The trailing bracket closes the line OpenURL prints, so the
		// hashtag must end the text and appear only once.
		Assert.Contains("text=My%20score%3A%200%20%23GravityVellaria%20]", output.ToString());
	}

	[Fact]
	public void ShopBuysWearsAndGoesBack()
	{
		Run("press shop", "press 03_glasses");
		Assert.Equal("メガネ", Label("name").text);
		Assert.Equal("装備箇所: 顔  指揮力 : 5", Label("slot").text);
		Assert.Equal("200ポイント", Label("price").text);
		Assert.Equal("このアイテムを買いますか？", Label("prompt").text);
		Run("press OK");
		Assert.Equal("装備しますか？", Label("prompt").text);
		Assert.Equal("所持ポイント:400", Label("points").text);
		Run("press OK");
		Assert.True(Worn("03_glasses"));
		Assert.Equal("メガネ\nを装備しました", Label("notification").text);
		Assert.Equal("指揮力 :5", Label("lead").text);
		Run("press 07_armor", "press Cancel");
		Assert.Null(GameObject.Find("ShopDialog"));
		// An opening keeps no cancel handler of an earlier one, and may have none.
		Run("press 07_armor");
		// The dialog is reopened with a handler that does nothing. Cancel then leaves the dialog
		// in place, so no handler from the previous opening runs.
		Object.FindObjectsOfType<ShopDialog>().Single().Create("06_mask", (index, name) => { });
		Run("press Cancel");
		Assert.NotNull(GameObject.Find("ShopDialog"));
		Run("press back");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("\"EFace\":\"03_glasses\"", File.ReadAllText("PlayerParam.prefs"));
	}

	[Fact]
	public void BuyingNeedsThePriceExactly()
	{
		Player.Point = 99;
		// 99 points are one short of the mask's price of 100; exactly 100 buys it and leaves 0.
		Run("press shop", "press 06_mask", "press OK");
		Assert.Equal("ポイントが足りません", Label("notification").text);
		Assert.False(Player.BoughtItem[6]);
		Player.Point = 100;
		Run("press OK");
		Assert.True(Player.BoughtItem[6]);
		Assert.Equal(0, Player.Point);
	}

	[Fact]
	public void WearingReplacesSlotAndSamePartRemoves()
	{
		Run("press shop", "press 01_maid", "press OK", "press OK");
		Assert.Equal("01_maid", Player.EBody);
		Assert.False(Worn("00_normal"));
		Assert.True(Worn("01_maid"));
		Run("press 01_maid");
		Assert.Equal("装備を外しますか？", Label("prompt").text);
		Run("press OK");
		Assert.Equal("メイド服\nを外しました", Label("notification").text);
		Assert.Equal(string.Empty, Player.EBody);
		Assert.False(Worn("01_maid"));
	}

	[Fact]
	public void EquipmentPowersApplyInPlay()
	{
		Wear("07_armor", "11_crown", "12_hokutoshoulder", "06_mask");
		Assert.Equal(20, Chr.IgnoreRate);
		Assert.Equal(5, Chr.DestroyRate);
		Assert.Equal(28f, Chr.controller.speed, 3);
		Assert.Equal(42, HpAfterPlainHit());
	}

	[Theory]
	[InlineData("08_hokutobody", "09_hokutohelm", "12_hokutoshoulder", 25, 0, 33)]
	[InlineData("08_hokutobody", "09_hokutohelm", "", 16, 0, 31)]
	[InlineData("", "02_iromahat", "04_iromacape", 0, 53, 30)]
	public void SetBonuses(string body, string head, string shoulder, int destroyRate, int ignoreRate, int hpAfterHit)
	{
		// Each row gives the parts to wear, then the destroy rate, the ignore rate and the HP left
		// after a plain hit from 45.
		Wear(body, head, shoulder, "");
		Assert.Equal("装備ボーナス発生！", Chr.notification.label.text);
		Assert.Equal(destroyRate, Chr.DestroyRate);
		Assert.Equal(ignoreRate, Chr.IgnoreRate);
		Assert.Equal(hpAfterHit, HpAfterPlainHit());
	}

	[Fact]
	public void SavedStateSurvivesToNextRun()
	{
		EndGame();
		// Points are banked only by retry, title or result. After the reboot the high score is 3,
		// but points are still 600.
		Application.Broadcast("OnApplicationPause", true);
		Reboot();
		Assert.Equal("3", Label("hiscore").text);
		Assert.Equal(600, Player.Point);
		Assert.Equal("00_normal", Player.EBody);
	}

	[Fact]
	public void ResultBanksTweetsAndResets()
	{
		EndGame();
		Run("load 3");
		Assert.Equal("SCORE : 3", Label("score").text);
		Assert.Equal(603, Player.Point);
		Run("press tweet");
		Assert.Contains("tweet?text=My%20score%3A%203", output.ToString());
		Run("press reset");
		Assert.Equal(0, Score.instance.GameScore);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void NotificationRisesFadesAndHides()
	{
		Chr.notification.SetText("test", Color.red);
		Run("wait 50");
		// After 50 frames the label has risen 50 and is half faded; by 101 frames the notice is
		// hidden.
		Assert.Equal(50f, Chr.notification.label.transform.localPosition.y);
		Assert.Equal(0.5f, Chr.notification.label.alpha, 2);
		Run("wait 51");
		Assert.False(Chr.notification.gameObject.activeSelf);
	}

	[Fact]
	public void ShopPreviewFollowsAnchors()
	{
		Run("press shop", "wait 1");
		UIViewport preview = Object.FindObjectsOfType<UIViewport>().Single();
		// The preview's anchor corners sit a quarter of the screen in from each edge, so its
		// viewport is the middle half.
		Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), preview.camera.rect);
		Assert.Equal(0.5f, preview.camera.orthographicSize);
	}

	[Fact]
	public void DestroyerDestroysWhatCollides()
	{
		// A bare wall with a Destroyer and a box with a rigidbody. Both are unit boxes at the
		// origin, so they overlap on the first frame.
		Application.levels[3] = () => {
			new GameObject("wall").AddComponent<BoxCollider>().gameObject.AddComponent<Destroyer>();
			new GameObject("box").AddComponent<Rigidbody>().gameObject.AddComponent<BoxCollider>();
		};
		Run("load 3");
		// Neither box is a trigger, so the overlap is reported as OnCollisionEnter. The box is
		// expected to be gone and the wall kept.
		Assert.Null(GameObject.Find("box"));
		Assert.NotNull(GameObject.Find("wall"));
	}

	[Fact]
	public void ItemTablesLoadAndBadNamesGiveNothing()
	{
		ItemStatusChild[] table = new ParamController().itemStatus.itemChild;
		Assert.Equal(13, table.Length);
		Assert.Equal(Parameter.instance.itemParam(12).Name, table[12].Name);
		Assert.Null(Parameter.instance.itemParam("xx_bad"));
		Assert.Contains("xx_badis not parsed", output.ToString());
	}
}
