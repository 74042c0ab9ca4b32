using System;
using System.Collections;
using UnityEngine;

namespace SolneVo
{
	/// <summary>
	/// Shared base of the platform web API request components. Each component posts a form to
	/// SDK_Manager's apiUrl + "api/" + its own class name (see stubs/Server/API.md) and reads the
	/// JSON reply into its Result class.
	/// </summary>
	public class SolneVoRequest : MonoBehaviour
	{
		[Serializable]
		public class Reply
		{
			public string error = "";
		}

		/// <summary>
		/// Sends sid, game_id and the name/value pairs in fields. done always gets a reply: on a
		/// network error a new T whose error is "Connection error" (PlacedMenu compares that text).
		/// </summary>
		protected void Post<T>(Action<T> done, params object[] fields) where T : Reply, new()
		{
			WWWForm form = new WWWForm();
			form.AddField("sid", SDK_Manager.Instance.sessionID ?? "");
			form.AddField("game_id", SDK_Manager.Instance.settings.gameID ?? "");
			for (int i = 0; i + 1 < fields.Length; i += 2)
			{
				form.AddField(fields[i].ToString(), fields[i + 1].ToString());
			}
			StartCoroutine(Send(new WWW(SDK_Manager.Instance.apiUrl + "api/" + GetType().Name, form), done));
		}

		IEnumerator Send<T>(WWW www, Action<T> done) where T : Reply, new()
		{
			yield return www;
			T reply;
			if (!string.IsNullOrEmpty(www.error))
			{
				SDK_Manager.Debug(GetType().Name + ": " + www.error);
				reply = new T();
				reply.error = "Connection error";
			}
			else
			{
				reply = JsonUtility.FromJson<T>(www.text);
				if (reply.error == null)
					reply.error = "";
			}
			done(reply);
		}
	}
}
