using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace SolneVo
{
	/// <summary>
	/// The start class: holds the member's state and settings, starts the screens, restores the
	/// session or takes an invite link, and checks the region before the main menu opens. The
	/// request components sit on the same object.
	/// </summary>
	public class SDK_Manager : MonoBehaviour
	{
		public static SDK_Manager Instance;

		public static class Regions
		{
			public const int MENA = 2;
		}

		public SolneVoSettings settings;
		public string apiUrl = "http://127.0.0.1:8080/";
		public GameObject loading;
		// Objects MenuManager doesn't hold
		public Alerts alerts;
		public DetailedMatchResult detailedMatchResult;

		public int memberID;
		public string memberName;
		public string userName;
		public string sessionID;
		public string avatarUrl;
		public string flagUrl;
		public int region;
		public int realRegion;
		public bool isLoggedIn;
		// The SDK shows its own login button and logout
		public bool showLogin = true;
		public bool championshipMode;

		public int currentPrizeValue;
		public int freePoints;
		public int matchPoints;
		public int rewardPoints;
		public int cash;

		Dictionary<string, Sprite> pics = new Dictionary<string, Sprite>();

		void Awake()
		{
			Instance = this;
			if (settings == null)
			{
				settings = GetComponent<SolneVoSettings>();
			}
		}

		void Start()
		{
			// The screens start inactive, so their Awake hasn't run: set them up here.
			MenuManager menus = MenuManager.Instance;
			menus.topBar.GetComponent<TopBarScript>().Initialize();
			menus.bottomBar.GetComponent<BottomBarScript>().Initialize();
			alerts.Initialize();
			detailedMatchResult.Initialize();
			((ExtendedMenu)menus.extendedMenu).Initialize();
			((FriendsMenu)menus.friends).Initialize();
			((LobbyMenu)menus.lobby).Initialize();
			((LoginMenu)menus.login).Initialize();
			((PlacedMenu)menus.placed).Initialize();
			((StoreMenu)menus.store).Initialize();
			((RegisterMenu)menus.register).Initialize();
			((NotificationsMenu_CD)menus.notifications).Initialize();

			sessionID = ObscuredPrefs.GetString("SessionID");
			if (!string.IsNullOrEmpty(sessionID))
			{
				CheckRegion();
				return;
			}

			Branch.initSession(parameters =>
			{
				string referrer;
				if (parameters.TryGetValue("referrer", out referrer) && !string.IsNullOrEmpty(referrer))
				{
					// Opened from a friend's invite link: register with that friend as referrer
					ObscuredPrefs.SetString("referrer", referrer);
					RegisterMenu register = (RegisterMenu)menus.register;
					register.referrer = referrer;
					register.referrerPublicName = Param(parameters, "referrerName");
					register.referrerPic = Param(parameters, "referrerPic");
					CheckRegion(() => menus.SwitchTo(menus.register));
				}
				else
				{
					CheckRegion();
				}
			});
		}

		static string Param(Dictionary<string, string> parameters, string key)
		{
			string value;
			return parameters.TryGetValue(key, out value) ? value : string.Empty;
		}

		public void ReceiveSid(string sid)
		{
			sessionID = sid;
			ObscuredPrefs.SetString("SessionID", sid);
			CheckRegion();
		}

		/// <summary>
		/// Region first, then (with a session) the member is validated and loaded; a refused
		/// session ends on the login screen with the server's error.
		/// </summary>
		public void CheckRegion(Action then = null)
		{
			loading.SetActive(true);
			GetComponent<GetRegion>().Execute(req =>
			{
				if (string.IsNullOrEmpty(req.error))
				{
					region = req.result.region;
					realRegion = req.result.realRegion;
				}
				else
				{
					Debug(req.error);
				}
				if (settings.regionOverride != SolneVoSettings.Region.DontOverride)
				{
					region = (int)settings.regionOverride;
				}

				if (string.IsNullOrEmpty(sessionID))
				{
					RegionReady(then);
					return;
				}

				GetPlayerInformation(false, error =>
				{
					if (!string.IsNullOrEmpty(error))
					{
						isLoggedIn = false;
						sessionID = string.Empty;
						MenuManager.Instance.RegionChecked();
						MenuManager.Instance.SwitchTo(MenuManager.Instance.login);
						LoginMenu.Instance.AutoLoginFailed(error);
						return;
					}
					isLoggedIn = true;
					BottomBarScript.Instance.ResetPointsFromAPI();
					MultiplayerManager.Instance.ConnectSmartFox();
					ExtendedMenu.Instance.CheckShareTheLove();
					RegionReady(then);
				});
			});
		}

		void RegionReady(Action then)
		{
			loading.SetActive(false);
			MenuManager.Instance.RegionChecked();
			if (then != null)
			{
				then();
			}
		}

		/// <summary>
		/// Reloads the member's name, avatar and flag; updatePoints also refreshes the bottom bar.
		/// </summary>
		public void GetPlayerInformation(bool updatePoints, Action<string> done = null)
		{
			GetComponent<PlayerInformation>().Execute(req =>
			{
				if (string.IsNullOrEmpty(req.error))
				{
					memberID = req.result.member_id;
					memberName = req.result.name;
					userName = req.result.username;
					avatarUrl = req.result.avatar_image;
					flagUrl = req.result.country_flag;
					if (updatePoints)
					{
						BottomBarScript.Instance.ResetPointsFromAPI();
					}
				}
				else
				{
					Debug(req.error);
				}
				if (done != null)
				{
					done(req.error);
				}
			});
		}

		/// <summary>
		/// Fetches the points from the server into the fields and the bottom bar, then calls
		/// onDone(matchPoints, freePoints, rewardPoints, cash); on an error shows it and calls onFail.
		/// </summary>
		public void CheckPlayerGamePoints(Action onFail, Action<int, int, int, int> onDone)
		{
			GetComponent<GamePoints>().Execute(req =>
			{
				if (!string.IsNullOrEmpty(req.error))
				{
					Debug(req.error);
					Alerts.GenericMessage(req.error);
					if (onFail != null)
					{
						onFail();
					}
					return;
				}
				matchPoints = req.result.matchPoints;
				freePoints = req.result.freePoints;
				rewardPoints = req.result.rewardPoints;
				cash = req.result.cash;
				BottomBarScript.Instance.ResetPoints();
				if (onDone != null)
				{
					onDone(matchPoints, freePoints, rewardPoints, cash);
				}
			});
		}

		public void SaveGamePoints(GamePointType type, int amount)
		{
			GetComponent<AddGamePoints>().Execute(type.ToString(), amount, (success, error) =>
			{
				if (!string.IsNullOrEmpty(error))
				{
					Debug(error);
					Alerts.GenericMessage(error);
					BottomBarScript.Instance.ResetPointsFromAPI();
				}
			});
		}

		/// <summary>
		/// Downloads a picture once per URL; later calls get the cached sprite at once.
		/// </summary>
		public void GetPic(string url, Action<Sprite> done)
		{
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			Sprite sprite;
			if (pics.TryGetValue(url, out sprite))
			{
				done(sprite);
				return;
			}
			StartCoroutine(DownloadPic(url, done));
		}

		IEnumerator DownloadPic(string url, Action<Sprite> done)
		{
			WWW www = new WWW(url);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug("GetPic " + url + ": " + www.error);
				yield break;
			}
			Texture2D texture = www.texture;
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			pics[url] = sprite;
			done(sprite);
		}

		public static void Debug(object message)
		{
			if (Instance != null && Instance.settings != null && Instance.settings.debugMode)
			{
				UnityEngine.Debug.Log(message);
			}
		}

		/// <summary>
		/// "5 minutes ago" style text for a Unix time in seconds.
		/// </summary>
		public static string TimeSpanFromUnixTimeStamp(string timeStamp)
		{
			long seconds;
			if (!long.TryParse(timeStamp, out seconds))
			{
				return string.Empty;
			}
			DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
			TimeSpan span = DateTime.UtcNow - time;
			if (span.TotalDays >= 1)
			{
				return Ago((int)span.TotalDays, "day");
			}
			if (span.TotalHours >= 1)
			{
				return Ago((int)span.TotalHours, "hour");
			}
			if (span.TotalMinutes >= 1)
			{
				return Ago((int)span.TotalMinutes, "minute");
			}
			return Ago(Math.Max(0, (int)span.TotalSeconds), "second");
		}

		static string Ago(int count, string unit)
		{
			return count + " " + unit + (count == 1 ? string.Empty : "s") + " ago";
		}

		public void ShowAd()
		{
			UnityEngine.Advertisements.Advertisement.Show();
		}

		/// <summary>
		/// The member's invite link: whoever opens it registers with this member as referrer.
		/// </summary>
		public void BranchGenerateUrl(Action<string> done)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters["referrer"] = memberID.ToString();
			parameters["referrerName"] = memberName;
			parameters["referrerPic"] = avatarUrl;
			Branch.getShortURL(parameters, done);
		}

		public void BranchSetIdenity()
		{
			Branch.setIdentity(memberID.ToString());
		}

		public void BranchLogout()
		{
			Branch.logout();
		}
	}
}
