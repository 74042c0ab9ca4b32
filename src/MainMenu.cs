/*
 * Drives the main menu screen: each time it is enabled it reapplies the shared menu music
 * settings, registers itself as the static Instance, and sets button and login visibility from the
 * SDK login state. When a user is logged in it also fetches notifications and player data. Its
 * buttons open other screens through the menu manager, and Escape asks for confirmation before
 * quitting.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
    public class MainMenu : Menu
    {
        public static MainMenu Instance;
        public GameObject loginButton;
        public Button[] loggedButtons;
        public Text version;
        public GameObject[] gui;

        protected override void OnEnable()
        {
            base.OnEnable();
            Instance = this;

            // Every login-only button is interactable exactly when isLoggedIn is true, so after a
            // logout they become disabled on the next enable.
            for (int i = 0; i < loggedButtons.Length; i++)
            {
                loggedButtons[i].interactable = SDK_Manager.Instance.isLoggedIn;
            }

            // The login button appears only when showLogin is set and no user is logged in.
            loginButton.SetActive(SDK_Manager.Instance.showLogin && !SDK_Manager.Instance.isLoggedIn);

            if (SDK_Manager.Instance.isLoggedIn)
            {
                NotificationsMenu_CD.Instance.GetNotifications(1);
                SDK_Manager.Instance.GetPlayerInformation(true);
            }

            NotificationsMenu_CD.Instance.UpdateNotificationsCount();
        }

        void Start()
        {
            version.text = Application.productName + " v" + Application.version;
        }

        /// <summary>
        /// Re-runs the enable logic so the login-dependent UI is recomputed without toggling the
        /// object off and on.
        /// </summary>
        internal void Refresh()
        {
            // Update UI
            OnEnable();
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Alerts.Yes_No("Are you sure you want to quit?", null, () =>
                {
                    Application.Quit();
                });
            }
        }

        void ResetGUI()
        {
            for (int i = 0; i < gui.Length; i++)
            {
                gui[i].SetActive(true);
            }
        }
        public void GoToLobby()
        {
            menuManager.SwitchTo(MenuManager.Instance.lobby);   
        }

        public void GoToTiers()
        {
            
            // When the settings block smart matches, the tiers screen is not opened and a message
            // is shown instead.
            if (SDK_Manager.Instance.settings.featureBlocking.blockSmartMatch)
            {
                Alerts.GenericMessage("This game doesn't support Smart Matches");
            }
            else
            {
                menuManager.SwitchTo(MenuManager.Instance.tiers);
            }
            

            
        }

        public void SinglePlay()
        {
            MultiplayerManager.Instance.StartSinglePlayerMatch();
        }

        public void Login()
        {
            menuManager.SwitchTo(MenuManager.Instance.login);
        }

    }
}
