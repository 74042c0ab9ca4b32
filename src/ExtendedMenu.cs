/*
 * Menu with sub-panels for themes and sharing, plus logout, invite sharing and a championship
 * toggle. Open shows one panel after hiding the others, and each time the menu is enabled it
 * returns to the main panel. The chosen theme index is stored in obscured preferences and applied
 * to both the background and the loading image. Each invite method first obtains a link from
 * SDK_Manager's Branch URL generator, then opens an email, SMS, Facebook or Twitter share that
 * contains it.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	public class ExtendedMenu : Menu
	{
		public static ExtendedMenu Instance;

		public GameObject main;
		public GameObject themes;
		public GameObject shareTheLove;
		public Image background;
		public Image loading;
		public Sprite[] backgrounds;
		public GameObject logoutButton;
		public GameObject shareTheLoveBtn;
		public GameObject[] shareMobileOnly;

		public void Initialize()
		{
			Instance = this;
			// Restores the saved theme, using index 0 when none is stored. An index past the end
			// of backgrounds throws.
			background.sprite = backgrounds[CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Theme", 0)];
			loading.sprite = background.sprite;
			logoutButton.SetActive(SDK_Manager.Instance.showLogin);
			// The share button stays hidden until CheckShareTheLove turns it on.
			shareTheLoveBtn.SetActive(false);
		}

		public void CheckShareTheLove()
		{
			// Only when settings allow it is the server asked whether the button should show.
			if (SDK_Manager.Instance.settings.allowESP)
			{
				SDK_Manager.Instance.GetComponent<EspAllowed>().Execute((bool result, string error) =>
				{
					shareTheLoveBtn.SetActive(result);
				});
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Reopening the menu always lands on the main panel with the sub-panels hidden.
			Close();
		}

		public void Open(GameObject objectToOpen)
		{
			themes.SetActive(false);
			main.SetActive(false);
			shareTheLove.SetActive(false);
			objectToOpen.SetActive(true);
		}

		public void Close()
		{
			themes.SetActive(false);
			shareTheLove.SetActive(false);
			main.SetActive(true);
		}

		public void ChooseTheme(int themeIndex)
		{
			background.sprite = backgrounds[themeIndex];
			loading.sprite = background.sprite;
			// Saved so that Initialize applies the same theme on the next launch.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Theme", themeIndex);
		}

		public void Logout()
		{
			// Logout ends the server session, then deletes the stored session and referrer keys
			// and clears the in-memory session, so a later start finds no stored session.
			SDK_Manager.Instance.GetComponent<Logout>().Execute(null);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey("SessionID");
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey("referrer");
			SDK_Manager.Instance.isLoggedIn = false;
			SDK_Manager.Instance.sessionID = string.Empty;
			MultiplayerManager.Instance.DisconnectSmartFox(false);
			TopBarScript.Instance.gameObject.SetActive(false);
			BottomBarScript.Instance.gameObject.SetActive(false);
			SDK_Manager.Instance.BranchLogout();
			MenuManager.Instance.SwitchTo(MenuManager.Instance.login);
		}

		public void Email()
		{
			SDK_Manager.Instance.BranchGenerateUrl(url =>
				{
					Application.OpenURL("mailto:?subject=Invitation to Play " + Application.productName + "&body=" + SDK_Manager.Instance.memberName + " is inviting you to play " + Application.productName + ". Download it now via this link " + url);
				}
			);
		}

		public void SMS()
		{
			SDK_Manager.Instance.BranchGenerateUrl(url =>
				{
					Application.OpenURL("sms:?body=" + SDK_Manager.Instance.memberName + " is inviting you to play " + Application.productName + ". Download it now via this link " + url);
				}
			);
		}

		public void Facebook()
		{
			SDK_Manager.Instance.BranchGenerateUrl(url =>
			{
				// The Facebook SDK is initialized on demand, and after init the same
				// login-or-share choice is made.
				if (FB.IsInitialized)
				{
					if (FB.IsLoggedIn)
					{
						FacebookFeed(url);
					}
					else
					{
						LoginFacebook(url);
					}
				}
				else
				{
					FB.Init(() =>
					{
						if (!FB.IsLoggedIn)
						{
							LoginFacebook(url);
						}
						else
						{
							FacebookFeed(url);
						}
					});
				}
			});
		}

		void LoginFacebook(string url)
		{
			var perms = new List<string> { "public_profile", "email", "user_friends" };

			// Only a non-empty raw result with no error and no cancellation goes on to the share
			// dialog. Every other outcome sets a message that is shown as an alert.
			FB.LogInWithReadPermissions(perms, (result) =>
			{
				string message = string.Empty;
				if (result != null)
				{
					if (!string.IsNullOrEmpty(result.Error))
					{
						message = result.Error;
					}
					else if (result.Cancelled)
					{
						message = "Connection to Facbook cancelled";
					}
					else if (!string.IsNullOrEmpty(result.RawResult))
					{
						FacebookFeed(url);
					}
					else
					{
						message = "Response from Facebook is empty";
					}
				}
				else
				{
					message = "Failed to connect to Facebook";
				}
				if (!string.IsNullOrEmpty(message))
				{
					Alerts.GenericMessage(message);
				}
			});
		}

		void FacebookFeed(string url)
		{
			// The share result is ignored.
			FB.ShareLink(
					  new System.Uri(url),
					  "Become a SolneVo member",
					  "Try this cool game " + Application.productName + " where you can compete against your friends",
					  null,
					  (IShareResult res) => { });
		}

		public void Twitter()
		{
			SDK_Manager.Instance.BranchGenerateUrl(url =>
				{
					string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";
					string TWEET_LANGUAGE = "en";
					Application.OpenURL(TWITTER_ADDRESS + "?text=Try this cool game " + Application.productName + " " + url + "&lang=" + WWW.EscapeURL(TWEET_LANGUAGE));
				}
			);
		}

		public void ToggleChampionship()
		{
			var sdk = SDK_Manager.Instance;
			// Entering championship mode forces Region1, and leaving it clears the override. The
			// multiplayer layer is toggled before the region is rechecked.
			sdk.championshipMode = !sdk.championshipMode;
			if (sdk.championshipMode)
			{
				sdk.settings.regionOverride = SolneVoSettings.Region.Region1;
			}
			else
			{
				sdk.settings.regionOverride = SolneVoSettings.Region.DontOverride;
			}
			MultiplayerManager.Instance.ToggleChampionship();
			SDK_Manager.Instance.CheckRegion();
		}
	}
}
