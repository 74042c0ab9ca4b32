/*
 * While enabled, spins image about its forward axis at rotationSpeed degrees per second and shows
 * closeButton once more than 15 seconds have passed. OnEnable hides the button and restarts that
 * count each time the page appears.
 */
using UnityEngine;

namespace SolneVo
{
    public class LoadingPage : MonoBehaviour {

        public Transform image;
        public float rotationSpeed;
        public GameObject closeButton;
        private float timer;

        private void OnEnable()
        {
            closeButton.SetActive(false);
            timer = 0f;
        }

        private void Update()
        {
            image.Rotate(Vector3.forward, -rotationSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            if (timer > 15f)
            {
                closeButton.SetActive(true);
            }
        }

    }
}
