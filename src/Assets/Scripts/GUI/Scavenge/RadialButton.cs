/*
 * Hold-to-restart button: while it is pressed, a coroutine advances a timer each frame, sets the
 * radial image fill and reports progress, and on release another coroutine winds the timer back at
 * double speed. If the timer passes _time while the button is still held, it fires the release
 * callback and asks GameFlow to restart the game. Press and release each stop any running
 * coroutine first, so only one runs at a time and the timer carries on from its current value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.GUI.Scavenge
{
    public class RadialButton : Button, IPointerDownHandler, IPointerUpHandler
    {
        private float CurrentTime { get; set; }
        [SerializeField]
        public PauseMenuControl _pauseControl;

        [SerializeField]
        public GameFlow _gameFlow;

        [SerializeField]
        public float _time;

        [SerializeField]
        public Image _radialImage;
        [SerializeField]
        public EventSystem _eventSystem;

        /// <summary>
        /// The delegates start as empty lambdas, so they can be invoked without null checks even
        /// when no one has subscribed.
        /// </summary>
        public System.Action<float> onProgress = (progress)=> { };
        public System.Action onMouseDown = () => { };
        public System.Action onMouseUp = () => { };

        protected override void Start()
        {
            CurrentTime = 0; 
            if (_radialImage)
                _radialImage.fillAmount = 0;

            if(!_pauseControl)
                _pauseControl = FindObjectOfType<PauseMenuControl>();
            if(!_gameFlow)
                _gameFlow = FindObjectOfType<GameFlow>();

            base.Start();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            StopAllCoroutines();
            StartCoroutine(PointerDown());
            onMouseDown();
            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            StopAllCoroutines();
            StartCoroutine(PointerUp());
            onMouseUp();
            base.OnPointerUp(eventData);
        }

        private IEnumerator PointerDown()
        {
            // The loop ends only once CurrentTime goes past _time. For example, with _time 2 the
            // button needs just over 2 seconds of holding, and the progress passed on the last
            // step can be slightly above 1.
            while (CurrentTime <= _time)
            {
                CurrentTime += Time.deltaTime;
                if (_radialImage)
                    _radialImage.fillAmount = CurrentTime / _time;
                onProgress(CurrentTime / _time);
                yield return null;
            }

            onMouseUp();
            _gameFlow.RestartGame();
            
            
        }


        private IEnumerator PointerUp()
        {
            while (CurrentTime > 0)
            {
                CurrentTime -= Time.deltaTime* 2f;
                if (_radialImage)
                    _radialImage.fillAmount = CurrentTime / _time;
                yield return null;
            }
        }

    }
}
