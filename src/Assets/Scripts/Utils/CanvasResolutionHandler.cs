/*
 * After each scene load, sets the CanvasScaler's width/height match from the screen's aspect
 * ratio, except in the scenes listed in SceneNames. The object survives scene loads, so the
 * sceneLoaded handler keeps firing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace Assets.Scripts.Utils
{
    public class CanvasResolutionHandler : MonoBehaviour
    {
        /// <summary>
        /// Checked in order, and the first entry whose ratio the screen reaches wins, so the
        /// entries must run from the highest ratio to the lowest.
        /// </summary>
        private List<RatioCanvasMatch> ratioCanvasMatch = new List<RatioCanvasMatch>()
        {
            new RatioCanvasMatch()
            {
                ratio = 2f + 0.05f,
                match = 1f,
            },
            new RatioCanvasMatch()
            {
                ratio = 2f,
                match = 0.95f,
            }
        };

        List<string> SceneNames = new List<string>()
        {
            "startup",
            "simple_intro",
            "loading",
            "conclusion",
        };

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }

        void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
        {
            var scaler = FindObjectOfType<CanvasScaler>();
            if (scaler)
            {
                var aspectRatio = (float)Screen.width / Screen.height;

                foreach (var item in ratioCanvasMatch)
                {
                    if (!SceneNames.Contains(scene.name))
                    {
                        // At 2400x1080 (about 2.22) the first entry gives 1. At 2160x1080 (exactly
                        // 2.0) the second gives 0.95. At 1920x1080 (about 1.78) nothing matches
                        // and the scaler keeps its current value.
                        if(aspectRatio >= item.ratio)
                        {
                            scaler.matchWidthOrHeight = item.match;
                            break;
                        }
                    }
                }
            }
        }

        class RatioCanvasMatch
        {
            [SerializeField]
            public float ratio;
            [SerializeField]
            public float match;
        }
    }
}
