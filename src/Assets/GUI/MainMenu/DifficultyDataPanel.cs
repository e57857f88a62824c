/*
 * Indexes serialized DifficultyData rows by GameObject name in Awake, then gets or sets each row's
 * label or value text by that key. An unknown key logs an error, and the getters then return null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.GUI.MainMenu
{
    internal class DifficultyDataPanel : MonoBehaviour
    {
        [SerializeField]
        private List<DifficultyData> _difficultyData = new List<DifficultyData>();

        /// <summary>
        /// Filled only in Awake, so any lookup before Awake runs finds no key.
        /// </summary>
        private Dictionary<string, DifficultyData> _difficultyDataDict = new Dictionary<string, DifficultyData>();

        private void Awake()
        {
            // Dictionary.Add throws on a duplicate name, so a second row with the same name stops
            // the indexing; a null list entry throws too.
            _difficultyData.ForEach(x => { _difficultyDataDict.Add(x.name, x); });
        }

        public string GetValue(string key)
        {
            // With a row named "Health", GetValue("Health") returns its value text, while
            // GetValue("health") logs an error and returns null, since keys are case-sensitive.
            if(_difficultyDataDict.ContainsKey(key))
                return _difficultyDataDict[key].Value.text;
            else
            {
                Debug.LogError("DifficultyData: " + key + " not found");
                return null;
            }
        }

        public void SetValue(string key,string value)
        {
            if(_difficultyDataDict.ContainsKey(key))
                _difficultyDataDict[key].Value.text = value;
            else
            {
                Debug.LogError("DifficultyData: " + key + " not found");
            }
        }

        public string GetLabel(string key)
        {
            if (_difficultyDataDict.ContainsKey(key))
                return _difficultyDataDict[key].Label.text;
            else
            {
                Debug.LogError("DifficultyData: " + key + " not found");
                return null;
            }
        }

        public void SetLabel(string key, string value)
        {
            if (_difficultyDataDict.ContainsKey(key))
                _difficultyDataDict[key].Label.text = value;
            else
            {
                Debug.LogError("DifficultyData: " + key + " not found");
            }
        }
    }
}
