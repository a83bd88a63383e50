// The host: does Unity's part. It builds each level's objects as the scenes would hold them, registers
// the prefabs, runs frames and reads commands on stdin. No game rule lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Each level method stands in for one scene. It makes the objects and components by hand and sets
/// private fields by reflection. Its index in the levels table is the level number that Load and
/// LoadLevel use.
/// </summary>
public static class Program
{
	// The items' object names, indexed as in ItemParameter.json.
	static readonly string[] Items = { "00_normal", "01_maid", "02_iromahat", "03_glasses", "04_iromacape",
		"05_nekomimi", "06_mask", "07_armor", "08_hokutobody", "09_hokutohelm", "10_wings", "11_crown", "12_hokutoshoulder" };

	/// <summary>
	/// Every pressable object, paired with its action. Keys are never removed, so buttons from
	/// earlier levels stay here after they are destroyed. They then compare equal to null through
	/// Unity's ==, and Run skips them. Level 1 has two "shop" buttons and two "tweet" buttons, so
	/// press takes the first one that is active.
	/// </summary>
	static Dictionary<GameObject, Action<GameObject>> buttons = new Dictionary<GameObject, Action<GameObject>>();

	public static void Main()
	{
		Boot();
		string line;
		while ((line = Console.ReadLine()) != null) {
			Run(line);
		}
		// At the end of input, every live script that has started gets OnApplicationPause(true),
		// as it would when an app is sent to the background.
		Application.Broadcast("OnApplicationPause", true);
	}

	// Loads level 0, which goes on to level 1.
	public static void Boot()
	{
		Application.levels = new Action[] { Level0, Level1, Level2, Level3 };
		for (int i = 0; i < 3; i++) {
			GameObject fruit = Prefab(new[] { "mikan", "kabotya", "suika" }[i], i + 1);
			fruit.AddComponent<GravityObj>();
			fruit.AddComponent<DamageObj>();
			fruit.AddComponent<RotateObject>();
		}
		Prefab("onigiri", 1).AddComponent<ItemObject>();
		// The first frame starts level 0's scripts. A LoadLevel asked for during that frame is
		// carried out at its end. The second frame then gives the new level's scripts their Start.
		Application.Load(0);
		Application.Frame();
		Application.Frame();
	}

	public static void Run(string line)
	{
		// Empty words are dropped, so an empty line has no first word and falls through to the
		// help text. A missing or unparsable argument throws, which ends the loop in Main.
		string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (word.FirstOrDefault()) {
			case "tap":
				// Exactly one frame sees the press, because Frame clears it at its end.
				Input.Tap(float.Parse(word[1]), float.Parse(word[2]));
				Application.Frame();
				break;
			case "wait":
				for (int i = int.Parse(word[1]); i > 0; i--) {
					Application.Frame();
				}
				break;
			case "press":
				GameObject button = buttons.Keys.FirstOrDefault(b => b != null && b.activeInHierarchy && b.name == word[1]);
				if (button == null) {
					Console.WriteLine("no button " + word[1]);
					return;
				}
				buttons[button](button);
				Application.Frame();
				break;
			case "volume":
				// This sets every active slider but runs no frame, so scripts see the value only
				// on the next command that runs one.
				foreach (UISlider slider in Object.FindObjectsOfType<UISlider>()) {
					slider.value = float.Parse(word[1]);
				}
				break;
			case "load":
				Application.Load(int.Parse(word[1]));
				Application.Frame();
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("commands: tap X Y, wait N, press NAME, volume V, load N, show");
				break;
		}
	}

