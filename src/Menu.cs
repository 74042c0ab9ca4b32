/*
 * Base for the game's screens: on enable it points the shared music source at this screen's clip
 * and resumes from the clip's saved time. Before switching away or on return it writes the current
 * playback time back into the clip, so the music later resumes where it stopped.
 */
using UnityEngine;

namespace SolneVo
{
    public class Menu : MonoBehaviour
    {
        public MenuManager menuManager;
        public AudioSource music;
        public AudioClipContainer clip;
        public bool lowPassFilter;

        protected AudioLowPassFilter lowPass;

        protected virtual void OnEnable()
        {
            if (music != null)
            {
                // The clip is swapped only when it differs, so moving between screens that share a
                // clip keeps playing without a restart; the saved time is applied after Play.
                if (clip != null && music.clip != clip.clip)
                {
                    music.clip = clip.clip;
                    music.Play();
                    music.time = clip.time;
                }

                // The low-pass filter on the music object is looked up once and cached for later
                // enables.
                if (lowPass == null)
                {
                    lowPass = music.gameObject.GetComponent<AudioLowPassFilter>();
                }

                if (lowPass != null)
                {
                    lowPass.enabled = lowPassFilter;
                }
            }
        }

        public virtual void OnReturn(Menu menu)
        {
            if (clip != null)
            {
                clip.time = music.time;
            }
            gameObject.SetActive(true);
        }

        public void SwitchTo(Menu menu)
        {
            if (menuManager != null)
            {
                if (clip != null)
                {
                    clip.time = music.time;
                }

                menuManager.SwitchTo(menu);
            }
        }

    }

}
