/*
 * Builds the start scene in code: components are added to named child objects under one inactive
 * root, and their public fields are wired to those objects as a saved scene would hold them. The
 * constructor first resets Host, so each Scene begins from an empty world. Start then activates
 * the root so that its components awake. Set and Press reach components by type name through
 * reflection, Find and Show walk the tree by name, and Key and Wait drive Host frames.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// What the start scene holds, built as a scene load would build it: one inactive root with the
/// menu and in-game UI, the game's services and the level's bike. Start() activates it, so Awake
/// and Start run; Set, Press, Key and Wait feed it a player's input.
/// </summary>
public class Scene
{
	/// <summary>
	/// Every built object hangs below this root. It stays inactive until Start, so no Awake runs
	/// while fields are still being wired.
	/// </summary>
	public readonly GameObject root;

	public Scene()
	{
		// Destroys whatever an earlier Scene left and clears pending Starts, coroutines,
		// registered prefabs and the stub flags. It must come first, because it destroys every
		// object that exists at that moment.
		Host.Reset();
		root = new GameObject("StartScene");
		root.SetActive(false);

		UIManager ui = Node<UIManager>("UI", root);
		GameObject canvas = ui.gameObject;
		ui.homePanel = Panel("HomePanel", canvas, true, 1);
		TweenPosition homeTween = ui.homePanel.gameObject.AddComponent<TweenPosition>();
		// Disabled, because an enabled tween plays forward at start; a later Play would slide the
		// home panel from the origin to x = -1000.
		homeTween.enabled = false;
		homeTween.to = new Vector3(-1000, 0, 0);
		GameObject home = ui.homePanel.gameObject;
		ui.home = Node("Home", home);
		ui.setting = Node("Setting", home, false);
		Node<UIButton>("ON", ui.setting);
		Node<UIButton>("OFF", ui.setting);
		ui.play = MenuButton("Play", home, 0);
		ui.settings = MenuButton("Settings", home, 1);
		ui.upgrades = MenuButton("Upgrades", home, 2);
		ui.stores = MenuButton("Stores", home, 3);

		ui.levelPanel = Panel("LevelPanel", canvas, true, 1);
		TweenPosition levelTween = ui.levelPanel.gameObject.AddComponent<TweenPosition>();
		levelTween.enabled = false;
		// The level panel waits at x = 1000, the tween's start, and a Play would bring it to the
		// origin, the default "to".
		levelTween.from = ui.levelPanel.transform.localPosition = new Vector3(1000, 0, 0);
		ui.levelScrollView = Node<UIScrollView>("LevelScrollView", ui.levelPanel.gameObject);
		ui.levelScrollView.gameObject.AddComponent<SpringPanel>();
		ui.Levels = new GameObject[DataManager.MAX_LEVEL];
		ui.minScore = new int[DataManager.MAX_LEVEL];
		ui.coinsPerLevel = new int[DataManager.MAX_LEVEL];
		for (int i = 0; i < DataManager.MAX_LEVEL; i++)
		{
			// Child order matters: Label is child 0 and Lock is child 1, the one
			// DataManager.OnStart shows or hides.
			ui.Levels[i] = Node<UIButton>("Level" + (i + 1), ui.levelScrollView.gameObject).gameObject;
			Node<UILabel>("Label", ui.Levels[i]).text = (i + 1).ToString();
			Node("Lock", ui.Levels[i]);
			// Level 1 needs 2000 and pays 10 coins; level 30 needs 2000 + 100 * 29 = 4900 and pays
			// 39.
			ui.minScore[i] = 2000 + 100 * i;
			ui.coinsPerLevel[i] = 10 + i;
		}
		ui.leftArrow = Node("LeftArrow", ui.levelPanel.gameObject).transform;
		ui.rightArrow = Node("RightArrow", ui.levelPanel.gameObject).transform;

		ui.mainPanel = Panel("MainPanel", canvas, true, 1);
		ui.loadingpanel = Panel("LoadingPanel", canvas, false, 1);
		ui.levelDisplay = Node<UILabel>("LevelDisplay", ui.loadingpanel.gameObject);
		ui.loadingSlider = Node<UISlider>("LoadingSlider", ui.loadingpanel.gameObject);
		ui.inGamePlayPanel = Panel("InGamePanel", canvas, false, 1);
		ui.collectedCoins = Node<UILabel>("Coins", ui.inGamePlayPanel.gameObject);
		ui.scoreDisplay = Node<UILabel>("Score", ui.inGamePlayPanel.gameObject);
		ui.pausePanel = Panel("PausePanel", canvas, false, 1);

		ui.levelCompletePanel = Panel("LevelCompletePanel", canvas, true, 0);
		// The panel is active at alpha 0, so its LevelComplete awakes with the scene and sets
		// LevelComplete.instance.
		LevelComplete complete = ui.levelCompletePanel.gameObject.AddComponent<LevelComplete>();
		complete.stars = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			complete.stars[i] = Node("Star" + (i + 1), ui.levelCompletePanel.gameObject);
			// Each star's only child is the inactive Filled, which is the child 0 LevelComplete
			// expects; it starts at scale zero with a disabled tween toward full size.
			TweenScale filled = Node<TweenScale>("Filled", complete.stars[i], false);
			filled.enabled = false;
			filled.transform.localScale = Vector3.zero;
			filled.to = new Vector3(1, 1, 1);
		}
		complete.score = Node<UILabel>("CompleteScore", ui.levelCompletePanel.gameObject);
		ui.NextlevelButton = Node("Next", ui.levelCompletePanel.gameObject);
		ui.shareButton = Node("Share", ui.levelCompletePanel.gameObject);

		ui.gameOverPanel = Panel("GameOverPanel", canvas, false, 1);
		ui.hintLabel = Node<UILabel>("Hint", ui.gameOverPanel.gameObject);
		ui.watchVideoButton = Node("WatchVideo", ui.gameOverPanel.gameObject);
		ui.continueButton = Node("Continue", ui.gameOverPanel.gameObject);
		ui.unlimitTryButton = Node("UnlimitTry", ui.gameOverPanel.gameObject);
		ui.gameOverRewardPanel = Panel("GameOverRewardPanel", canvas, false, 1);
		ui.fadepanel = Panel("FadePanel", canvas, false, 0);

		ui.bikeSelectionPanel = Panel("BikeSelectionPanel", canvas, false, 1);
		GameObject bikePanel = ui.bikeSelectionPanel.gameObject;
		ui.Bikes = Enumerable.Range(0, 3).Select(i => Node("Bike" + (i + 1), bikePanel).transform).ToList();
		for (int i = 0; i < 3; i++)
		{
			// Previews sit at x = 0, -1000 and -2000; index i pairs with bikePrices[i] and
			// GameManager.bikes[i].
			ui.Bikes[i].localPosition = new Vector3(-1000 * i, 0, 0);
		}
		ui.bikePrices = new[] { 0, 500, 1000 }.ToList();
		ui.bikeLeftArrow = Node("BikeLeftArrow", bikePanel).transform;
		ui.bikeRightArrow = Node("BikeRightArrow", bikePanel).transform;
		SelectBikeButton select = Node<SelectBikeButton>("SelectButton", bikePanel);
		select.label = Node<UILabel>("Price", select.gameObject);

		ui.instructionPanel = Panel("InstructionPanel", canvas, false, 1);
		Node("Instructions", ui.instructionPanel.gameObject);
		Node("HelpBack", ui.instructionPanel.gameObject, false);
		ui.storePanel = Panel("StorePanel", canvas, false, 1);
		ui.iapPromoPanel = Panel("IapPromoPanel", canvas, true, 0);
		WarnDialog warn = Node<WarnDialog>("WarnDialog", canvas);
		warn.dialog = Node("Dialog", warn.gameObject, false);
		warn.message = Node<UILabel>("Message", warn.dialog);

		RateEngine rate = Node<RateEngine>("RateEngine", root);
		rate.rateDlg = Node("RateDialog", rate.gameObject, false);
		rate.rateDlg.AddComponent<RateDialogControl>();
		rate.okBtn = Node<Button>("OK", rate.rateDlg);
		rate.noBtn = Node<Button>("No", rate.rateDlg);
		rate.googleUrl = "https://play.google.com/store/apps/details?id=com.examplegames.bikerace.hd";

		Node<EveryplayEngine>("EveryplayEngine", root);
		GameCenter gameCenter = Node<GameCenter>("GameCenter", root);
		gameCenter.gcButton = Node("GameCenterButton", gameCenter.gameObject);
		PromoteEngine promote = Node<PromoteEngine>("PromoteEngine", root);
		promote.mImagePanel = Node("PromotePanel", promote.gameObject, false);
		promote.mPicImage = Node<Image>("Picture", promote.mImagePanel);
		Node<ConfigEngine>("ConfigEngine", root);
		Node<UmengEngine>("UmengEngine", root).appId = "umeng-app-key";
		Node<UnityAnalysticEngine>("UnityAnalysticEngine", root).project_id = "analytics-project";
		Node<StartappEngine>("StartappEngine", root);
		Node<TapdEngine>("TapdEngine", root);

		Localize title = Localized<UILabel>("Title", Localize.UITYPE.LABEL);
		title.zhText = "摩托赛车";
		title.engText = "Bike Race";
		Localize sign = Localized<TextMesh>("Sign", Localize.UITYPE.TEXT_MESH);
		sign.zhText = "开始";
		sign.engText = "Start";
		Localize logo = Localized<SpriteRenderer>("Logo", Localize.UITYPE.SPRITE_RENDER);
		logo.zhSprite = Sprite.Create(null, new Rect(0, 0, 128, 64), new Vector2(0.5f, 0.5f));
		logo.zhSprite.name = "logo_zh";
		logo.engSprite = Sprite.Create(null, new Rect(0, 0, 256, 64), new Vector2(0.5f, 0.5f));
		logo.engSprite.name = "logo_en";

		Node<AdEngine>("AdEngine", root);
		Node<AdmobController>("AdmobController", root);
		Node<StoreControl>("StoreControl", root);
		GameManager game = Node<GameManager>("GameManager", root);
		// These bikes are inactive templates, so their BikeControllers never awake and can't take
		// BikeController.instance; GenrateNewBike clones the one picked by the SelectBike pref.
		game.bikes = Enumerable.Range(0, 3).Select(i => Bike("BikeKind" + (i + 1), game.gameObject, false)).ToArray();
		game.checkPoint = Node("CheckPoint", game.gameObject).transform;
		// GameManager and the root sit at the origin, so the checkpoint's world position, where
		// new bikes are placed, is (500, 0, 0).
		game.checkPoint.localPosition = new Vector3(500, 0, 0);
		// The level's active bike; its Awake sets BikeController.instance when the root is
		// activated.
		Bike("Bike", root, true);
		SoundManger sound = Node<SoundManger>("SoundManger", root);
		sound.engineSound = Node<AudioSource>("EngineSound", sound.gameObject);
		sound.starSound = Node<AudioSource>("StarSound", sound.gameObject);
		Node<CashManager>("CashManager", root);
		Node<Initializer>("Initializer", root);

		// The two prefabs that PromoteEngine.setupGameOverPanel loads.
		GameObject panel = new GameObject("FPanel", typeof(RectTransform));
		Resources.Register("FEngine/Prefabs/UI/FPanel", panel);
		GameObject icon = new GameObject("PromoteIconRightBottom", typeof(RectTransform));
		// Registering before adding PromoteIconPanel marks the object as an asset first, so the
		// component never awakes on the prefab, only on clones.
		Resources.Register("FEngine/Prefabs/UI/PromoteIconRightBottom", icon);
		((RectTransform)icon.transform).sizeDelta = new Vector2(100, 100);
		icon.AddComponent<PromoteIconPanel>();
		Node<Image>("Icon", icon);
	}

	public void Start()
	{
		// Awakes every component along active paths in child order; Starts wait for the first
		// Host.Frame, and inactive objects awake only when activated.
		root.SetActive(true);
	}

	GameObject Node(string name, GameObject parent, bool active = true)
	{
		GameObject node = new GameObject(name);
		// The node is parented before SetActive so that activation sees the final hierarchy; under
		// the inactive root, neither step wakes anything.
		node.transform.parent = parent.transform;
		node.SetActive(active);
		return node;
	}

	T Node<T>(string name, GameObject parent, bool active = true) where T : Component
	{
		return Node(name, parent, active).AddComponent<T>();
	}

	UIPanel Panel(string name, GameObject parent, bool active, float alpha)
	{
		UIPanel panel = Node<UIPanel>(name, parent, active);
		panel.alpha = alpha;
		return panel;
	}

	/// <summary>
	/// A menu button that slides in at start, one after another.
	/// </summary>
	Transform MenuButton(string name, GameObject parent, int index)
	{
		// The tween is enabled, so it plays at start. With the 1 s default duration, button 2
		// slides from (-600, -200) to (0, -200) from about 0.4 s to 1.4 s.
		TweenPosition tween = Node<TweenPosition>(name, parent);
		tween.from = new Vector3(-600, -100 * index, 0);
		tween.to = new Vector3(0, -100 * index, 0);
		tween.delay = 0.2f * index;
		return tween.transform;
	}

	Localize Localized<T>(string name, Localize.UITYPE type) where T : Component
	{
		// The widget of type T and its Localize share one node directly under the root.
		Localize localize = Node<T>(name, root).gameObject.AddComponent<Localize>();
		localize.mType = type;
		return localize;
	}

	GameObject Bike(string name, GameObject parent, bool active)
	{
		BikeController bike = Node<BikeController>(name, parent, active);
		bike.characterRagdoll = Node("Ragdoll", bike.gameObject);
		return bike.gameObject;
	}

	/// <summary>
	/// The object of that name under the root, active or not.
	/// </summary>
	public GameObject Find(string name)
	{
		// The search starts at the root itself and includes inactive objects; a name not in the
		// tree gives null, and reading gameObject from it then throws.
		return Find(root.transform, name).gameObject;
	}

	static Transform Find(Transform parent, string name)
	{
		// Depth first, parent before children, in child order, so the first match wins: "Label"
		// finds Level1's label.
		if (parent.name == name)
		{
			return parent;
		}
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform found = Find(parent.GetChild(i), name);
			if (found)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The active component of that type, else the one in the scene that is not active yet.
	/// </summary>
	public Component Get(Type type)
	{
		// FindObjectOfType looks through all active objects, including clones outside the root.
		// Before Start nothing is active, so the inactive search under the root is what serves the
		// set lines.
		return (Component) Object.FindObjectOfType(type) ?? root.GetComponentInChildren(type, true);
	}

	public T Get<T>() where T : Component
	{
		return (T) Get(typeof(T));
	}

	/// <summary>
	/// "Type.member value": sets a public field or settable property, on the component of that
	/// type or a static one, as the Inspector or the level's play would.
	/// </summary>
	public void Set(string member, string value)
	{
		// Only the first two dot-separated parts count. Before Start, "Initializer.debugSetting
		// true" finds the inactive Initializer and stores true, which its Awake then copies to
		// isDebugSetting.
		string[] parts = member.Split('.');
		Type type = TypeNamed(parts[0]);
		FieldInfo field = type.GetField(parts[1]);
		if (field != null)
		{
			// A static field such as Everyplay.supported gets null as its target, so no instance
			// is looked up.
			field.SetValue(field.IsStatic ? null : Get(type), Parse(value, field.FieldType));
			return;
		}
		PropertyInfo property = type.GetProperty(parts[1]);
		// Properties are tried only when no public field has the name. GetSetMethod sees only
		// public setters, so "Application.platform OSXEditor" works, while a setter that is not
		// public, such as the one on Time.deltaTime, leaves it null.
		property.SetValue(property.GetSetMethod().IsStatic ? null : Get(type), Parse(value, property.PropertyType));
	}

	/// <summary>
	/// "Type.Method [button] [args]": a click. A word more than the method takes names the button
	/// that UIButton.current becomes.
	/// </summary>
	public void Press(string member, params string[] words)
	{
		string[] parts = member.Split('.');
		Type type = TypeNamed(parts[0]);
		// Instance methods of any access are candidates; among those with no more parameters than
		// words, the one with the most parameters wins.
		MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(m => m.Name == parts[1] && m.GetParameters().Length <= words.Length)
			.OrderByDescending(m => m.GetParameters().Length).First();
		ParameterInfo[] parameters = method.GetParameters();
		// Example: a one-parameter method given "Level3 5" has skip 1, so Level3's UIButton
		// becomes current and 5 is the argument. With skip 2 or more, the words between the button
		// name and the arguments are ignored.
		int skip = words.Length - parameters.Length;
		if (skip > 0)
		{
			// current keeps this value after the call, until a later press names another button or
			// Host.Reset clears it.
			UIButton.current = Find(words[0]).GetComponent<UIButton>();
		}
		object[] args = parameters.Select((p, i) => Parse(words[skip + i], p.ParameterType)).ToArray();
		try
		{
			// DoNotWrapExceptions makes the logged exception the handler's own rather than a
			// TargetInvocationException; logging it lets the run go on.
			method.Invoke(Get(type), BindingFlags.DoNotWrapExceptions, null, args, null);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void Key(string key)
	{
		// The key is down only for the next Host.Frame, which clears it, so a Wait must follow for
		// the game to see it.
		Input.Press(Enum.Parse<KeyCode>(key));
	}

	/// <summary>
	/// Runs frames for that much unscaled time, or until the game quits.
	/// </summary>
	public void Wait(float seconds)
	{
		// The loop counts unscaled frameTime, so it still ends when timeScale is 0; Wait 1 runs
		// about 40 frames and Wait 0 runs none.
		for (float t = 0; t < seconds && !Application.quitRequested; t += Host.frameTime)
		{
			Host.Frame();
		}
	}

	/// <summary>
	/// Prints the object and its active children, a line each.
	/// </summary>
	public void Show(GameObject node, int depth = 0)
	{
		string line = new string(' ', 2 * depth) + node.name;
		UILabel label = node.GetComponent<UILabel>();
		UIPanel panel = node.GetComponent<UIPanel>();
		UISlider slider = node.GetComponent<UISlider>();
		Image image = node.GetComponent<Image>();
		// Before Start, showing the root marks it and every printed child inactive, since
		// activeInHierarchy follows the root.
		if (!node.activeInHierarchy) line += " (inactive)";
		if (label) line += " \"" + label.text + "\"";
		if (panel) line += " alpha=" + panel.alpha;
		if (slider) line += " value=" + slider.value.ToString("0.00");
		if (image && image.sprite) line += " sprite=" + image.sprite.rect.width + "x" + image.sprite.rect.height;
		Console.WriteLine(line);
		for (int i = 0; i < node.transform.childCount; i++)
		{
			GameObject child = node.transform.GetChild(i).gameObject;
			// Inactive children are skipped here, yet the node passed in is printed even when it
			// is inactive.
			if (child.activeSelf)
			{
				Show(child, depth + 1);
			}
		}
	}

	static Type TypeNamed(string name)
	{
		// Matches the short type name in the game's assembly, then the engine's; the first match
		// wins, and an unknown name throws.
		return new[] { typeof(UIManager).Assembly, typeof(GameObject).Assembly }
			.SelectMany(a => a.GetTypes()).First(t => t.Name == name);
	}

	static object Parse(string text, Type type)
	{
		// Enums parse by member name. String arrays split on commas only, so "a b,c" gives "a b"
		// and "c". Everything else converts with the invariant culture, so "0.5" means a half in
		// any locale.
		if (type.IsEnum)
		{
			return Enum.Parse(type, text);
		}
		if (type == typeof(string[]))
		{
			return text.Split(',');
		}
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}
}
