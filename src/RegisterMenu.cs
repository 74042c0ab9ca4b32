/*
 * Drives a referral registration screen. When enabled, it shows a greeting box naming the referrer
 * and loads their picture, and OnNext swaps that box for the form. OnRegister checks the three
 * fields, clears the SDK session, runs the RegisterDragon component and, on success, stores the
 * session and runs follow-up SDK calls once the thank-you message is dismissed. Update lifts the
 * top box while the on-screen keyboard is visible. referrerPublicName must be non-null before the
 * object is enabled, because its Length is read.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Linq;

using CodeStage.AntiCheat.ObscuredTypes;

using Random = UnityEngine.Random;

namespace SolneVo
{
    public class RegisterMenu : Menu
    {
        /// <summary>
        /// Assigned only by Initialize, so it stays null until Initialize has run.
        /// </summary>
        public static RegisterMenu Instance;
        public InputField emailInput;
        public InputField passwordInput;
        public InputField passwordConfirmInput;
        public Text referrerText;
        public GameObject registerBox, congratulationsBox;
        public Text referrerNameText;
        public Image referrerImage;
        [SerializeField] Transform topBox;
        /// <summary>
        /// Only y is set, in Start, so the raised position is (0, 300, 0) in the box's local space.
        /// </summary>
        Vector3 topPos;
        internal string referrer;
        internal string referrerPublicName;
        internal string referrerPic;
        internal bool playerRegisterd;

        internal void Initialize()
        {
            Instance = this;
        }

        // Use this for initialization
        void Start()
        {
            topPos.y = 300;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Caps the displayed name, e.g. a 45-character name keeps its first 30 characters.
            if (referrerPublicName.Length > 30)
            {
                referrerPublicName = referrerPublicName.Substring(0, 30);
            }

            referrerText.text = referrerPublicName + " wants to play with you! Registration takes less than a minute, please register now!";
            registerBox.SetActive(false);
            congratulationsBox.SetActive(true);
            referrerNameText.text = referrerPublicName;
            // Runs once the picture arrives, then unloads any assets that nothing references
            // anymore.
            SDK_Manager.Instance.GetPic(referrerPic, (sprite) => 
            {
                referrerImage.sprite = sprite;
                Resources.UnloadUnusedAssets();
            });

        }
        // Update is called once per frame
        void Update()
        {
            if (TouchScreenKeyboard.visible)
            {
                topBox.localPosition = topPos;
            }
            else
            {
                topBox.localPosition = Vector3.zero;
            }
        }

        public void OnRegister()
        {
            SDK_Manager sdk = SDK_Manager.Instance;
            // Each field is tested after trimming, so a field holding only whitespace counts as
            // empty.
            if (!String.IsNullOrEmpty(emailInput.text.Trim()) && !String.IsNullOrEmpty(passwordInput.text.Trim()) && !String.IsNullOrEmpty(passwordConfirmInput.text.Trim()))
            {
                emailInput.text = emailInput.text.Trim();
                passwordInput.text = passwordInput.text.Trim();
                passwordConfirmInput.text = passwordConfirmInput.text.Trim();
                if (emailInput.text.Contains(" ") ||
                    passwordInput.text.Contains(" ") ||
                    passwordConfirmInput.text.Contains(" "))
                {
                    Alerts.GenericMessage("Please enter valid input, email and password should not contain spaces");
                    return;
                }

                if (!passwordInput.text.Equals(passwordConfirmInput.text))
                {
                    Alerts.GenericMessage("Password mismatch");
                    return;
                }
                // Clears the current identity before the request, so a failed attempt leaves no
                // earlier session in place.
                sdk.sessionID = string.Empty;
                sdk.memberID = 0;
                sdk.loading.SetActive(true);

                SDK_Manager.Instance.GetComponent<RegisterDragon>().Execute(referrer, emailInput.text, passwordInput.text,
                (success, error) =>
                {
                    sdk.loading.SetActive(false);
                    // Only the error string decides the outcome; a null or empty error is treated
                    // as success.
                    if (!String.IsNullOrEmpty(error))
                    {
                        Alerts.GenericMessage(error);
                    }
                    else
                    {
                        registerBox.SetActive(false);
                        playerRegisterd = true;
                        Alerts.GenericMessage("Thank you for registering\nNow you can play any of SolneVo games as a member!", () =>
                        {
                            // Removes the stored referral so it is not reused after a successful
                            // registration.
                            if (ObscuredPrefs.HasKey("referrer"))
                            {
                                ObscuredPrefs.DeleteKey("referrer");
                            }
                            // Saves whatever sessionID SDK_Manager holds once registration has
                            // completed.
                            ObscuredPrefs.SetString("SessionID", SDK_Manager.Instance.sessionID);
                            SDK_Manager.Instance.BranchSetIdenity();
                            SDK_Manager.Instance.CheckRegion();
                        });
                    }
                });
            }
            else
            {
                Alerts.GenericMessage("Please fill all the fields");
            }
        }

        private void OnDisable()
        {
            // Stops the coroutine by its name, and only while this object is still active itself.
            if (gameObject.activeSelf)
                StopCoroutine("CheckKeyboard");
        }

        public void OnBack()
        {
            menuManager.SwitchTo(menuManager.main);
        }

        /// <summary>
        /// Moves from the referrer greeting to the registration form.
        /// </summary>
        public void OnNext()
        {
            registerBox.SetActive(true);
            congratulationsBox.SetActive(false);
        }
    }
}
