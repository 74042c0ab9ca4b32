using UnityEngine;

namespace SolneVo
{
	/// <summary>
	/// A menu's music clip and the position it was left at; screens sharing one container resume
	/// the clip where it stopped.
	/// </summary>
	public class AudioClipContainer : Object
	{
		public AudioClip clip;
		public float time;
	}
}
