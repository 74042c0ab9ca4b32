/*
 * Login screen: it prefills the stored user name, sends the typed name and password through the
 * Login component, and on success saves the session ID with ObscuredPrefs, then calls
 * SDK_Manager.CheckRegion. The input box is moved up while the on-screen keyboard is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

namespace SolneVo
{
    public class LoginMenu : Menu
    {
        public static LoginMenu Instance;
        public InputField usernameInput;
        public InputField passwordInput;
        public Text errorMessage;
        [SerializeField]
        private Transform topBox;
        private Vector3 topPos;

        internal void Initialize() //Login menu initialize
        {
            Instance = this;
        }

        void Start()
        {
            topPos.y = 300f; //Most mobile keyboards cover the bottom 300f units of a 1920f x 1080f resolution so we have to move the box up by that much
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SDK_Manager sdk = SDK_Manager.Instance;
            usernameInput.text = sdk.userName;
            errorMessage.text = string.Empty;
        }

        /// <summary>
        /// Checked every frame: topBox sits at topPos while the keyboard shows and returns to zero
        /// when it hides.
        /// </summary>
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

        /// <summary>
        /// Does nothing when either field is empty. Clears sessionID and memberID before the
        /// request, and shows the loading overlay, which only the error path in OnLoginDone or
        /// AutoLoginFailed hides here.
        /// </summary>
        public void OnLogin() //Called when Login button is pressed
        {
            SDK_Manager sdk = SDK_Manager.Instance;
            // Stored even when no login is attempted, so OnEnable prefills it next time.
            sdk.userName = usernameInput.text;
            if (!string.IsNullOrEmpty(sdk.userName) && !string.IsNullOrEmpty(passwordInput.text))
            {
                sdk.sessionID = string.Empty;
                sdk.memberID = 0;

                Login login = GetComponent<Login>();
                SDK_Manager.Instance.loading.SetActive(true);
                login.pass = passwordInput.text;
                login.Execute(OnLoginDone); //Execute Login and call this method when done
            }
        }

        /// <summary>
        /// A non-empty error is shown and the overlay hidden; otherwise SDK_Manager's sessionID is
        /// saved under the key "SessionID".
        /// </summary>
        private void OnLoginDone(Login obj)
        {
            if (!string.IsNullOrEmpty(obj.error))
            {
                errorMessage.text = obj.error;
                SDK_Manager.Instance.loading.SetActive(false);
            }
            else
            {
                ObscuredPrefs.SetString("SessionID", SDK_Manager.Instance.sessionID);
                SDK_Manager.Instance.CheckRegion();
            }
        }

        void OnDisable()
        {
            if (gameObject.activeSelf)
                StopCoroutine("CheckKeyboard");
        }

        public void OnBack()
        {
            menuManager.SwitchTo(menuManager.main);
        }

        /// <summary>
        /// Hides the overlay and shows the error passed in for a failed automatic login.
        /// </summary>
        public void AutoLoginFailed(string error)
        {
            SDK_Manager.Instance.loading.SetActive(false);
            errorMessage.text = error;
        }

    }
}
