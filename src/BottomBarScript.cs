/*
 * Shows the member's points as SDK_Manager holds them. Initialize sets the static Instance that
 * other classes call through. ResetPoints copies the cached free, match and reward points and cash
 * into the labels, and ResetPointsFromAPI asks SDK_Manager to read them again from the server. The
 * not-enough messages hide the loading indicator and open a generic popup whose close switches to
 * the store menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	/// <summary>
	/// The bottom bar with the member's points; its messages for too few points lead to the store.
	/// </summary>
	public class BottomBarScript : MonoBehaviour
	{
		public static BottomBarScript Instance;

		public Text freePointsText;
		public Text matchPointsText;
		public Text rewardPointsText;
		public Text cashText;

		public void Initialize()
		{
			Instance = this;
		}

		public void ResetPoints()
		{
			SDK_Manager sdk = SDK_Manager.Instance;
			freePointsText.text = sdk.freePoints.ToString();
			matchPointsText.text = sdk.matchPoints.ToString();
			rewardPointsText.text = sdk.rewardPoints.ToString();
			// Cash gets a dollar sign: 12 shows as "$12".
			cashText.text = "$" + sdk.cash;
		}

		public void ResetPointsFromAPI()
		{
			SDK_Manager.Instance.CheckPlayerGamePoints(null, null);
		}

		public void NotEnoughFreePoints()
		{
			SDK_Manager.Instance.loading.SetActive(false);
			Alerts.GenericMessage("You don't have enough Energy Points to play this match.\nGet more Energy Points in the Store", GoToStore);
		}

		/// <summary>
		/// The caller works out missing; Alerts passes prize × 60 minus the current match points.
		/// </summary>
		public void NotEnoughMatchPoints(int missing)
		{
			SDK_Manager.Instance.loading.SetActive(false);
			Alerts.GenericMessage("You need " + missing + " more Match Points to play this match.\nGet more Match Points in the Store", GoToStore);
		}

		void GoToStore()
		{
			MenuManager.Instance.SwitchTo(MenuManager.Instance.store);
		}
	}
}
