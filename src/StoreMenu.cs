/*
 * Runs the store screen: a two-hour free-energy timer and a match-point purchase flow paid from
 * the eWallet. On enable it fetches server time and measures the seconds since the "Time" value
 * saved in ObscuredPrefs. Update then advances that count locally about once a second. Claiming
 * energy saves the last fetched server time as the new baseline. A purchase runs BuyMatchPoints
 * (choose amount), ConfirmPurchase (show password), GetPassword (hash and send) and then
 * PurchaseDone; dollarsAmount carries the chosen amount through these steps.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	public class StoreMenu : Menu
	{
		public static StoreMenu Instance;
		public Slider energyBar;
		public GameObject energyFilledButton;
		public GameObject main;
		public GameObject matchPoints;
		public GameObject energyPoints;
		public GameObject matchPointsButton;
		public GameObject energyPointsButton;
		public GameObject passwordPopup;
		public GameObject confirmationPopup;
		public GameObject congratulationsPopup;
		public Image confirmationMoneyBackground;
		public Image confirmationMoneyAmount;
		public Text confirmationText;
		public Text congratulationsName;
		public Text congratulationsText;
		public Sprite moneyBack10;
		public Sprite moneyBack20;
		public Sprite moneyBack30;
		public Sprite moneyBack50;
		public Sprite money10;
		public Sprite money20;
		public Sprite money30;
		public Sprite money50;
		/// <summary>
		/// Seconds elapsed since the saved baseline; 7200 (two hours) means the energy bar is full.
		/// </summary>
		private float currentSeconds;
		/// <summary>
		/// Server time from the latest fetch, kept so AddEnergy can store it as the new baseline.
		/// </summary>
		private int serverSeconds;
		/// <summary>
		/// Accumulates frame time so currentSeconds goes up by one roughly each second.
		/// </summary>
		private float timer;
		/// <summary>
		/// Dollar amount chosen in BuyMatchPoints; it is later sent with the purchase and used for
		/// the reward text.
		/// </summary>
		private int dollarsAmount;
		public void Initialize()
		{
			Instance = this;
			energyFilledButton.SetActive(false);
			energyBar.value = 0;
			currentSeconds = 0;
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			timer = 0;
			// Energy state is recalculated from server time every time the store opens, and the
			// callback fills it in asynchronously.
			SDK_Manager.Instance.GetComponent<GameInformation>().Execute(GotServerTime);
			BackToMain();
		}
		private void GotServerTime(GameInformation req)
		{
			// On either error the bar keeps its previous value.
			if(!string.IsNullOrEmpty(req.error))
			{
				SDK_Manager.Debug (req.error);
				Alerts.GenericMessage(req.error);
				return;
			}
			if(!string.IsNullOrEmpty(req.result.error))
			{
				SDK_Manager.Debug (req.result.error);
				Alerts.GenericMessage(req.result.error);
				return;
			}
			// With no saved baseline the default is 0, so the elapsed time equals the full server
			// time.
			int timeSaved = ObscuredPrefs.GetInt("Time", 0);
			serverSeconds = req.result.ServerTime;
			// Example: saved 1000 and server 4600 gives 3600 elapsed, so the bar shows 3600/7200 =
			// 0.5.
			currentSeconds = req.result.ServerTime - timeSaved;
			if(currentSeconds >= 7200)
			{
				energyBar.value = 1;
				energyFilledButton.SetActive(true);
			}
			else
			{
				energyBar.value = currentSeconds/7200;
				energyFilledButton.SetActive(false);
			}
			
		}
		private void Update()
		{
			timer += Time.deltaTime;
			if(timer > 1)
			{
				// Setting the timer back to 0 drops the fraction past one second, so the count can
				// lag slightly behind real time.
				timer = 0;
				currentSeconds++;
				
				if(currentSeconds >= 7200)
				{
						
					energyBar.value = 1;
					energyFilledButton.SetActive(true);
				}
				else
				{
					energyBar.value = currentSeconds/7200;
				}
			}
			
			
		}
		private void PurchaseDone(bool success, string error)
		{
			if(!string.IsNullOrEmpty(error))
			{
				SDK_Manager.Debug (error);
				Alerts.GenericMessage(error);
				BackToMain();
				return;
			}
			congratulationsPopup.SetActive(true);
			congratulationsName.text = SDK_Manager.Instance.memberName;
			// Each dollar becomes 100 points, so a $20 purchase reports 2000 Match Points.
			congratulationsText.text = "You just added " + (dollarsAmount * 100) + " Match Points to your account!";
			BottomBarScript.Instance.ResetPointsFromAPI();
		}
		private string GetMd5Hash(MD5 md5Hash, string input)
		{
			// Convert the input string to a byte array and compute the hash.
			byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
			
			// Create a new Stringbuilder to collect the bytes
			// and create a string.
			StringBuilder sBuilder = new StringBuilder();
			
			// Loop through each byte of the hashed data 
			// and format each one as a hexadecimal string.
			for (int i = 0; i < data.Length; i++)
			{
				// "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 becomes a
				// 32-character string.
				sBuilder.Append(data[i].ToString("x2"));
			}
			
			// Return the hexadecimal string.
			return sBuilder.ToString();
		}
		
		public void AddEnergy()
		{
			// The baseline is the server time from the last fetch, not advanced by the local
			// Update ticks.
			ObscuredPrefs.SetInt("Time", serverSeconds);
			currentSeconds = 0;
			SDK_Manager.Instance.freePoints = SDK_Manager.Instance.freePoints + 5;
			SDK_Manager.Instance.SaveGamePoints(GamePointType.FreePlayPoints, 5);
			energyFilledButton.SetActive(false);
			BottomBarScript.Instance.ResetPoints();
			Alerts.GenericMessage("Congratulations " + SDK_Manager.Instance.memberName + "\n5 Energy Points Added!\nCome back after 2 hours and click the button again for more!");
			
		}
		public void OpenMatchPointsOptions()
		{
			main.SetActive(false);
			matchPoints.SetActive(true);
		}
		public void OpenEnergyPointsOptions()
		{
			main.SetActive(false);
			energyPoints.SetActive(true);
		}
		public void BackToMain()
		{
			main.SetActive(true);
			matchPoints.SetActive(false);
			energyPoints.SetActive(false);
			matchPointsButton.SetActive(SDK_Manager.Instance.region == SDK_Manager.Regions.MENA);
			energyPointsButton.SetActive(SDK_Manager.Instance.region == 1);
			energyPointsButton.SetActive(false);
			passwordPopup.SetActive(false);
			confirmationPopup.SetActive(false);
			congratulationsPopup.SetActive(false);
		}
		public void BuyFreePoints()
		{
			
		}
		/// <summary>
		/// The amount is stored before the switch. An amount other than 10, 20, 30 or 50 still
		/// opens the popup but leaves the sprites and text from the previous choice.
		/// </summary>
		public void BuyMatchPoints(int amount)
		{
			confirmationPopup.SetActive(true);
			matchPoints.SetActive(false);
			dollarsAmount = amount;
			switch(dollarsAmount)
			{
			case 10:
				confirmationMoneyBackground.sprite = moneyBack10;
				confirmationMoneyAmount.sprite = money10;
				confirmationText.text = "Do you want to purchase $10 of Match Points with your eWallet funds?";
				break;
			case 20:
				confirmationMoneyBackground.sprite = moneyBack20;
				confirmationMoneyAmount.sprite = money20;
				confirmationText.text = "Do you want to purchase $20 of Match Points with your eWallet funds?";
				break;
			case 30:
				confirmationMoneyBackground.sprite = moneyBack30;
				confirmationMoneyAmount.sprite = money30;
				confirmationText.text = "Do you want to purchase $30 of Match Points with your eWallet funds?";
				break;
			case 50:
				confirmationMoneyBackground.sprite = moneyBack50;
				confirmationMoneyAmount.sprite = money50;
				confirmationText.text = "Do you want to purchase $50 of Match Points with your eWallet funds?";
				break;
			default:break;
			}
			
		}
		
		public void GetPassword(InputField passwordInput)
		{
			string encryptedPhrase = string.Empty;
			// The using block disposes the MD5 instance once the hash is computed.
			using(MD5 md5Hash = MD5.Create()) 
			{
				encryptedPhrase = GetMd5Hash(md5Hash, passwordInput.text);
				
			}
			passwordPopup.SetActive(false);
			// The field is cleared before the request is sent, so the plain password does not stay
			// in the input.
			passwordInput.text = string.Empty;
			SDK_Manager.Instance.GetComponent<PurchaseMatchPoints>().Execute(dollarsAmount, encryptedPhrase, PurchaseDone);
		}
		
		public void ConfirmPurchase()
		{
			passwordPopup.SetActive(true);
			confirmationPopup.SetActive(false);
		}
		
		public void Play()
		{
			MenuManager.Instance.SwitchTo(menuManager.main);
		}
	}
}
