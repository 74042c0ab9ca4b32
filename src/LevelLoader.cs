/*
 * Loads the scene named by level when OnClick is invoked.
 */
using UnityEngine;

namespace SolneVo
{
    public class LevelLoader : MonoBehaviour {

        public string level;

        void OnClick () {
            
            Application.LoadLevel(level);
        }
    }
}
