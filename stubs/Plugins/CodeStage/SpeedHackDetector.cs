// Stand-in for the Anti-Cheat Toolkit (ACTk) SpeedHackDetector: a script on a hidden object that, every
// checkInterval seconds of wall clock, compares how far the engine clock (Time.unscaledTime) moved against a
// Stopwatch. A run more than 1.2 times too fast counts a false positive; once there are more than
// maxFalsePositives the callback runs (once) and detection stops; coolDown good checks in a row clear the count.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public class SpeedHackDetector : MonoBehaviour
	{
		readonly System.Diagnostics.Stopwatch wall = System.Diagnostics.Stopwatch.StartNew();
		Action onDetected;
		float interval;
		byte maxFalsePositives;
		int coolDown;
		bool sampled;
		double lastWall;
		float lastEngine;
		int falsePositives;
		int goodChecks;

		public static void StartDetection(Action callback, float checkInterval, byte maxFalsePositives, int coolDown)
		{
			SpeedHackDetector detector = new GameObject("SpeedHackDetector").AddComponent<SpeedHackDetector>();
			detector.onDetected = callback;
			detector.interval = checkInterval;
			detector.maxFalsePositives = maxFalsePositives;
			detector.coolDown = coolDown;
		}

		void Update()
		{
			if (onDetected == null)
			{
				return;
			}
			double now = wall.Elapsed.TotalSeconds;
			if (!sampled)
			{
				sampled = true;
				lastWall = now;
				lastEngine = Time.unscaledTime;
				return;
			}
			if (now - lastWall < interval)
			{
				return;
			}
			double wallMoved = now - lastWall;
			double engineMoved = Time.unscaledTime - lastEngine;
			lastWall = now;
			lastEngine = Time.unscaledTime;
			if (engineMoved > wallMoved * 1.2)
			{
				goodChecks = 0;
				falsePositives++;
				if (falsePositives > maxFalsePositives)
				{
					Action callback = onDetected;
					onDetected = null;
					callback();
				}
			}
			else if (++goodChecks >= coolDown)
			{
				goodChecks = 0;
				falsePositives = 0;
			}
		}
	}
}