	/// <summary>
	/// Only active objects are listed, because FindObjectsOfType, Find and GetComponentsInChildren
	/// all skip inactive ones. An item part therefore shows as worn only while it is active.
	/// </summary>
	static void Show()
	{
		Console.WriteLine("level " + Application.loadedLevel);
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>()) {
			Console.WriteLine("  " + label.name + ": " + label.text.Replace("\n", " "));
		}
		GameObject model = GameObject.Find("vellaria_kangaeru");
		if (model) {
			// Intersect also drops repeats, so a shoulder item, which has one part under each
			// shoulder, is printed once.
			Console.WriteLine("  wears: " + string.Join(" ", model.transform.GetComponentsInChildren<Transform>().Select(t => t.name).Intersect(Items)));
		}
		foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>().Where(m => m is Character || m is Controller || m is CommonObject)) {
			Vector3 p = m.transform.position;
			Console.WriteLine("  " + m.name + " at " + p.x.ToString("0.0") + ", " + p.y.ToString("0.0"));
		}
		foreach (UIViewport preview in Object.FindObjectsOfType<UIViewport>()) {
			Console.WriteLine("  preview " + preview.camera.rect);
		}
	}

	static void Level0()
	{
		Add<PlayerParam>("PlayerParam");
		Add<Title>("Title");
	}

	static void Level1()
	{
		MainCamera();
		GameManager manager = Add<GameManager>("GameManager");
		Character chr = Add<Character>("Vellaria");
		Controller guide = Add<Controller>("Controller");
		GameObject ui = manager.gameObject;

		GameObject title = Obj("title", ui);
		UILabel hiScore = Label("hiscore", title);
		hiScore.gameObject.AddComponent<HiScore>().ScoreLabel = hiScore;
		Wire(manager, "m_VolumeSlider", Add<UISlider>("volume", title));
		Button("start", title, b => manager.TransitionIn());
		Button("shop", title, b => chr.ShopMenu());
		manager.titleRoot = title;
		manager.clip = new[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };
		manager.titleIn = Transition("title in", chr.Restart, true);
		manager.sprite = Add<UISprite>("pause", ui);
		manager.sprite.spriteName = "Buttons_Pause";
		buttons[manager.sprite.gameObject] = b => manager.SetPause();
		UILabel pause = Add<UILabel>("pause label", ui, false);
		pause.text = "PAUSE";
		manager.PauseLabel = pause.gameObject;
		manager.charcter = chr;

		GameObject c = chr.gameObject;
		c.tag = "Vellaria";
		c.transform.position = new Vector3(-8, 0, 0);
		c.AddComponent<Rigidbody>();
		chr.charCollider = c.AddComponent<BoxCollider>();
		chr.charCollider.size = new Vector3(2, 3, 1);
		chr.controller = guide;
		chr.HPLabel = Label("HP", c);
		chr.ScoaLabel = Label("score", c, "SCORE : 0");
		chr.source = c.AddComponent<AudioSource>();
		chr.seSource = c.AddComponent<AudioSource>();
		chr.body = Model(c);
		chr.GameOver = Transition("game over", chr.ShopMenu, false);
		chr.objCont = Add<ObjectController>("ObjectController");
		chr.notification = Notice("notification");
		chr.pointNotification = Notice("point notification");
		chr.m_Line = c.AddComponent<LineRenderer>();
		// The end dialog starts inactive, so its five buttons cannot be pressed until it is shown.
		// Two of them share names with title buttons.
		chr.Dialog = Obj("dialog", ui, false);
		chr.DialogScore = Label("dialog score", chr.Dialog);
		Button("retry", chr.Dialog, b => chr.Restart());
		Button("title", chr.Dialog, b => chr.GoResult());
		Button("shop", chr.Dialog, b => chr.GameEnd());
		Button("tweet", chr.Dialog, b => chr.Tweet());
		Button("store", chr.Dialog, b => chr.OpenFigyua());
		chr.tweet = Tweet(c);

		GameObject g = guide.gameObject;
		g.transform.position = new Vector3(-5, 0, 0);
		g.AddComponent<BoxCollider>();
		guide.anime = g.AddComponent<Animation>();
		guide.idle = new AnimationClip();
		guide.move = new AnimationClip();
		guide.charcter = chr;
		guide.source = g.AddComponent<AudioSource>();
		// A root object rather than a child of the controller, so it does not move with the guide.
		// It starts inactive, and its script wakes when it is first shown.
		guide.particle = Add<ParticleDestroy>("tap effect", null, false);
		guide.particle.gameObject.AddComponent<ParticleSystem>();
	}

	static void Level2()
	{
		MainCamera();
		ShopController shop = Add<ShopController>("ShopController");
		// An inactive child of the shop, so its Awake waits until the dialog is first shown. Its
		// private fields are set now, so they are ready by then.
		ShopDialog dialog = Add<ShopDialog>("ShopDialog", shop.gameObject, false);
		GameObject d = dialog.gameObject;
		Wire(dialog, "m_ShopController", shop, "m_itemIcon", Add<UISprite>("icon", d), "m_itemTitle", Label("name", d),
			"m_itemText", Label("text", d), "m_price", Label("price", d), "m_ConfrlmLabel", Label("prompt", d),
			"m_PlaceLabel", Label("slot", d));
		Button("OK", d, dialog.OnTap);
		Button("Cancel", d, dialog.OnTap);
		Wire(shop, "dialog", dialog, "anchor", Add<UIAnchor>("anchor"), "m_Notification", Notice("notification"),
			"m_PointLabel", Label("points", null), "m_DefenceLabel", Label("defence", null), "m_AttackLabel", Label("destroy", null),
			"m_LeadlLabel", Label("lead", null), "m_LucklLabel", Label("luck", null));
		foreach (string item in Items) {
			Button(item, shop.gameObject, shop.OnTap);
		}
		Button("back", shop.gameObject, b => shop.BackToMenu());
		Model(null);
		UIViewport preview = Add<UIViewport>("preview camera");
		preview.gameObject.AddComponent<Camera>();
		// Through the main camera (size 9, half width 16 on 1280x720), these corners map to screen
		// points (320, 540) and (960, 180), a quarter of the screen in from each edge.
		preview.topLeft = Obj("top left").transform;
		preview.topLeft.position = new Vector3(-8, 4.5f, 0);
		preview.bottomRight = Obj("bottom right").transform;
		preview.bottomRight.position = new Vector3(8, -4.5f, 0);
	}

	static void Level3()
	{
		Result result = Add<Result>("Result");
		result.label = Label("score", result.gameObject);
		result.tweet = Tweet(result.gameObject);
		Button("tweet", result.gameObject, b => result.Tweet());
		Button("reset", result.gameObject, b => result.ResetGame());
	}

	// The model holds one inactive part per item, in its slot: body, head, shoulder (both sides) or face.
	static GameObject Model(GameObject parent)
	{
		GameObject model = Obj("vellaria_kangaeru", parent);
		string spine = "root/waist/hip/spine1/spine2/spine3/";
		for (int i = 0; i < Items.Length; i++) {
			int slot = Parameter.instance.itemParam(i).EquipType;
			string[] paths = slot == 1 ? new[] { "" }
				: slot == 3 ? new[] { spine + "shoulderL", spine + "shoulderR" } : new[] { spine + "neck/head" };
			foreach (string path in paths) {
				GameObject bone = model;
				foreach (string name in path.Split('/', StringSplitOptions.RemoveEmptyEntries)) {
					bone = bone.transform.FindChild(name)?.gameObject ?? Obj(name, bone);
				}
				Obj(Items[i], bone, false);
			}
		}
		return model;
	}

	/// <summary>
	/// A template object: a CommonObject plus a trigger box with the given edge length. Register
	/// takes it out of the scene, so loads never destroy it, searches never find it and its scripts
	/// never wake. Only clones made by Instantiate take part in play.
	/// </summary>
	static GameObject Prefab(string name, float size)
	{
		GameObject prefab = new GameObject(name);
		prefab.AddComponent<CommonObject>();
		BoxCollider box = prefab.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(size, size, size);
		Resources.Register(prefab);
		return prefab;
	}

	static void MainCamera()
	{
		Camera camera = Add<Camera>("Main Camera");
		camera.gameObject.tag = "MainCamera";
		// Size 9 gives a view 18 units tall and 32 units wide on the 1280x720 screen.
		camera.orthographicSize = 9;
		camera.transform.position = new Vector3(0, 0, -10);
	}

	static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		// The parent is set first so that activeInHierarchy reflects it. A new object is already
		// active, so SetActive(true) sends nothing. Its scripts, added afterwards, wake only when
		// Load wakes the level, or, for an inactive object, when it is first activated.
		if (parent) {
			go.transform.parent = parent.transform;
		}
		go.SetActive(active);
		return go;
	}

	static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	static UILabel Label(string name, GameObject parent, string text = "")
	{
		UILabel label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	static Notification Notice(string name)
	{
		Notification notice = Add<Notification>(name, null, false);
		notice.label = Label(name, notice.gameObject);
		return notice;
	}

	static EMTransition Transition(string name, Action onEnd, bool active)
	{
		EMTransition transition = Add<EMTransition>(name, null, active);
		transition.onTransitionComplete = onEnd;
		return transition;
	}

	static WebPlayerTweetScript Tweet(GameObject parent)
	{
		WebPlayerTweetScript tweet = Add<WebPlayerTweetScript>("tweet script", parent);
		tweet.text = "My score: {X0}";
		return tweet;
	}

	static void Button(string name, GameObject parent, Action<GameObject> press)
	{
		buttons[Obj(name, parent)] = press;
	}

	// Private [SerializeField] fields, set as Unity's serializer does.
	static void Wire(object target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2) {
			target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(target, fields[i + 1]);
		}
	}
}
