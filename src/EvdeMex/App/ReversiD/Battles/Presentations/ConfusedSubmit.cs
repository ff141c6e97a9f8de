/*
 * Shows a game object at a 2D screen location through OverlayParticlesCamera and bobs it up and
 * down while it is active. Show stores the base location, activates the object, registers it with
 * the overlay camera and starts a single floating coroutine. Hide deactivates the object and stops
 * that coroutine. Each frame the coroutine adds a cosine offset to the stored location and ends
 * once the object is inactive.
 */
namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    using System.Collections;
    using EvdeMex.App.ReversiD.Presentations;
    using UnityEngine;

    public class ConfusedSubmit : MonoBehaviour
    {
        Vector2 _location;
        IEnumerator _floating;

        float t;
        float _waveHeight = 4f;
        float _speed = 0.15f;
        
        /// <summary>
        /// The object starts hidden until Show, and its collider is set to a 4-unit cube.
        /// </summary>
        void Awake()
        {
            gameObject.SetActive(false);
            gameObject.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        }

        public void Show(Vector2 loc)
        {
            _location = loc;
            
            gameObject.SetActive(true);
            
            OverlayParticlesCamera.AddGameObject(gameObject, loc);
            StartFloating();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // Clearing _floating matters: deactivation alone ends the loop but leaves _floating
            // set, and StartFloating would then never restart it.
            StopFloating();
        }

        void StartFloating()
        {
            // A repeated Show keeps the running coroutine, so only _location changes.
            if (_floating != null) return;
            _floating = Floating();

            StartCoroutine(_floating);
        }

        void StopFloating()
        {
            if (_floating == null) return;
            
            StopCoroutine(_floating);
            _floating = null;
        }
        
        IEnumerator Floating()
        {
            var g = gameObject;
            while (g.activeSelf)
            {
                var loc = _location;
                
                // The y offset swings between -4 and +4. At 0.15 per frame a full cycle (2π) takes
                // about 42 frames, and t is never reset, so a new Show resumes the old phase.
                loc.y += Mathf.Cos(t) * _waveHeight;
                
                OverlayParticlesCamera.SetGoLocation(gameObject, loc);

                t += _speed;
                
                yield return null;
            }
        }
    }
}
