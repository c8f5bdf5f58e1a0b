/*
 * Offers entry points for scene loading: reload the active scene, load by build index or by name,
 * and return to the game list after clearing WebAPI's current resource.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


namespace QuaviRex
{
    public class SceneController : MonoBehaviour
    {
        public static void HardReset()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        public void ResetScene()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        
        public void LoadScene(int i)
        {
            // Time.timeScale is global and survives scene loads, so it is restored to normal speed
            // first.
            if (Time.timeScale != 1)
            {
                Time.timeScale = 1;
            }
            SceneManager.LoadScene(i);
        }


        public void GetBackToGameList()
        {
            WebAPI.Instance.resourceInfo = null;
            SceneManager.LoadScene("03_Gamelist");
        }
        
        public void LogOutLoadScene(int i)
        {
            SceneManager.LoadScene(i);
        }
    }

}
