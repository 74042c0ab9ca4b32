/*
 * Inspector-set configuration for the SDK and the game, with a global sound toggle and a
 * pass-through that hands a session ID to SDK_Manager. FeatureLocking groups the flags that block
 * game modes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	public class SolneVoSettings : MonoBehaviour
	{
		public string zone;
		public string gameID;
		public bool debugMode;
		public bool gameHandlesPauseMessages;
		public Region regionOverride;
		public bool allowESP;
		public string espLink;
		public bool untimedGame;
		public bool nonScoreGame;
		public bool matchEndWhenFirstPlayerFinish;
		public bool recordMatches;
		public int recordFramesPerSecond;
		public bool adsEnabled;
		public FeatureLocking featureBlocking;
		public bool landscape;
		float soundVolume = 1;

		public enum Region
		{
			DontOverride = 0,
			Region1 = 1,
			Region2 = 2
		}

		void Awake()
		{
			// When recording is on, the frame rate is forced to 1, whatever the inspector set.
			if (recordMatches)
			{
				recordFramesPerSecond = 1;
			}
		}

		public void ReceiveSid(string Sid)
		{
			SDK_Manager.Instance.ReceiveSid(Sid);
		}

		public void ToggleAllSound()
		{
			// Switches between mute and full volume for the whole game through AudioListener.
			soundVolume = (soundVolume == 0) ? 1 : 0;
			AudioListener.volume = soundVolume;
		}
	}

	[System.Serializable]
	public class FeatureLocking
	{
		public bool blockSinglePlayer;
		public bool blockOfflineChallenge;
		public bool blockOnlineChallenge;
		public bool blockSmartMatch;
	}
}
