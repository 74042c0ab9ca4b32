/*
 * Shows each incoming push notification payload in a UI panel that slides in, stays for a while,
 * then slides out. Start subscribes to the Pushwoosh events. Registration, failure and
 * initialization are only logged through SDK_Manager.Debug. A received push fills the panel's
 * first child Text and starts the ShowNotification coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace SolneVo {
	public class PushNotificationManager : MonoBehaviour {

		public Transform notificationPanel;
		public Vector3 hiddenPosition;
		public Vector3 visiblePosition;
		public float visibleTime;

		private void Start() {
			Pushwoosh.Instance.OnRegisteredForPushNotifications += onRegisteredForPushNotifications;
			Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications += onFailedToRegisteredForPushNotifications;
			Pushwoosh.Instance.OnPushNotificationsReceived += onPushNotificationsReceived;
			Pushwoosh.Instance.OnInitialized += OnPushwooshInitialized;
			
			// The panel rests at hiddenPosition so the first slide starts from there.
			notificationPanel.localPosition = hiddenPosition;
		}

		private void onRegisteredForPushNotifications(string token) {
			SDK_Manager.Debug("Received token: " + token);
		}

		private void onFailedToRegisteredForPushNotifications(string error) {
			SDK_Manager.Debug("Error ocurred while registering to push notifications: " + error);
		}

		private void OnPushwooshInitialized() {
			SDK_Manager.Debug("Pushwoosh initialized");
		}

		private void onPushNotificationsReceived(string payload) {
			SDK_Manager.Debug("Received push notificaiton: " + payload);

			notificationPanel.gameObject.SetActive(true);
			notificationPanel.GetComponentInChildren<Text>().text = payload;
			StartCoroutine(ShowNotification());
		}

		private IEnumerator ShowNotification() {
			// Each slide lasts half a second: at 0.25 s the Lerp factor is 0.25 / 0.5 = 0.5,
			// halfway between the positions.
			float duration = 0.5f;
			float startTime = Time.time;
			while (Time.time - startTime < duration) {
				// The slide takes duration seconds; Lerp at t = 1 may miss visiblePosition by
				// rounding, so the panel is then set there exactly.
				notificationPanel.localPosition = Vector3.Lerp(hiddenPosition, visiblePosition, (Time.time - startTime) / duration);
				yield return null;
			}
			notificationPanel.localPosition = visiblePosition;

			// The hold time is in seconds of scaled game time, like the Time.time checks.
			yield return new WaitForSeconds(visibleTime);

			startTime = Time.time;
			while (Time.time - startTime < duration) {
				notificationPanel.localPosition = Vector3.Lerp(visiblePosition, hiddenPosition, (Time.time - startTime) / duration);
				yield return null;
			}
			notificationPanel.localPosition = hiddenPosition;

			// The panel is deactivated only after it is back at hiddenPosition.
			notificationPanel.gameObject.SetActive(false);
		}
	}
}
