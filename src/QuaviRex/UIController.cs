/*
 * Runs the end-of-round screen: score display, leaderboard, high-five toggle and reflection text.
 * EndGame posts the score, rebuilds the scoreboard from WebAPI once the post succeeds, sets the
 * high-five sprite and shows the end panel. Guests skip posting and only fetch scores, and their
 * high-five and comment buttons are greyed out. Boolean flags stop each request from being sent
 * again while one is in flight.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Midelio;

namespace QuaviRex
{
    public class UIController : MonoBehaviour
    {
        public Image img;

        public DoozyUI.UIElement endUI;
        public Text score;
        public GameObject scoreEntryPrefab;
        public Transform scoreboardContainer;

        public Image hiFive;
        public Sprite hiFiveUp;
        public Sprite hiFiveDown;

        public InputField reflectionContent;

        public DoozyUI.UIElement reflectionPanel;

        // Disabled for guest users
        public GameObject HighFiveButton;
        public GameObject CommentsButton;



        bool postingScore;
        bool postedScore;
        bool postingReflection;

        /// <summary>
        /// Filled by InitUI from WebAPI; HiFive_OnComplete toggles it, so InitUI must run before a
        /// high five completes.
        /// </summary>
        ResourceInfo resourceInfo;

        

        private void Awake()
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.LandscapeLeft;


            // Disabling the Button component blocks clicks while the grey tint marks the button
            // unavailable; the objects stay visible.
            if (Singleton<InformationController>.Instance.isGuest == true)
            {
                HighFiveButton.GetComponent<Button>().enabled = false;
                HighFiveButton.GetComponent<Image>().color = new Color32(124, 124, 124, 255);

                CommentsButton.GetComponent<Button>().enabled = false;
                CommentsButton.GetComponent<Image>().color = new Color32(124, 124, 124, 255);
            }
        }

        

        public void InitUI()
        {
            if (resourceInfo == null)
            {
                resourceInfo = WebAPI.Instance.resourceInfo;
            }
        }


        
        public void EndGame(string finalScore)
        {
            GuestUserUIHandler.instance.GuestUserTakeOver();
            score.text = finalScore;
            // Set Score
            PostScore();
            // High Five?
            SetHiFive();
            
            endUI.Show(false);
        }

        #region Scoreboard API Calls
        public void GetScores_OnComplete(ScoreResult scoreList)
        {
            // Sorts with the default comparer of the score entry type, so that type decides the
            // displayed order.
            scoreList.scores.Sort();

            foreach (Scores entry in scoreList.scores)
            {
                GameObject go = Instantiate(scoreEntryPrefab, scoreboardContainer);
                ScoreEntry scoreEntry = go.GetComponent<ScoreEntry>();
                scoreEntry.Init(entry.user, entry.score);
            }
        }

        public void PostScore_OnComplete(ScoreResult postResult)
        {
            postingScore = false;
            // postedScore is set even when the result is not "success", so later PostScore calls
            // from a signed-in user send nothing.
            postedScore = true;

            // Get the score list after completion
            if (postResult.result == "success")
            {
                ClearScoreboard();
                WebAPI.Instance.GetScores(GetScores_OnComplete);
            }
        }

        public void ClearScoreboard()
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // the loop and indexing by i reaches every child.
            for (int i = 0; i < scoreboardContainer.childCount; i++)
            {
                Destroy(scoreboardContainer.GetChild(i).gameObject);
            }
        }

        public void PostScore_OnError(WWW www)
        {
            postingScore = false;
            // Clearing both flags after a failure lets the next PostScore call try again.
            postedScore = false;
        }

        public void PostScore()
        {
            if (!postingScore && !postedScore && !Singleton<InformationController>.Instance.isGuest)
            {
                postingScore = true;
                // EndGame has just set score.text from an int, so int.Parse reads the final score
                // back.
                WebAPI.Instance.PostScore(int.Parse(score.text), PostScore_OnComplete, PostScore_OnError);
            }
            else if(Singleton<InformationController>.Instance.isGuest == true)
            {
                ClearScoreboard();
                WebAPI.Instance.GetScores(GetScores_OnComplete);
            }
        }

        #endregion

        #region High Five API Calls
        public void SetHiFive()
        {
            Debug.Log(WebAPI.Instance.resourceInfo.user_hifive);

            // Reads WebAPI's copy, while HiFive_OnComplete flips the copy cached by InitUI; the
            // two match when InitUI cached the same object.
            if (WebAPI.Instance.resourceInfo.user_hifive == true)
            {
                hiFive.sprite = hiFiveUp;
            }
            else
            {
                hiFive.sprite = hiFiveDown;
            }
        }

        public void HiFive()
        {
            if (Singleton<InformationController>.Instance.isGuest == false)
            {
                WebAPI.Instance.PostHiFive(HiFive_OnComplete);
            }
        }

        public void HiFive_OnComplete(WWW www)
        {
            // The state is flipped locally rather than read from the response, which keeps the
            // sprite in step with each completed toggle.
            Debug.Log(www.text);
            // We want to make sure that resourceInfo is also updated
            resourceInfo.user_hifive = !resourceInfo.user_hifive;
            // Change sprite/button
            SetHiFive();
        }
        #endregion

        #region Reflection API Calls
        public void Reflection()
        {
            // The flag drops repeated clicks until the request completes or fails; only success
            // closes the reflection panel and returns to the end panel.
            if (!postingReflection)
            {
                postingReflection = true;
                WebAPI.Instance.PostReflection(reflectionContent.text, Reflection_OnComplete, Reflection_OnError);
            }
        }

        public void Reflection_OnComplete(WWW www)
        {
            Debug.Log(www.text);
            postingReflection = false;
            reflectionPanel.Hide(false);
            endUI.Show(false);
        }

        public void Reflection_OnError(WWW www)
        {
            Debug.Log(www.text);
            postingReflection = false;
        }
        #endregion
    }

}
