/*
 * Fills one scoreboard row with a player name and a score shown as text.
 */
using UnityEngine;
using UnityEngine.UI;


namespace QuaviRex
{
    public class ScoreEntry : MonoBehaviour
    {
        [SerializeField] Text playerName;
        [SerializeField] Text scoreValue;


        public void Init(string name, int value)
        {
            playerName.text = name;
            scoreValue.text = value.ToString();
        }
    }

}
