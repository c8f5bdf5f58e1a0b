/*
 * Singleton exposing the "Stand Alone" PlayerPrefs integer as StandAloneMode. Start sets it to 1
 * after the base start, and Update prints it every frame.
 */
using UnityEngine;
using SybeNex.Utility;

namespace SybeNex
{
	public class PlayerPrefManager : GeniuSingleton<PlayerPrefManager>
	{
		protected override void Start()
		{
			base.Start();
			StandAloneMode = 1;
		}

		void Update()
		{
			print(StandAloneMode);
		}

		public void GetPlayerPrefValue(string key)
		{

		}

		public int StandAloneMode {
            get {
                // GetInt returns 0 when the key has never been set.
                return PlayerPrefs.GetInt("Stand Alone");
            }
            set {
                PlayerPrefs.SetInt("Stand Alone", value);
            }
        }
	}
}
