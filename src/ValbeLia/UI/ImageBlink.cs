/*
 * Makes an Image blink. Update checks Time.time against a deadline: the image stays visible for
 * Period seconds, then stays hidden for a fixed half second, and the cycle repeats.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    [RequireComponent(typeof(Image))]
    public class ImageBlink : MonoBehaviour
    {
        private const float BlinkLength = .5f;

        private Image _image;
        private float _nextUpdate;

        public float Period = BlinkLength;

        void Start()
        {
            _image = GetComponent<Image>();
            _nextUpdate = Time.time + Period;
            // A Period below 0.5 s is raised to 0.5 s. The first deadline on the line above
            // already used the unclamped value.
            if (Period < BlinkLength)
                Period = BlinkLength;
        }

        void Update ()
        {
            if (Time.time < _nextUpdate)
                return;

            if (_image.enabled)
            {
                _image.enabled = false;
                // The hidden phase always lasts BlinkLength, whatever Period is.
                _nextUpdate = Time.time + BlinkLength;
            }
            else
            {
                _image.enabled = true;
                _nextUpdate = Time.time + Period;
            }
        }
    }
}
