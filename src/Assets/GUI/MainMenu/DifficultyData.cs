/*
 * Holds one row's label and value texts; DifficultyDataPanel keys each row by its GameObject name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.GUI.MainMenu
{
    internal class DifficultyData : MonoBehaviour
    {
        [SerializeField]
        private Text label;
        [SerializeField]
        private Text value;

        public Text Label { get { return label; } }
        public Text Value { get { return value; } }
    }

}
