// The host's part of the example: builds the scene as Unity would load it, from the real classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo.Example
{
	/// <summary>
	/// The host's settings, from its command line.
	/// </summary>
	public class HostOptions
	{
		/// <summary>
		/// Defaults used when an option is absent. Build passes api to SDK_Manager.apiUrl, sfsHost
		/// and sfsPort to the MultiplayerManager, and gameId to SolneVoSettings.gameID.
		/// </summary>
		public string api = "http://127.0.0.1:8080/";
		public string sfsHost = "127.0.0.1";
		public int sfsPort = 9933;
		/// <summary>
		/// Main points PlayerPrefs.FilePath at this file before the scene is built.
		/// </summary>
		public string prefs = "host.prefs";
		/// <summary>
		/// Stays null without --invite; Main opens the link only when it is non-empty.
		/// </summary>
		public string invite;
		/// <summary>
		/// Each flag is false unless its option appears; Build copies them to
		/// settings.nonScoreGame, untimedGame and debugMode.
		/// </summary>
		public bool nonScore, untimed, debug;
		public string gameId = "1";

		public static HostOptions Parse(string[] args)
		{
			HostOptions o = new HostOptions();
			// Options that take a value consume the next argument through ++i, so the loop skips
			// over it. If such an option comes last, reading args[++i] runs past the array and
			// throws IndexOutOfRangeException.
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--api": o.api = args[++i]; break;
					case "--sfs-host": o.sfsHost = args[++i]; break;
					// int.Parse throws FormatException for a port that is not a whole number.
					case "--sfs-port": o.sfsPort = int.Parse(args[++i]); break;
					case "--prefs": o.prefs = args[++i]; break;
					case "--invite": o.invite = args[++i]; break;
					case "--game-id": o.gameId = args[++i]; break;
					case "--non-score": o.nonScore = true; break;
					case "--untimed": o.untimed = true; break;
					case "--debug": o.debug = true; break;
					// Any other word stops parsing, including a value given without its option.
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
			// The SDK always gets a URL that ends in "/". For example, "x/api" becomes "x/api/",
			// and "x/api/" is left unchanged.
			if (!o.api.EndsWith("/"))
			{
				o.api += "/";
			}
			return o;
		}
	}

	/// <summary>
	/// The scene: the MenuManager object (first, so it wakes before MultiplayerManager), the UI
	/// canvas with one inactive object per screen, bars, popups and rows, and the SDK object.
	/// </summary>
	public class Scene
	{
		/// <summary>
		/// The three roots in creation order. All and the final activation loop both walk them in
		/// this order.
		/// </summary>
		public GameObject[] roots;

		/// <summary>
		/// The number of row slots for the friends, requests and notification lists.
		/// </summary>
		const int Rows = 8;

		public static Scene Build(HostOptions o)
		{
			// Every root is created inactive and switched on only at the end of Build, after all
			// fields are wired and filled.
			GameObject managerObject = Root("MenuManager");
			GameObject canvas = Root("Canvas");
			GameObject sdkObject = Root("SDK");
			// Added before the screens so the screen helper can capture it.
			MenuManager menus = managerObject.AddComponent<MenuManager>();
			Scene scene = new Scene();
			scene.roots = new[] { managerObject, canvas, sdkObject };

			// Shared by every screen: the music source and the menus' clip.
			AudioSource music = Child(canvas, "Music").AddComponent<AudioSource>();
			music.gameObject.AddComponent<AudioLowPassFilter>();
			// One container shared by every screen; the game screen's clip is replaced below.
			AudioClipContainer menuClip = (AudioClipContainer)Asset(typeof(AudioClipContainer), "menuMusic");
			Image background = Child(canvas, "Background").AddComponent<Image>();
			menus.background = background.gameObject;
			// A bare child object with no components.
			menus.guiCamera = Child(canvas, "GUICamera");

			// Each screen object is deactivated before its Menu is added, so it stays hidden when
			// the canvas wakes. The Menu it returns already has its manager, music source and
			// clip.
			Func<Type, string, Menu> screen = (type, name) =>
			{
				GameObject go = Child(canvas, name);
				go.SetActive(false);
				Menu menu = (Menu)go.AddComponent(type);
				menu.menuManager = menus;
				menu.music = music;
				menu.clip = menuClip;
				return menu;
			};
			menus.main = screen(typeof(MainMenu), "MainMenu");
			menus.login = screen(typeof(LoginMenu), "LoginMenu");
			// Login goes on the login screen's object. The request loop further down skips Login,
			// so the scene holds exactly one, and Single and Make find that one.
			menus.login.gameObject.AddComponent<Login>();
			menus.register = screen(typeof(RegisterMenu), "RegisterMenu");
			// Tiers and the single-player end screen use plain Menu; their buttons are wired here
			// by hand.
			menus.tiers = screen(typeof(Menu), "TiersMenu");
			menus.lobby = screen(typeof(LobbyMenu), "LobbyMenu");
			menus.game = screen(typeof(GameScreen), "GameScreen");
			// Gives the game screen its own clip in place of the shared menu clip.
			menus.game.clip = (AudioClipContainer)Asset(typeof(AudioClipContainer), "gameMusic");
			menus.placed = screen(typeof(PlacedMenu), "PlacedMenu");
			menus.singlePlayerEnd = screen(typeof(Menu), "SinglePlayerEndMenu");
			menus.friends = screen(typeof(FriendsMenu), "FriendsMenu");
			menus.store = screen(typeof(StoreMenu), "StoreMenu");
			menus.rankings = screen(typeof(RankingsMenu), "RankingsMenu");
			menus.extendedMenu = screen(typeof(ExtendedMenu), "ExtendedMenu");
			menus.notifications = screen(typeof(NotificationsMenu_CD), "NotificationsMenu");

			// Main menu: the buttons only a logged-in member may use, and the login button.
			MainMenu main = (MainMenu)menus.main;
			// The three buttons that call MainMenu's navigation methods when pressed.
			main.loggedButtons = new[] {
				Button(menus.main.gameObject, "LobbyButton", main.GoToLobby),
				Button(menus.main.gameObject, "TiersButton", main.GoToTiers),
				Button(menus.main.gameObject, "SinglePlayButton", main.SinglePlay) };
			main.loginButton = Button(menus.main.gameObject, "loginButton", main.Login).gameObject;
			// A clickable object that loads a level (its click arrives as the message "OnClick").
			Child(menus.main.gameObject, "LevelButton").AddComponent<LevelLoader>().level = "Level1";

			// Register: the invite box, then the form.
			RegisterMenu register = (RegisterMenu)menus.register;
			// Place creates a child named after the panel field, stores it in that field, then
			// builds each listed widget inside it.
			Place(scene, register, "congratulationsBox", "referrerText", "referrerNameText", "referrerImage");
			Place(scene, register, "registerBox", "emailInput", "passwordInput", "passwordConfirmInput");

			// Panels and popups hold their own widgets.
			StoreMenu store = (StoreMenu)menus.store;
			// The store and the extended menu both name their panel "main".
			Place(scene, store, "main", "energyBar", "energyFilledButton", "matchPointsButton", "energyPointsButton");
			Place(scene, store, "confirmationPopup", "confirmationMoneyBackground", "confirmationMoneyAmount", "confirmationText");
			Place(scene, store, "congratulationsPopup", "congratulationsName", "congratulationsText");
			Place(scene, menus.extendedMenu, "main", "logoutButton", "shareTheLoveBtn");
			PlacedMenu placed = (PlacedMenu)menus.placed;
			// A one-element array holding the competitor object. It is passed to Place as a
			// GameObject, so no new panel is made and the widgets go inside "competitor".
			placed.smartMatchDisabled = new[] { Child(placed.gameObject, "competitor") };
			Place(scene, placed, placed.smartMatchDisabled[0], "competitorPlace", "competitorName", "competitorScore", "competitorPic", "competitorFlag");

			// Tiers: one button per prize, each starting a smart match.
			foreach (int prize in new[] { 0, 1, 5, 10, 20 })
			{
				// Each closure captures its own copy, so Prize5 calls OnSmartChallenge(5).
				int p = prize;
				Button(menus.tiers.gameObject, "Prize" + p, () => MultiplayerManager.Instance.OnSmartChallenge(p));
			}

			Button(menus.tiers.gameObject, "Back", () => menus.tiers.SwitchTo(menus.main));
			Button(menus.singlePlayerEnd.gameObject, "Back", () => menus.singlePlayerEnd.SwitchTo(menus.main));

			// Friends: tabs dispatched on their names, rows inside their tabs, search-by options.
			FriendsMenu friends = (FriendsMenu)menus.friends;
			friends.friendsListTab = Child(friends.gameObject, "friendsListTab");
			friends.requeststab = Child(friends.gameObject, "requeststab");
			// The group keeps one tab on. Only "List" starts on; the listener ignores the new
			// value and passes the toggle itself.
			ToggleGroup tabs = Child(friends.gameObject, "Tabs").AddComponent<ToggleGroup>();
			foreach (string name in new[] { "List", "Add", "Requests" })
			{
				Toggle(tabs, name, name == "List", t => friends.OpenSubMenu(t.gameObject));
			}
			ToggleGroup direction = Child(friends.requeststab, "Direction").AddComponent<ToggleGroup>();
			foreach (string name in new[] { "Incoming", "Outgoing" })
			{
				Toggle(direction, name, name == "Incoming", t => friends.ToggleFriendRequest(t.gameObject));
			}
			// Each option button passes its own GameObject, whose name is the search key that the
			// friends menu uses.
			GameObject searchBy = Child(friends.friendsListTab, "SearchBy");
			foreach (string name in new[] { "PUBLIC DISPLAY NAME", "USERNAME", "EMAIL" })
			{
				GameObject option = Child(searchBy, name);
				option.AddComponent<Button>().onClick.AddListener(() => friends.ChangeSearchKeyFriends(option));
			}
			// The rows are set by field name through reflection, which reaches private fields.
			// Fill later leaves these fields alone because they are no longer null.
			Set(friends, "friends", Slots<FriendScript>(friends.friendsListTab, "friends", Rows));
			Set(friends, "requests", Slots<FriendRequestButton>(friends.requeststab, "requests", Rows));

			LobbyMenu lobby = (LobbyMenu)menus.lobby;
			// The lobby shows four friend slots. refreshRate must be boxed as a float (5f) for
			// FieldInfo.SetValue to accept it.
			Set(lobby, "friends", Slots<FriendScript>(lobby.gameObject, "friends", 4));
			Set(lobby, "refreshRate", 5f);

			RankingsMenu rankings = (RankingsMenu)menus.rankings;
			ToggleGroup rankTabs = Child(rankings.gameObject, "Tabs").AddComponent<ToggleGroup>();
			foreach (string name in new[] { "Friends", "Global" })
			{
				Toggle(rankTabs, name, name == "Friends", t => rankings.OpenSubMenu(t.gameObject));
			}
			// Ten rank rows; the sprites are named rank1 to rank10 because they start at 1.
			rankings.prefabs = Slots<PlayerRankPrefab>(rankings.gameObject, "prefabs", 10);
			rankings.sprites = Sprites("rank", 10, 1);

			ExtendedMenu extended = (ExtendedMenu)menus.extendedMenu;
			// Four theme sprites named theme0 to theme3. The shared background Image is the one
			// the themes change.
			extended.backgrounds = Sprites("theme", 4, 0);
			extended.background = background;

			// Loading page: ExtendedMenu's themes also set its sprite.
			GameObject loadingObject = Child(canvas, "LoadingPage");
			loadingObject.SetActive(false);
			LoadingPage loadingPage = loadingObject.AddComponent<LoadingPage>();
			// The same Image is what ExtendedMenu retints and what Show prints as the loading
			// page's image.
			extended.loading = loadingObject.AddComponent<Image>();
			loadingPage.rotationSpeed = 180;
			// The close button hides the page directly, without going through the SDK.
			loadingPage.closeButton = Button(loadingObject, "closeButton", () => loadingObject.SetActive(false)).gameObject;

			placed.playAgainButton = Button(placed.gameObject, "playAgainButton", placed.OnPlayAgain).gameObject;
			placed.adButton = Button(placed.gameObject, "adButton", placed.ShowAd).gameObject;

			// Top bar: tabs dispatched on their names, in one group.
			GameObject topBarObject = Child(canvas, "TopBar");
			// Every top-bar tab calls the same handler, which receives the toggle that changed.
			TopBarScript topBar = topBarObject.AddComponent<TopBarScript>();
			ToggleGroup topGroup = topBarObject.AddComponent<ToggleGroup>();
			topBar.play = Toggle(topGroup, "Play", true, topBar.SelectedMenu);
			topBar.friends = Toggle(topGroup, "Friends", false, topBar.SelectedMenu);
			topBar.shop = Toggle(topGroup, "Store", false, topBar.SelectedMenu);
			topBar.rankings = Toggle(topGroup, "Rankings", false, topBar.SelectedMenu);
			topBar.extended = Toggle(topGroup, "Extended", false, topBar.SelectedMenu);
			topBar.notifications = Toggle(topGroup, "Notifications", false, topBar.SelectedMenu);
			menus.topBar = topBarObject;
			// Hidden after the toggles are built; something in the SDK must show it.
			topBarObject.SetActive(false);
			GameObject bottomBarObject = Child(canvas, "BottomBar");
			bottomBarObject.SetActive(false);
			bottomBarObject.AddComponent<BottomBarScript>();
			menus.bottomBar = bottomBarObject;

			// Alerts: one inactive child per popup, with its texts and buttons.
			Alerts alerts = Child(canvas, "Alerts").AddComponent<Alerts>();
			// Each popup is an inactive child of Alerts. Show walks these children and prints the
			// ones that are active.
			Func<string, GameObject> popup = name =>
			{
				GameObject go = Child(alerts.gameObject, name);
				go.SetActive(false);
				return go;
			};
			alerts.genericPopup = popup("genericPopup");
			alerts.genericText = Child(alerts.genericPopup, "genericText").AddComponent<Text>();
			Button(alerts.genericPopup, "OK", alerts.OnGenericClose);
			alerts.yesNoPopup = popup("yesNoPopup");
			alerts.yesNoText = Child(alerts.yesNoPopup, "yesNoText").AddComponent<Text>();
			Button(alerts.yesNoPopup, "Yes", alerts.OnYes);
			Button(alerts.yesNoPopup, "No", alerts.OnNo);
			alerts.pausePopup = popup("pausePopup");
			Child(alerts.pausePopup, "pauseText").AddComponent<Text>().text = "Paused";
			Button(alerts.pausePopup, "Continue", alerts.OnContinue);
			Button(alerts.pausePopup, "Quit", alerts.OnQuit);
			GameObject sent = popup("requestSentPopup");
			alerts.requestSentText = Child(sent, "requestSentMsg").AddComponent<Text>();
			// The message object is the text's own GameObject, not a separate child.
			alerts.requestSentMsg = alerts.requestSentText.gameObject;
			Button(sent, "CancelRequest", alerts.OnCancelRequest);
			GameObject received = popup("requestReceivedPopup");
			alerts.requestReceivedText = Child(received, "requestReceivedMsg").AddComponent<Text>();
			alerts.requestReceivedMsg = alerts.requestReceivedText.gameObject;
			alerts.requestReceivedAvatar = Child(received, "avatar").AddComponent<Image>();
			Button(received, "Accept", alerts.OnAccept);
			Button(received, "Refuse", alerts.OnRefuse);
			Button(received, "Modify", alerts.OnModify);
			alerts.selectPrize = popup("selectPrize");
			alerts.selectPrizeOffline = popup("selectPrizeOffline");
			// The same prize values as the tiers screen, once for the online popup and once for
			// the offline popup.
			foreach (int prize in new[] { 0, 1, 5, 10, 20 })
			{
				int p = prize;
				Button(alerts.selectPrize, "OnlinePrize" + p, () => alerts.SelectOnlinePrize(p));
				Button(alerts.selectPrizeOffline, "OfflinePrize" + p, () => alerts.SelectOfflinePrize(p));
			}
			Button(alerts.selectPrize, "ClosePrize", alerts.OnClosePrize);
			Button(alerts.selectPrizeOffline, "ClosePrize", alerts.OnClosePrize);
			alerts.cantLogin = popup("cantLogin");
			Child(alerts.cantLogin, "cantLoginText").AddComponent<Text>().text = "Can't log in to the game server";
			Button(alerts.cantLogin, "CloseCantLogin", alerts.OnCloseCantLogin);

			// Notifications: rows, and the pending count on the top bar's tab.
			NotificationsMenu_CD notifications = (NotificationsMenu_CD)menus.notifications;
			notifications.challengeRows = Slots<ChallengeRequestButton>(notifications.gameObject, "challengeRows", Rows);
			notifications.friendRequestRows = Slots<FriendRequestButton>(notifications.gameObject, "friendRequestRows", Rows);
			notifications.historyRows = Slots<MatchResult>(notifications.gameObject, "historyRows", 5);
			// The count sits under the Notifications toggle, so Show lists it at TopBar's path
			// Notifications/count.
			notifications.countText = Child(topBar.notifications.gameObject, "count").AddComponent<Text>();

			// Starts hidden under the notifications screen and is handed to SDK_Manager below.
			GameObject details = Child(menus.notifications.gameObject, "DetailedMatchResult");
			details.SetActive(false);
			DetailedMatchResult detailedMatchResult = details.AddComponent<DetailedMatchResult>();

			// The SDK object: the start class, settings, managers and every request component.
			SDK_Manager sdk = sdkObject.AddComponent<SDK_Manager>();
			// The settings, managers and requests all live on the SDK object, so Single finds each
			// by type.
			SolneVoSettings settings = sdkObject.AddComponent<SolneVoSettings>();
			MultiplayerManager multiplayer = sdkObject.AddComponent<MultiplayerManager>();
			sdkObject.AddComponent<RecordingManager>();
			PushNotificationManager push = sdkObject.AddComponent<PushNotificationManager>();
			// Adds every SolneVoRequest subclass in the SDK assembly except Login, which is
			// already on the login screen. Sorting by name keeps the component order independent
			// of the order GetTypes returns.
			foreach (Type request in typeof(SolneVoRequest).Assembly.GetTypes()
				.Where(t => t.IsSubclassOf(typeof(SolneVoRequest)) && t != typeof(Login)).OrderBy(t => t.Name))
			{
				sdkObject.AddComponent(request);
			}
			sdk.settings = settings;
			sdk.apiUrl = o.api;
			sdk.loading = loadingObject;
			sdk.alerts = alerts;
			sdk.detailedMatchResult = detailedMatchResult;
			settings.zone = "SolneVo";
			settings.gameID = o.gameId;
			settings.debugMode = o.debug;
			settings.nonScoreGame = o.nonScore;
			settings.untimedGame = o.untimed;
			settings.adsEnabled = true;
			settings.allowESP = true;
			multiplayer.serverName = o.sfsHost;
			multiplayer.serverPort = o.sfsPort;
			multiplayer.pingTime = 60;
			multiplayer.maxAllowedLag = 1000;

			// The push panel slides in from below with its Text child.
			GameObject panel = Child(canvas, "PushPanel");
			Child(panel, "message").AddComponent<Text>();
			panel.SetActive(false);
			push.notificationPanel = panel.transform;
			// The panel rests 300 units below its shown position while hidden.
			push.hiddenPosition = new Vector3(0, -300, 0);
			push.visibleTime = 3;

			// Fills every serialized field still null on every component, inactive ones included,
			// after the explicit wiring above. The component list is taken before each root is
			// walked; components that Make creates are filled through Make's own recursion.
			foreach (GameObject root in scene.roots)
			{
				foreach (Component c in root.GetComponentsInChildren<Component>(true))
				{
					Fill(scene, c, c.gameObject);
				}
			}

			// Buttons the scene wires to handlers (rows and the rest are reached with "call").
			InputField password = Child(store.passwordPopup, "Password").AddComponent<InputField>();
			Button(store.passwordPopup, "Pay", () => store.GetPassword(password));
			OnClick(extended.logoutButton, extended.Logout);
			OnClick(extended.shareTheLoveBtn, () => extended.Open(extended.shareTheLove));
			LoginMenu login = (LoginMenu)menus.login;
			Button(login.gameObject, "Login", login.OnLogin);
			Button(login.gameObject, "Back", login.OnBack);
			Button(register.registerBox, "Register", register.OnRegister);
			Button(register.congratulationsBox, "Next", register.OnNext);
			// Get reads these private fields by name.
			OnClick(((Button)Get(friends, "nextButton")).gameObject, friends.NextPage);
			OnClick(((Button)Get(friends, "previousButton")).gameObject, friends.PreviousPage);
			OnClick(((Button)Get(lobby, "nextButton")).gameObject, () => lobby.ChangePage(true));
			OnClick(((Button)Get(lobby, "previousButton")).gameObject, () => lobby.ChangePage(false));
			OnClick(notifications.nextButton.gameObject, notifications.NextPage);
			OnClick(notifications.previousButton.gameObject, notifications.PreviousPage);

			// Texts the scene sets in the Inspector.
			((Text)Get(friends, "dropMenu")).text = "PUBLIC DISPLAY NAME";
			((Text)Get(lobby, "noOnlineFriendsFound")).text = "No online friends found";

			// Loading a scene wakes its active objects in order; Start runs on the first frame.
			foreach (GameObject root in scene.roots)
			{
				// Activated in root order MenuManager, Canvas, SDK; each screen, popup and bar set
				// inactive above stays hidden.
				root.SetActive(true);
			}
			return scene;
		}

		/// <summary>
		/// All components of a type in the scene, inactive ones too.
		/// </summary>
		public List<Component> All(Type type)
		{
			// Order follows the roots, then GetComponentsInChildren. IsInstanceOfType includes
			// subclasses, so All(typeof(Menu)) also returns the GameScreen and the other menu
			// types.
			List<Component> found = new List<Component>();
			foreach (GameObject root in roots)
			{
				found.AddRange(root.GetComponentsInChildren<Component>(true).Where(c => c != null && type.IsInstanceOfType(c)));
			}
			return found;
		}

		static GameObject Root(string name)
		{
			// Every root is created inactive; Build activates them at its end.
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			// Children are active themselves but stay inactive in the hierarchy until their root
			// is switched on.
			go.transform.SetParent(parent.transform);
			return go;
		}

		static Button Button(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
		{
			Button button = Child(parent, name).AddComponent<Button>();
			button.onClick.AddListener(onClick);
			return button;
		}

		/// <summary>
		/// Puts a component's widgets (by field name) inside one of its panels (a field or an object).
		/// </summary>
		static void Place(Scene scene, Component c, object panel, params string[] fields)
		{
			// The panel is either a GameObject or a field name; any other type fails the string
			// cast with InvalidCastException.
			GameObject inside = panel as GameObject;
			if (inside == null)
			{
				inside = Child(c.gameObject, (string)panel);
				Set(c, (string)panel, inside);
			}
			foreach (string field in fields)
			{
				// Make builds each widget from the field's declared type. A game or SDK type with
				// exactly one instance already in the scene is reused rather than created.
				Set(c, field, Make(scene, Field(c.GetType(), field).FieldType, field, inside));
			}
		}

		/// <summary>
		/// Reuses the Button that Fill may already have added for a Button field, so the object
		/// keeps a single Button.
		/// </summary>
		static void OnClick(GameObject go, UnityEngine.Events.UnityAction onClick)
		{
			(go.GetComponent<Button>() ?? go.AddComponent<Button>()).onClick.AddListener(onClick);
		}

		static Toggle Toggle(ToggleGroup group, string name, bool on, Action<Toggle> onChange)
		{
			Toggle toggle = Child(group.gameObject, name).AddComponent<Toggle>();
			// isOn is set before the group and the listener are attached, so the starting state
			// does not call the handler.
			toggle.isOn = on;
			toggle.group = group;
			toggle.onValueChanged.AddListener(value => onChange(toggle));
			return toggle;
		}

		static T[] Slots<T>(GameObject parent, string name, int count) where T : Component
		{
			T[] slots = new T[count];
			for (int i = 0; i < count; i++)
			{
				// Names like "friends[0]", which Commands.Named matches as a whole path segment.
				GameObject go = Child(parent, name + "[" + i + "]");
				// Slots start hidden until the SDK fills and shows them.
				go.SetActive(false);
				slots[i] = go.AddComponent<T>();
			}
			return slots;
		}

		static Sprite[] Sprites(string name, int count, int first)
		{
			Sprite[] sprites = new Sprite[count];
			for (int i = 0; i < count; i++)
			{
				// For example, Sprites("rank", 10, 1) makes rank1 to rank10.
				sprites[i] = (Sprite)Asset(typeof(Sprite), name + (first + i));
			}
			return sprites;
		}

		/// <summary>
		/// A placeholder asset named after the field it fills (a sprite's source is that name).
		/// </summary>
		static UnityEngine.Object Asset(Type type, string name)
		{
			// Uses a constructor that takes a string when the type has one, passing the name;
			// otherwise it allows a non-public parameterless constructor.
			UnityEngine.Object asset = type.GetConstructor(new[] { typeof(string) }) != null
				? (UnityEngine.Object)Activator.CreateInstance(type, name)
				: (UnityEngine.Object)Activator.CreateInstance(type, true);
			asset.name = name;
			// A clip container also gets a placeholder clip of the same name.
			if (asset is AudioClipContainer)
			{
				((AudioClipContainer)asset).clip = (AudioClip)Asset(typeof(AudioClip), name);
			}
			return asset;
		}

		static IEnumerable<FieldInfo> Serialized(Type type)
		{
			// Walks from the type up through its base classes, stopping at the first type in a
			// UnityEngine namespace or with no namespace, so the engine's own fields are never
			// touched.
			for (Type t = type; t != null && t.Namespace != null && !t.Namespace.StartsWith("UnityEngine"); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Skips readonly fields. It keeps public fields not marked [NonSerialized],
					// and any field marked [SerializeField]; && binds tighter than ||.
					if (!f.IsInitOnly && (f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField), false)))
					{
						yield return f;
					}
				}
			}
		}

		/// <summary>
		/// Fills every null serialized field of a component with an object of its type, as a scene
		/// built in the Inspector has: a child object, a child with the component (the scene's only
		/// one of an own type is reused), N children for arrays, placeholder sprites and clips.
		/// </summary>
		static void Fill(Scene scene, object target, GameObject owner)
		{
			// Unity types and types without a namespace are never filled.
			if (target.GetType().Namespace == null || target.GetType().Namespace.StartsWith("UnityEngine"))
			{
				return;
			}
			foreach (FieldInfo f in Serialized(target.GetType()))
			{
				object value = f.GetValue(target);
				// The cast makes UnityEngine.Object's own == operator decide nullness, not a plain
				// reference check.
				if (value == null || value is UnityEngine.Object && (UnityEngine.Object)value == null)
				{
					object made = Make(scene, f.FieldType, f.Name, owner);
					// Make returns null for types it cannot build, and such a field stays null.
					if (made != null)
					{
						f.SetValue(target, made);
					}
				}
			}
		}

		/// <summary>
		/// What Unity's serialization gives a field: "" for text, an instance for a [Serializable]
		/// class, an empty list or array of data; objects only where there is a GameObject to hold them.
		/// </summary>
		static object Make(Scene scene, Type type, string name, GameObject owner)
		{
			// Text fields get "".
			if (type == typeof(string))
			{
				return string.Empty;
			}
			// A List<> of any element type becomes empty.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			// A [Serializable] data class with a parameterless constructor is created and filled
			// with no owner. Inside it, only strings, lists, nested data and empty arrays are
			// made, and object fields stay null.
			if (!typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsClass && !type.IsArray
				&& type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object data = Activator.CreateInstance(type);
				Fill(scene, data, null);
				return data;
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				// Element counts: Sprite 10, GameObject 2, any Component 3, everything else 0, and
				// always 0 without an owner. For example, a Button[] field "buttons" becomes
				// children buttons[0], buttons[1] and buttons[2], each with a Button.
				int count = owner == null ? 0 : element == typeof(Sprite) ? 10 : element == typeof(GameObject) ? 2 : typeof(Component).IsAssignableFrom(element) ? 3 : 0;
				Array array = Array.CreateInstance(element, count);
				for (int i = 0; i < count; i++)
				{
					array.SetValue(Make(scene, element, name + "[" + i + "]", owner), i);
				}
				return array;
			}
			// Without an owner there is nowhere to put objects, so none are made.
			if (owner == null)
			{
				return null;
			}
			if (type == typeof(GameObject))
			{
				return Child(owner, name);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				// Only types outside the engine's assembly are looked up. A field typed Alerts,
				// for example, gets the scene's one Alerts, while engine types like Text always
				// get a new child.
				if (type.Assembly != typeof(Component).Assembly)
				{
					List<Component> existing = scene.All(type);
					if (existing.Count == 1)
					{
						return existing[0];
					}
				}
				GameObject go = Child(owner, name);
				// A new GameObject already has a Transform, so a Transform-typed field reuses it
				// instead of adding a second.
				Component made = go.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType) ?? go.AddComponent(type);
				// Recurses with the new child as owner, so the made component's own fields are
				// filled too.
				Fill(scene, made, go);
				return made;
			}
			// Any other concrete engine object, such as a sprite, clip or container, becomes a
			// named placeholder asset.
			if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				return Asset(type, name);
			}
			return null;
		}

		internal static FieldInfo Field(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				// Searches each class in the chain from the most derived down, so private fields
				// declared in base classes are found as well.
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f;
				}
			}
			throw new ArgumentException(type.Name + " has no field " + name);
		}

		public static object Get(object target, string field)
		{
			return Field(target.GetType(), field).GetValue(target);
		}

		static void Set(object target, string field, object value)
		{
			// SetValue throws ArgumentException when the value's type does not fit the field; for
			// example, refreshRate needs 5f, not 5.
			Field(target.GetType(), field).SetValue(target, value);
		}
	}
}
