/*
 * Switches between the game's screens, deactivating the previous one whenever SwitchTo changes
 * screens, and sets the top and bottom bars, background, GUI camera and login music to suit the
 * target. RegionChecked resets the screens and bars, builds the list of screens without bars and
 * opens the main menu. It must run before SwitchTo is used while logged in, because that list is
 * created only there.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolneVo
{
    public class MenuManager : MonoBehaviour
    {
        static MenuManager instance;

        public Menu tiers;
        public Menu lobby;
        public Menu game;
        public Menu placed;
        public Menu main;
        public Menu login;
        public Menu friends;
        public Menu store;
        public Menu rankings;
        public Menu extendedMenu;
        public Menu notifications;
        public Menu singlePlayerEnd;
        public Menu register;
        

        public GameObject bottomBar;
        public GameObject topBar;
        public GameObject background;
        public GameObject guiCamera;

        /// <summary>
        /// Assigned in Awake, so it is null for any code that runs before this component wakes.
        /// </summary>
        public static MenuManager Instance
        {
            get { return instance; }
        }
        

        internal Menu activeMenu;
        List<Menu> menusWithoutBars;

        void Awake()
        {
            instance = this;
        }

        public void RegionChecked()
        {
            tiers.gameObject.SetActive(false);
            game.gameObject.SetActive(false);
            placed.gameObject.SetActive(false);
            lobby.gameObject.SetActive(false);
            main.gameObject.SetActive(false);
            rankings.gameObject.SetActive(false);
            extendedMenu.gameObject.SetActive(false);
            notifications.gameObject.SetActive(false);
            store.gameObject.SetActive(false);
            singlePlayerEnd.gameObject.SetActive(false);
            login.gameObject.SetActive(false);
            register.gameObject.SetActive(false);
            bottomBar.SetActive(false);
            topBar.SetActive(false);
            
            background.SetActive(true);
            guiCamera.SetActive(true);

            // The game, login and register screens hide both bars.
            menusWithoutBars = new List<Menu>();
            menusWithoutBars.Add(game);
            menusWithoutBars.Add(login);
            menusWithoutBars.Add(register);
            
            // Clearing activeMenu when it is already main lets the SwitchTo below pass its
            // same-screen check and reactivate main after every screen was turned off above.
            if (activeMenu == main) activeMenu = null;
            SwitchTo(main);

        }

        public void SwitchTo(Menu menu)
        {
            // A null target or the screen already active is ignored, so repeated taps do nothing.
            if (menu != null && menu != activeMenu)
            {
                // Syncs the top bar's toggle with the target screen; other screens
                // leave the toolbar as is.
                if (menu == notifications)
                {
                    TopBarScript.Instance.notifications.isOn = true;
                }
                else if (menu == main)
                {
                    TopBarScript.Instance.play.isOn = true;
                }
                else if (menu == friends)
                {
                    TopBarScript.Instance.friends.isOn = true;
                }
                else if (menu == store)
                {
                    TopBarScript.Instance.shop.isOn = true;
                }
                else if (menu == rankings)
                {
                    TopBarScript.Instance.rankings.isOn = true;
                }
                else if (menu == extendedMenu)
                {
                    TopBarScript.Instance.extended.isOn = true;
                }

                
                // The bars show only for a logged-in user on a screen not in menusWithoutBars;
                // while logged out they are always hidden.
                if (SDK_Manager.Instance.isLoggedIn)
                {
                    if (menusWithoutBars.Contains(menu))
                    {
                        bottomBar.SetActive(false);
                        topBar.SetActive(false);
                    }
                    else
                    {
                        bottomBar.SetActive(true);
                        topBar.SetActive(true);
                    }
                    
                }
                else
                {
                    bottomBar.SetActive(false);
                    topBar.SetActive(false);
                }

                // The game screen turns off the menu background, the GUI camera and the music
                // object held by the login menu; any other screen turns them back on.
                if (menu == game)
                {
                    background.SetActive(false);
                    guiCamera.SetActive(false);

                    LoginMenu.Instance.music.gameObject.SetActive(false);

                }
                else
                {
                    background.SetActive(true);
                    guiCamera.SetActive(true);  

                    LoginMenu.Instance.music.gameObject.SetActive(true);
                }

                // The old screen is deactivated before activeMenu is reassigned, and the new
                // screen's OnEnable runs with activeMenu already pointing at it.
                if (activeMenu)
                    activeMenu.gameObject.SetActive(false);

                activeMenu = menu;
                activeMenu.gameObject.SetActive(true);
            }
        }

    }
}
