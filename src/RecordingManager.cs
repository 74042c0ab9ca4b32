/*
 * Keeps a static Instance set in Awake and offers static Record and StopRecording entry points;
 * PlacedMenu calls StopRecording when results open with match recording enabled.
 */
using UnityEngine;

namespace SolneVo
{
    public class RecordingManager : MonoBehaviour
    {
        public static RecordingManager Instance;

        int currentIndex = 0;
        private float scale;
        private float waitTime;
        int width, height;

        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            if (SDK_Manager.Instance.settings.recordMatches)
            {
            }
        }

        public static void Record()
        {
        }

        public static void StopRecording()
        {
        }
    }
}
