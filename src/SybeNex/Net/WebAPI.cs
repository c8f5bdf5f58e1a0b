using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using SybeNex.Events;
using SybeNex.Models;
using SybeNex.Utility;
using SybeNex.Utility.Comparers;

namespace SybeNex.Net
{
    /// <summary>
    /// Derives from PrisaLio&lt;WebAPI&gt;, whose static s_Instance starts every coroutine here and
    /// whose s_Lock guards the waitlist check in CreateWebRequest.
    /// </summary>
    public sealed class WebAPI : PrisaLio<WebAPI>
    {
        /// <summary>
        /// Only expires_in is read from this field, as the token lifetime in seconds.
        /// CreateWebRequest compares it with the time elapsed since m_JWTTimeSinceLastVerification.
        /// </summary>
        public OAuth OAuth;

        /// <summary>
        /// Base64 of client ID and secret joined by a colon. It is set in Start, and again by Login
        /// if still empty. It follows the Basic prefix in the auth header of login and refresh
        /// calls.
        /// </summary>
        string clientSecretID = string.Empty;
        /// <summary>
        /// Requests held back while a token step runs. It is created lazily under the lock and
        /// emptied by ExecuteWaitlist after replay.
        /// </summary>
        List<RequestContainer> m_RequestList;
        /// <summary>
        /// Last successful login or token update, set by UpdateJWTAuthTimer. Until then it holds
        /// DateTime's default, so the elapsed time is huge and the first authenticated request
        /// starts a refresh.
        /// </summary>
        DateTime m_JWTTimeSinceLastVerification;
        const float JWT_EXPIRATION_TIME = 60.0f;
        /// <summary>
        /// Step of the token loop in progress. JWTAuthenticationLoop sets it and ExecuteWaitlist
        /// resets it to DefaultStage.
        /// </summary>
        JWTLoop m_currentJWTStage;
        /// <summary>
        /// While true, CreateWebRequest stores every authenticated request instead of sending it.
        /// BegunAuthLoop sets it, and so does an expired token; ExecuteWaitlist clears it.
        /// </summary>
        bool mb_Waitlist;
        bool mb_AuthLoopActive;

        #region API/JSON URLS
        /// <summary>
        /// Paths are relative: each is appended to BASE_URL, or to BASE_JWT_URL for token calls.
        /// Several share a path and differ only by verb, as GET_SCORES and SEND_SCORES do.
        /// </summary>
        private struct WebURLs
        {
            // Production base URL and upload URLs
            public static readonly string BASE_URL = "https://www.learning-platform.example/api/";
            public static readonly string BASE_JWT_URL = "https://www.learning-platform.example/";
            /// <summary>
            /// Serves both the password login and the refresh_token grant; the grant_type field in
            /// the form tells them apart.
            /// </summary>
            public static readonly string AUTHENTICATE = "o/token/";

            //
            // Authentication URLS
            //
            public static readonly string JWT_VERIFY            = "api-token-verify/";
            public static readonly string JWT_REFRESH           = "api-token-refresh/";
            public static readonly string GET_RESOURCES              = "get_resources/";

            public static readonly string GET_USERINFO          = "users_info/"; // Get User Info
            public static readonly string GET_GROUPS            = "users_groups/"; // Get Groups
            public static readonly string GET_GRADES            = "grades/"; // Get Grades
            public static readonly string REGISTER              = "users_register/"; // Register
            public static readonly string FORGOT_PASSWORD       = "forgot_password/"; // Forgot Password
            public static readonly string GET_SCORES            = "scores/"; // Get App Scores
            public static readonly string SEND_SCORES           = "scores/"; // Send App Scores

            public static readonly string SEARCH_GAMES          = "games/"; // Get Apps
            public static readonly string GET_GAME_INFO         = "resources_info/"; // Get App Info
            public static readonly string GET_GAME_COMMENTS     = "reflections/"; // Get App Comments

            public static readonly string GET_KIDS              = "students/"; // Get Kids User Info
            public static readonly string GET_CLASSES           = "classes/"; // Get Classes
            public static readonly string GET_CLASSES_TYPES     = "classestypes/"; // Get Class Types
            public static readonly string GET_REFLECTION_INFO   = "reflections/"; // Get App reflections

            public static readonly string SEND_REFLECTION_INFO  = "reflections/"; // Send App reflections
            public static readonly string ADD_CLASS             = "classes/"; // Add Classes

            public static readonly string GET_BENCHMARKS        = "benchmarks/"; // Get Benchmarks
            public static readonly string GET_BENCHMARKS_LEVELS = "benchmarks_levels/"; // Get Benchmark Levels
            public static readonly string GET_GRADE_SUBJECTS    = "grades_subjects/"; // Get Grade Subjects


            public static readonly string SEND_HIGHFIVE_INFO    = "hifive/"; // Send Highfive
            public static readonly string ADD_KID               = "students_register/"; // Add Kids
            public static readonly string SEND_EDIT_USER_INFO   = "edit_user_profile/"; // Edit User Info
            public static readonly string EDIT_KID              = "edit_student_profile/"; // Edit Kid User
            public static readonly string CREATE_LO             = "create_resource/"; // Create Learning Object
            public static readonly string GET_APPROVER_LIST     = "get_approval_users/"; // Get approval lists
            public static readonly string SEND_APPROVER         = "approval/"; // Send the Approval level
            public static readonly string EDIT_LO               = "edit_resource/"; // Edit Learning Object
            public static readonly string DELETE_LO             = "delete_resource/"; // Delete Learning Object
            public static readonly string CREATE_LO_QUESTION    = "create_question/"; // Create Learning Object Question
            public static readonly string EDIT_LO_QUESTION      = "edit_question/"; // Edit Learning Object Question
            public static readonly string DELETE_LO_QUESTION    = "delete_question/"; // Delete Learning Object Question
            public static readonly string CREATE_PAGE           = "create_page/"; // Create Page
            public static readonly string EDIT_PAGE             = "edit_page/"; // Edit Page
            public static readonly string DELETE_PAGE           = "delete_page/"; // Delete Page
            public static readonly string ASSIGN_LO             = "assignment/"; // Assign Learning Object
            public static readonly string GET_ASSIGNMENTS       = "assignment/"; // Get App Assignments
            public static readonly string COMEPLETE_ASSIGNMENT  = "complete_assignment/"; // Mark Assignment Complete
            public static readonly string CHANGE_STATUS_RESOURCE = "change_status_resource/"; // change LO status
            public static readonly string SEARCH_GRAPHICS_BANK  = "graphics_bank/"; // Search Graphics Bank
            public static readonly string SEARCH_APPROVAL       = "search_approval/"; // Search Approval
            public static readonly string GET_GRAPHICS_BANK_CATAGORIES = "graphics_bank_categories/"; // Get Graphics Bank Categories
            public static readonly string GET_ACCESS_TOKEN_FOR_AUTH_USER = "token_for_auth_user/"; // Get an access token cookie for an authenticated user

        }
        #endregion

        #region API Structs and Enums
        /// <summary>
        /// Holds only the verb enum. CreateWebRequest and JWTAuthenticationLoop return false for
        /// any value other than GET or POST.
        /// </summary>
        private sealed class RequestProperties
        {
            public enum Type { GET, POST };
        }

        /// <summary>
        /// Snapshot of a request queued during a token step: URL, built body string, callback and
        /// creation time. Headers are kept too, but SendRequestFromQueue only checks that they are
        /// non-empty and then rebuilds them, so a replay carries the newest access token.
        /// </summary>
        private sealed class RequestContainer
        {
            RequestProperties.Type m_Type;
            Dictionary<string,string> m_Headers;
            WebCallback m_Callback;
            DateTime m_TimeCreated;
            string m_URL;
            string m_JSON;

            /// <summary>
            /// Arguments come in the order verb, creation time, URL, headers, JSON body, callback,
            /// and each is stored as given.
            /// </summary>
            public RequestContainer(RequestProperties.Type rt,DateTime tc,string u, Dictionary<string,string> h,string j, WebCallback c)
            {
                m_Type = rt;
                m_TimeCreated = tc;
                m_URL = u;
                m_Headers = h;
                m_Callback = c;
                m_JSON = j;
            }

            public string Url
            {
                get { return m_URL; }
            }

            public string JSON{
                get {return m_JSON;}
            }

            public Dictionary<string,string> Headers
            {
                get { return m_Headers; }
            }

            public WebCallback Callback
            {
                get { return m_Callback; }
            }

            public DateTime TimeCreated
            {
                get { return m_TimeCreated; }
            }

            public RequestProperties.Type Type
            {
                get { return m_Type;}
            }
        }

        /// <summary>
        /// DefaultStage means no step is running; JWTAuthenticationLoop treats it as a failure.
        /// </summary>
        private enum JWTLoop
        {
            DefaultStage = 0,
            Verify = 1,
            Refresh = 2,
        }

        #endregion

        #region Singleton Initialization

        /// <summary>
        /// The same two handlers are attached to both success events, in this order, so the token
        /// timer is reset before the waitlist is replayed. A failed check replays it too, so the
        /// queued requests get their answers and later ones are sent again.
        /// </summary>
        protected override void Start()
        {
            // The base start runs first, before the credentials are computed and the handlers
            // attached.
            base.Start();
            // Computed here so login and refresh have the Basic credential ready; Login computes
            // it again if it is still empty.
            clientSecretID = GetClientSecretID();

            SybeNex.Events.Net.OnSuccessfulAuthentication += UpdateJWTAuthTimer;
            SybeNex.Events.Net.OnSuccessfulAuthentication += ExecuteWaitlist;
            // Any JWTUpdateStart, whether from a verify step or a login, makes authenticated sends
            // wait until a completion event clears the flags.
            SybeNex.Events.Net.OnJWTUpdateStart += BegunAuthLoop;
            SybeNex.Events.Net.OnJWTUpdateSuccess += UpdateJWTAuthTimer;
            SybeNex.Events.Net.OnJWTUpdateSuccess += ExecuteWaitlist;
            SybeNex.Events.Net.OnJWTUpdateFailure += ExecuteWaitlist;

        }

        /// <summary>
        /// Removes exactly the six handlers Start added, so the static events stop calling this
        /// instance once it is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            SybeNex.Events.Net.OnSuccessfulAuthentication -= UpdateJWTAuthTimer;
            SybeNex.Events.Net.OnSuccessfulAuthentication -= ExecuteWaitlist;
            SybeNex.Events.Net.OnJWTUpdateSuccess -= UpdateJWTAuthTimer;
            SybeNex.Events.Net.OnJWTUpdateSuccess -= ExecuteWaitlist;
            SybeNex.Events.Net.OnJWTUpdateStart -= BegunAuthLoop;
            SybeNex.Events.Net.OnJWTUpdateFailure -= ExecuteWaitlist;
            base.OnDestroy();
        }


        #endregion

        #region RequestHandling
        /// <summary>
        /// Returns false for null or empty input, a null callback or a missing method-name key. The
        /// name is looked up among non-public instance methods and invoked with the input and
        /// callback; for example, a METHOD_NAME of "GetKids" reaches GetKids. The target edits the
        /// caller's dictionary: it always drops the method-name key and often the game ID.
        /// </summary>
        public bool Request(Dictionary<string,object> input, WebCallback wcb)
        {
            if(input == null)
                return false;
            if(input.Count <= 0)
                return false;
            if(wcb == null)
                return false;
            if(input.ContainsKey(WebKeys.METHOD_NAME) == false)
                return false;
            
            object[] parameters = {input,wcb};

            // Dynamically invoke the method requested all by name.
            MethodInfo m = this.GetType().GetMethod(input[WebKeys.METHOD_NAME].ToString(), BindingFlags.NonPublic | BindingFlags.Instance);
            if(m == null)
                return false;
            
            return (bool)m.Invoke(this, parameters);

        }

        /// <summary>
        /// Skips the verify step and posts the refresh_token grant directly. Returns false when no
        /// access token is stored.
        /// </summary>
        public bool RequestJWTRefresh()
        {
            return JWTAuthenticationLoop(JWTLoop.Refresh);
        }
        #endregion

        #region AccessTokenRefresh

        /// <summary>
        /// Runs one step of the token loop. Verify posts the current token to the verify path, and
        /// Refresh posts a refresh_token grant with Basic credentials. Returns true once the
        /// coroutine is started; the outcome comes later through events, not through this return
        /// value.
        /// </summary>
        bool JWTAuthenticationLoop(JWTLoop loopSection = JWTLoop.Verify)
        {
            // Neither step can run without a stored access token, so this case fails before any
            // stage is recorded.
            if(string.IsNullOrEmpty(PrisaLio<ValleRa>.Instance.GetAccessToken()))
            {
                SybeNex.Events.Net.JWTUpdateFailure();
                return false;
            }

            m_currentJWTStage = loopSection;
            var url = WebURLs.BASE_JWT_URL;

            switch (loopSection)
            {
                case JWTLoop.Verify:
                url+= WebURLs.JWT_VERIFY;
                // Only Verify raises JWTUpdateStart here, which makes BegunAuthLoop hold later
                // authenticated requests. A Refresh started from CreateWebRequest has already set
                // mb_Waitlist itself.
                SybeNex.Events.Net.JWTUpdateStart();
                break;

                case JWTLoop.Refresh:
                url+= WebURLs.AUTHENTICATE;
                break;

                default:
                SybeNex.Events.Net.JWTUpdateFailure();
                return false;
            }

            UTF8Encoding encoding = new UTF8Encoding();
            string jsonString = string.Empty;
            Dictionary<string,string> headers = new Dictionary<string, string>();
            Dictionary<string,object> input = new Dictionary<string,object>();

            // Both steps send the form-encoded content type.
            headers.Add(WebKeys.CONTENT_TYPE, WebValues.CONTENT_TYPE_XFORM);
            WWWForm form = new WWWForm();
            switch (loopSection)
            {
                case JWTLoop.Verify:
                // For Verify, the token goes only into input, which becomes the body string below;
                // form stays empty.
                input.Add(WebKeys.JWTOKEN_POST, PrisaLio<ValleRa>.Instance.GetAccessToken());
                break;

                case JWTLoop.Refresh:
                // For Refresh, the Basic client header is added and the form becomes the body.
                // Input gets grant_type only for the emptiness check below and is not sent.
                headers.Add(WebKeys.JWTOKEN_GET, WebValues.OAUTH_BASIC+clientSecretID);
                input.Add ("grant_type", "refresh_token");
                form.AddField("grant_type", "refresh_token");
                form.AddField("refresh_token", PrisaLio<ValleRa>.Instance.GetRefreshToken());
                break;

                default:
                SybeNex.Events.Net.JWTUpdateFailure();
                return false;
            }


            // An empty serialised string counts as failure for both steps.
            jsonString = PrireTec.CreateJSONString(input);
            if(string.IsNullOrEmpty(jsonString))
            {
                SybeNex.Events.Net.JWTUpdateFailure();
                return false;
            }

            WWW www;

            switch (loopSection)
            {
                case JWTLoop.Verify:
                www = new WWW(url, encoding.GetBytes (jsonString), headers);
                // The coroutine runs on the singleton instance, and OnValidateJWTResponse picks
                // the next step.
                PrisaLio<WebAPI>.s_Instance.StartCoroutine(OnValidateJWTResponse(www));
                break;

                case JWTLoop.Refresh:
                www = new WWW(url, form.data, headers);
                PrisaLio<WebAPI>.s_Instance.StartCoroutine(OnRefreshJWTResponse(www));
                break;

                default:
                SybeNex.Events.Net.JWTUpdateFailure();
                return false;
            }



            return true;

        }

        /// <summary>
        /// Waits for the verify call. Only a reply whose text holds the missing-credentials message
        /// leads to a refresh. A null response and every other reply are reported through
        /// JWTUpdateFailure.
        /// </summary>
        private IEnumerator OnValidateJWTResponse( WWW response)
        {
            // Yielding a WWW suspends the coroutine until the download finishes.
            yield return response;

            if(response == null)
            {
                SybeNex.Events.Net.JWTUpdateFailure();
                yield break;

            }
            if (CheckForTokenFailure(response.text))
            {
                Debug.Log("Signature expired, retrying scored");
                JWTAuthenticationLoop(JWTLoop.Refresh);
            }
            else
            {
                SybeNex.Events.Net.JWTUpdateFailure();
            }

            yield break;
        }

        /// <summary>
        /// Waits for the refresh call. A null response, a non-empty error, or a reply without an
        /// access_token is reported through JWTUpdateFailure. Otherwise both tokens are stored
        /// before JWTUpdateSuccess is called.
        /// </summary>
        private IEnumerator OnRefreshJWTResponse( WWW response)
        {
            yield return response;

            if(response == null || !string.IsNullOrEmpty(response.error))
            {
                SybeNex.Events.Net.JWTUpdateFailure();
                yield break;
            }

            OAuth oauthResponse = new OAuth();
            // FromJsonOverwrite fills only the fields whose names match keys in the reply, so a
            // reply without access_token leaves it empty and fails the next check.
            JsonUtility.FromJsonOverwrite(response.text, oauthResponse);

            if(string.IsNullOrEmpty(oauthResponse.access_token))
            {
                SybeNex.Events.Net.JWTUpdateFailure();
                yield break;
            }

            PrisaLio<ValleRa>.Instance.UpdateAccessToken(oauthResponse.access_token);
            // The stored refresh token is replaced with whatever the reply carried, in the same
            // step as the access token.
            PrisaLio<ValleRa>.Instance.UpdateRefreshToken(oauthResponse.refresh_token);
            SybeNex.Events.Net.JWTUpdateSuccess();
            yield break;
        }

        /// <summary>
        /// Runs after a successful login or refresh, and after a failed verify or refresh. The flags
        /// are cleared before replay so new authenticated requests are no longer queued. The list is
        /// cleared only after every stored request has been sent.
        /// </summary>
        void ExecuteWaitlist()
        {
            mb_AuthLoopActive = false;
            mb_Waitlist = false;
            m_currentJWTStage = JWTLoop.DefaultStage;

            // Requests are sent in queue order. The list is cleared after the loop rather than per
            // item, so it is not changed while foreach walks it.
            if(m_RequestList != null)
            {
                if(m_RequestList.Count > 0)
                {
                    foreach (var request in m_RequestList)
                    {
                        // Each replay reads the access token at send time, so after a failed
                        // refresh the old token is used.
                        SendRequestFromQueue(request);
                    }
                    m_RequestList.Clear();
                }

            }
        }

        /// <summary>
        /// Handler for JWTUpdateStart. From here until ExecuteWaitlist runs, authenticated requests
        /// are stored.
        /// </summary>
        void BegunAuthLoop()
        {
            mb_AuthLoopActive = true;
            mb_Waitlist = true;
        }
        #endregion

        /// <summary>
        /// Reads the first id= value from Application.absoluteURL. Returns 0 when there is no
        /// match, the digits are empty, or they overflow uint; for example, ?id=42&amp;x=1 gives
        /// 42. The pattern is not anchored, so uid=7 also gives 7.
        /// </summary>
        public uint GetGameIDFromAbsoluteURL()
        {
            string url = Application.absoluteURL;

            const string pattern = @"id=(\d*)";
            System.Text.RegularExpressions.Match match = Regex.Match(url,pattern);
            uint game_id = 0;
            if(match.Success)
            {
                uint.TryParse(match.Groups[1].ToString(), out game_id);
            }
            return game_id;
        }

        #region API Methods
        string GetClientSecretID()
        {
            // Joins the client ID and secret with a colon, encodes them as UTF-8, then Base64,
            // which is the credential form of HTTP Basic authentication.
            byte[] bytesToEncode = Encoding.UTF8.GetBytes(Globals.GetClientID() + ":" + Globals.GetClientSecret()); 
            return Convert.ToBase64String(bytesToEncode);
        }

        #region User
        /// <summary>
        /// Sent without a bearer token, so CreateWebRequest adds the Basic client header and
        /// grant_type=password as form fields to the token path. It also raises JWTUpdateStart for
        /// a login.
        /// </summary>
        bool Login(Dictionary<string,object> input, WebCallback wcb)
        {
            if(clientSecretID == string.Empty)
                clientSecretID = GetClientSecretID();

            List<string> necessaryKeyNames = new List<string>{WebKeys.USERNAME,WebKeys.PASSWORD};
            List<string> currentKeyNames = new List<string>(input.Keys);

            // Extra keys are allowed; only a missing required key rejects the call, before
            // anything is sent.
            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;

            string url = WebURLs.BASE_JWT_URL + WebURLs.AUTHENTICATE;
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb,false);


        }

        /// <summary>
        /// Unauthenticated. Because the method name contains Register, CreateWebRequest sends a
        /// form with grant_type=password but no Basic header.
        /// </summary>
        bool Register(Dictionary<string,object> input, WebCallback wcb)
        {
            List<string> necessaryKeyNames = new List<string>{
                WebKeys.USERNAME,
                WebKeys.PASSWORD,
                WebKeys.NAME_FIRST,
                WebKeys.NAME_LAST,
                WebKeys.EMAIL,
                WebKeys.GROUP_ID
            };
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;

            string url = WebURLs.BASE_URL + WebURLs.REGISTER;
            return CreateWebRequest(RequestProperties.Type.POST,url,input, wcb, false);
        }

        /// <summary>
        /// Takes the same header branch as Register, because the name contains ForgotPassword.
        /// </summary>
        bool ForgotPassword(Dictionary<string,object> input, WebCallback wcb)
        {
            List<string> necessaryKeyNames = new List<string>{
                WebKeys.USERNAME,
                WebKeys.EMAIL
            };
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;

            string url = WebURLs.BASE_URL + WebURLs.FORGOT_PASSWORD;
            bool requiresAuth = false;
            return CreateWebRequest(RequestProperties.Type.POST, url, input, wcb, requiresAuth);
        }

        /// <summary>
        /// Uses the default requiresAuthentication of true, so it may wait behind a token refresh.
        /// </summary>
        bool GetUserInfo(Dictionary<string,object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_USERINFO;
            return CreateWebRequest(RequestProperties.Type.GET, url, input, wcb);
        }

        /// <summary>
        /// A GET without a bearer token. It still gets the Basic header, and grant_type is added to
        /// input even though a GET sends no body.
        /// </summary>
        bool GetAccessTokenForAuthUser(Dictionary<string,object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_ACCESS_TOKEN_FOR_AUTH_USER;
            return CreateWebRequest(RequestProperties.Type.GET, url, input, wcb, false);
        }
        #endregion

        #region Groups/Grades
        bool GetUserGroups(Dictionary<string,object> input, WebCallback wcb)
        {
            // The language goes into the query string followed by a slash; for example,
            // GetLanguage returning en gives users_groups/?lang=en/.
            string url = WebURLs.BASE_URL + WebURLs.GET_GROUPS + "?lang=" + PrisaLio<ValleRa>.Instance.GetLanguage() + "/";
            return CreateWebRequest(RequestProperties.Type.GET, url, input, wcb, requiresAuthentication: false);
        }

        bool GetReflections(Dictionary<string, object> input, WebCallback wcb)
        {
            // The game ID moves from the body into the path and is then removed, so it is not sent
            // twice; for example, GAME_ID 12 gives reflections/12/. A missing GAME_ID makes the
            // indexer throw KeyNotFoundException.
            string url = WebURLs.BASE_URL + WebURLs.GET_REFLECTION_INFO + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.GET, url, input, wcb);
        }

        bool SendReflections(Dictionary<string, object> input, WebCallback wcb)
        {
            // Same path as GetReflections; the two differ only in using POST instead of GET.
            string url = WebURLs.BASE_URL + WebURLs.SEND_REFLECTION_INFO + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.POST, url, input, wcb);
        }

        bool SendHighFive(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.SEND_HIGHFIVE_INFO + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.POST, url, input, wcb);
        }

        bool SendApprover(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.SEND_APPROVER;
            return CreateWebRequest(RequestProperties.Type.POST, url, input, wcb);
        }

        bool SearchApprover(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.SEARCH_APPROVAL;
            return CreateWebRequest(RequestProperties.Type.POST, url, input, wcb);
        }

        bool ChangeStatusResource(Dictionary<string, object> input, WebCallback wcb)
        {
            // Follows the same pattern of putting the game ID in the path and removing it from the
            // body.
            string url = WebURLs.BASE_URL + WebURLs.CHANGE_STATUS_RESOURCE + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.POST, url, input, wcb);
        }
        #endregion

        #region Kids/Classes
        bool GetApproverList(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_APPROVER_LIST;
            return CreateWebRequest(RequestProperties.Type.GET, url, input, wcb);
        }

        bool SendUserInfo(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.SEND_EDIT_USER_INFO;
            return CreateWebRequest(RequestProperties.Type.POST, url, input, wcb);
        }
        #endregion

        #region Scores/Info
        bool GetScores(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_SCORES + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.GET, url, input, wcb);
        }

        /// <summary>
        /// Checks for both score and game ID before reading GAME_ID, so a missing ID returns false
        /// instead of throwing. The score stays in the JSON body.
        /// </summary>
        bool SendScore(Dictionary<string,object> input, WebCallback wcb)
        {
            List<string> necessaryKeyNames = new List<string>{WebKeys.SCORE, WebKeys.GAME_ID};
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;

            string url = WebURLs.BASE_URL + WebURLs.SEND_SCORES + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb,true);
        }

        bool SearchGames(Dictionary<string,object> input, WebCallback wcb)
        {
            // Uses POST, so the search filters travel in the JSON body rather than the URL.
            string url = WebURLs.BASE_URL + WebURLs.SEARCH_GAMES;;
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool GetGameInformation(Dictionary<string, object> input, WebCallback wcb)
        {
            var url = WebURLs.BASE_URL + WebURLs.GET_GAME_INFO + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        /// <summary>
        /// Also uses POST, with its filters in the body.
        /// </summary>
        bool GetResources(Dictionary<string, object> input, WebCallback wcb)
        {
            var url = WebURLs.BASE_URL + WebURLs.GET_RESOURCES;
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool GetComments(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_GAME_COMMENTS + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        bool GetKids(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_KIDS;
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        bool GetClasses(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_CLASSES;
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        bool GetClassesTypes(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_CLASSES_TYPES + "?lang=" + PrisaLio<ValleRa>.Instance.GetLanguage() + "/";
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        bool GetGrades(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_GRADES + "?lang=" + PrisaLio<ValleRa>.Instance.GetLanguage() + "/";
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        /// <summary>
        /// Both the class name and the type ID must be present; any other keys are sent as they
        /// are.
        /// </summary>
        bool AddClass(Dictionary<string, object> input, WebCallback wcb)
        {
            List<string> necessaryKeyNames = new List<string>{WebKeys.CLASS_NAME, WebKeys.CLASS_TYPE_ID};
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;
            
            string url = WebURLs.BASE_URL + WebURLs.ADD_CLASS;
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool GetBenchmarks(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_BENCHMARKS + "?lang=" + PrisaLio<ValleRa>.Instance.GetLanguage() + "/";
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        bool GetBenchmarksLevels(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_BENCHMARKS_LEVELS + "?lang=" + PrisaLio<ValleRa>.Instance.GetLanguage() + "/";
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        bool GetGradeSubjects(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_GRADE_SUBJECTS + "?lang=" + PrisaLio<ValleRa>.Instance.GetLanguage() + "/";
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        /// <summary>
        /// All eight keys must be present before the request is built, and all of them are sent in
        /// the body.
        /// </summary>
        bool AddKid(Dictionary<string,object> input, WebCallback wcb)
        {
            List<string> necessaryKeyNames = new List<string>{
                WebKeys.USERNAME, 
                WebKeys.PASSWORD, 
                WebKeys.NAME_FIRST, 
                WebKeys.NAME_LAST, 
                WebKeys.GROUP_ID,
                WebKeys.GRADE_ID,
                WebKeys.LEARNING_TRACK_ID,
                WebKeys.READING_BENCHMARK_ID
            };
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;
            string url = WebURLs.BASE_URL + WebURLs.ADD_KID;
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }


        /// <summary>
        /// Only the student ID is required; other fields are passed through.
        /// </summary>
        bool EditKid(Dictionary<string,object> input, WebCallback wcb)
        {
            List<string> necessaryKeyNames = new List<string>{WebKeys.STUDENT_ID};
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;
            
            string url = WebURLs.BASE_URL + WebURLs.EDIT_KID;
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }
        #endregion

        #region LearningObject

        /// <summary>
        /// Deletion is a POST with the ID in the path and an otherwise ordinary body.
        /// </summary>
        bool DeleteLearningObject(Dictionary<string,object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.DELETE_LO + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        /// <summary>
        /// Any of the six listed keys missing returns false with nothing sent.
        /// </summary>
        bool CreateLearningObject(Dictionary<string, object> input, WebCallback wcb)
        {
            List<string> necessaryKeyNames = new List<string> { 
                WebKeys.TITLE, 
                WebKeys.TYPE_ID,
                WebKeys.DESCRIPTION, 
                WebKeys.LANGUAGE_ID,
                WebKeys.GRADE_ID, 
                WebKeys.SUBJECT_ID };
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;

            string url = WebURLs.BASE_URL + WebURLs.CREATE_LO;
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool EditLearningObject(Dictionary<string,object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.EDIT_LO + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        /// <summary>
        /// GAME_ID is among the required keys, so it is checked before being moved into the path.
        /// </summary>
        bool CreateLearningObjectQuestion(Dictionary<string,object> input, WebCallback wcb)
        {
            List<string> necessaryKeyNames = new List<string>{
                WebKeys.TITLE,
                WebKeys.DESCRIPTION,
                WebKeys.QUESTION_TYPE,
                WebKeys.ANSWER_TYPE,
                WebKeys.DIFFICULTY_LEVEL,
                WebKeys.ORDER,
                WebKeys.CORRECT_ANSWERS,
                WebKeys.INCORRECT_ANSWERS,
                WebKeys.MESSAGE,
                WebKeys.INCORRECT_ANSWER_MESSAGE,
                WebKeys.GAME_ID
            };
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;

            string url = WebURLs.BASE_URL + WebURLs.CREATE_LO_QUESTION + input[WebKeys.GAME_ID] + "/";
            input.Remove(WebKeys.GAME_ID);
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool CreatePage(Dictionary<string,object> input, WebCallback wcb)
        {

            // Uses the literal key resourceID rather than a WebKeys constant. The value goes into
            // the path and is removed; if absent, the indexer throws.
            string url = WebURLs.BASE_URL + WebURLs.CREATE_PAGE + input["resourceID"] + "/";
            input.Remove("resourceID");
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool EditPage(Dictionary<string,object> input, WebCallback wcb)
        {

            // Same as CreatePage, but with the literal key pageID.
            string url = WebURLs.BASE_URL + WebURLs.EDIT_PAGE + input["pageID"] + "/";
            input.Remove("pageID");
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool EditLearningObjectQuestion(Dictionary<string,object> input, WebCallback wcb)
        {
            // The question ID goes into the path and is removed from the body.
            string url = WebURLs.BASE_URL + WebURLs.EDIT_LO_QUESTION + input[WebKeys.QUESTION_ID] + "/";
            input.Remove(WebKeys.QUESTION_ID);
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool DeleteLearningObjectQuestion(Dictionary<string,object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.DELETE_LO_QUESTION + input[WebKeys.QUESTION_ID] + "/";
            input.Remove(WebKeys.QUESTION_ID);
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool DeletePage(Dictionary<string,object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.DELETE_PAGE + input[WebKeys.QUESTION_ID] + "/";
            input.Remove(WebKeys.QUESTION_ID);
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        /// <summary>
        /// The filter comes from Globals, not from input. When GetAppTypeID returns 5, the game ID
        /// from Globals.GetAppID is used; any other type filters by type_id. For example, type 3
        /// gives assignment/?type_id=3/.
        /// </summary>
        bool GetAssignments(Dictionary<string, object> input, WebCallback wcb)
        {
            var type_id = Globals.GetAppTypeID();
            string url = string.Empty;
            if(type_id == 5)
            {
                url = WebURLs.BASE_URL + WebURLs.GET_ASSIGNMENTS + "?game_id=" + Globals.GetAppID() + "/";
            }
            else
            {
                url = WebURLs.BASE_URL + WebURLs.GET_ASSIGNMENTS + "?type_id=" + type_id + "/";
            }
            return CreateWebRequest(RequestProperties.Type.GET,url,input,wcb);
        }

        bool AssignLearningObject(Dictionary<string, object> input, WebCallback wcb)
        {
            // All four keys must be present, including the user IDs and date, before anything is
            // sent.
            List<string> necessaryKeyNames = new List<string> { WebKeys.RESOURCE_ID, WebKeys.USER_IDS, WebKeys.MESSAGE, WebKeys.DATE };
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;

            string url = WebURLs.BASE_URL + WebURLs.ASSIGN_LO;
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool CompleteAssignment(Dictionary<string, object> input, WebCallback wcb)
        {
            List<string> necessaryKeyNames = new List<string> { WebKeys.RESOURCE_ID };
            List<string> currentKeyNames = new List<string>(input.Keys);

            if(!HasRequiredKeys(necessaryKeyNames, currentKeyNames))
                return false;

            string url = WebURLs.BASE_URL + WebURLs.COMEPLETE_ASSIGNMENT;
            return CreateWebRequest(RequestProperties.Type.POST,url,input,wcb);
        }

        bool SearchGraphicsBank(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.SEARCH_GRAPHICS_BANK;
            return CreateWebRequest(RequestProperties.Type.POST, url, input, wcb);
        }

        bool GetGraphicsBankCatagories(Dictionary<string, object> input, WebCallback wcb)
        {
            string url = WebURLs.BASE_URL + WebURLs.GET_GRAPHICS_BANK_CATAGORIES + "?lang=" + PrisaLio<ValleRa>.Instance.GetLanguage() + "/";
            return CreateWebRequest(RequestProperties.Type.GET, url, input, wcb);
        }
        #endregion

        #endregion
        #region WebRequestSendingMechanism

        /// <summary>
        /// Builds and sends one request, or stores it. Authenticated calls get a JSON content type
        /// and a Bearer header. Unauthenticated calls get the form content type and
        /// grant_type=password, plus the Basic client header unless the method name contains
        /// Register or ForgotPassword. Returns false on a null callback, an empty URL, a missing
        /// token or an empty body.
        /// </summary>
        bool CreateWebRequest(RequestProperties.Type type, string url,Dictionary<string,object> input, WebCallback wcb, bool requiresAuthentication = true)
        {
            if(wcb == null)
                return false;

            if(string.IsNullOrEmpty(url))
                return false;

            // Reads the method-name key that Request checks for. It is removed so the name does
            // not reach the body; calling this method directly without the key makes the indexer
            // throw.
            string method_name = input[WebKeys.METHOD_NAME].ToString();
            input.Remove(WebKeys.METHOD_NAME);
            var headers = new Dictionary<string,string>();
            var encoding = new UTF8Encoding();
            string jsonString = string.Empty;
            WWWForm form = new WWWForm();

            if(requiresAuthentication)
            {
                headers.Add(WebKeys.CONTENT_TYPE, WebValues.CONTENT_TYPE_JSON);
                // A missing token returns false at once, without storing the request or starting a
                // refresh.
                if(string.IsNullOrEmpty(PrisaLio<ValleRa>.Instance.GetAccessToken()))
                {
                    return false;
                }
                headers.Add(WebKeys.JWTOKEN_GET, WebValues.OAUTH_BEARER + PrisaLio<ValleRa>.Instance.GetAccessToken());
            }
            else
            {
                // Matched by substring, so any method name containing these words takes this
                // branch.
                if(method_name.Contains("Register") || method_name.Contains("ForgotPassword"))
                {
                    headers.Add(WebKeys.CONTENT_TYPE, WebValues.CONTENT_TYPE_XFORM);
                    // Dictionary.Add throws if the caller already supplied grant_type.
                    input.Add("grant_type", "password");
                }
                else
                {
                    headers.Add(WebKeys.CONTENT_TYPE, WebValues.CONTENT_TYPE_XFORM);
                    headers.Add(WebKeys.JWTOKEN_GET, WebValues.OAUTH_BASIC+clientSecretID);
                    input.Add ("grant_type", "password");
                }

            }

            // The language is added to the body only for POST. Several GET methods above put it in
            // the URL themselves. Add throws if input already holds the language key.
            if(!string.IsNullOrEmpty(PrisaLio<ValleRa>.Instance.GetLanguage()))
            {
                switch (type)
                {
                    case RequestProperties.Type.GET:

                        break;

                    case RequestProperties.Type.POST:
                        if(input == null)
                            input = new Dictionary<string, object>();
                        input.Add(WebKeys.USER_LANGUAGE,PrisaLio<ValleRa>.Instance.GetLanguage());
                        break;
                }
            }

            switch (type)
            {
                case RequestProperties.Type.GET:
                    if(string.IsNullOrEmpty(url))
                        return false;
                    break;
                
                case RequestProperties.Type.POST:
                    // The same input fills both the JSON string and the form. Authenticated POSTs
                    // send the JSON; unauthenticated ones send the form. A null value in input
                    // would make ToString throw.
                    jsonString = PrireTec.CreateJSONString(input);
                    if(string.IsNullOrEmpty(jsonString))
                        return false;
                    foreach (var pair in input)
                    {
                        form.AddField(pair.Key, pair.Value.ToString());
                    }
                    break;

                default:
                    return false;
            }

            // Built before the authentication checks, so it can be stored in the waitlist as it
            // is.
            var requestContainer = new RequestContainer (type, DateTime.Now, url, headers, jsonString, wcb);

            // LEAVE THIS TO PREVENT WAITLIST ATTEMPTING A LOOP WHILE REQUESTING AUTHENTICATION. 
            if(requiresAuthentication)
            {
                // Lock the thread for a safe request
                lock(SybeNex.Utility.PrisaLio<WebAPI>.s_Lock)
                {
                    // If there is an loop occurring log it, and then execute it when complete.
                    if(mb_Waitlist)
                    {
                        if(m_RequestList == null)
                            m_RequestList = new List<RequestContainer>();
                        m_RequestList.Add(requestContainer);
                        return true;
                    }

                    DateTime dtNow = DateTime.Now; 
                    TimeSpan result = dtNow - m_JWTTimeSinceLastVerification;
                    var totalMil = dtNow.Subtract( m_JWTTimeSinceLastVerification).Milliseconds;


                    // Else if the token is expired begin the loop.
                    if(result.TotalSeconds >= OAuth.expires_in)
                    {
                        mb_Waitlist = true;
                        if(m_RequestList == null)
                            m_RequestList = new List<RequestContainer>();
                        m_RequestList.Add(requestContainer);


                        // The result of the refresh step becomes this call's result, and the
                        // request stays stored either way.
                        return JWTAuthenticationLoop(JWTLoop.Refresh);
                    }

                }
            }


            // A login reuses the waitlist: JWTUpdateStart makes later authenticated requests wait
            // until an authentication event replays them.
            if(method_name == WebValues.METHOD_LOGIN)
            {
                SybeNex.Events.Net.JWTUpdateStart();
            }

            WWW www;
            switch (type)
            {
                case RequestProperties.Type.GET:
                    // A null body makes WWW issue a GET. Input is not added to the URL here.
                    www = new WWW(url, null, headers);
                    break;
                
                case RequestProperties.Type.POST:
                    if( requiresAuthentication)
                    {
                        www = new WWW(url, encoding.GetBytes (jsonString), headers);
                    }
                    else
                    {
                        www = new WWW(url, form.data, headers);
                    }

                    break;

                default:
                    
                    return false;
            }

            //Make sure the main thread catches it.
            PrisaLio<WebAPI>.s_Instance.StartCoroutine(wcb.Invoke (www));
            requestContainer = null;

            return true;
        }

        /// <summary>
        /// Replays a stored request with fresh headers: the JSON content type, and a Bearer header
        /// with the token current at replay time. A request with an empty URL, no stored headers,
        /// no callback, or a POST with an empty body is dropped silently, and its callback never
        /// runs.
        /// </summary>
        void SendRequestFromQueue(RequestContainer rc)
        {
            if(string.IsNullOrEmpty(rc.Url))
                return;
            if(rc.Headers == null)
                return;
            if(rc.Headers.Count <= 0)
                return;
            if(rc.Callback == null)
                return;

            var headers = new Dictionary<string,string>();
            headers.Add(WebKeys.CONTENT_TYPE, WebValues.CONTENT_TYPE_JSON);
            headers.Add(WebKeys.JWTOKEN_GET, WebValues.OAUTH_BEARER + PrisaLio<ValleRa>.Instance.GetAccessToken());

            WWW www;
            
            if(rc.Type == WebAPI.RequestProperties.Type.POST)
            {
                if(string.IsNullOrEmpty(rc.JSON))
                    return;
                var encoder = new UTF8Encoding();
                www = new WWW(rc.Url, encoder.GetBytes (rc.JSON), headers);
            }
            else
            {
                www = new WWW(rc.Url, null, headers);
            }



            //Make sure the main thread catches it.
            PrisaLio<WebAPI>.s_Instance.StartCoroutine(rc.Callback.Invoke (www));
        }

        /// <summary>
        /// Marks the start of the token lifetime that CreateWebRequest measures against
        /// OAuth.expires_in.
        /// </summary>
        void UpdateJWTAuthTimer()
        {
            m_JWTTimeSinceLastVerification = DateTime.Now;
        }
        #endregion

        #region Utility
        /// <summary>
        /// Crosses each available key off the required list and passes when nothing is left. For
        /// example, required {username, password} with keys {username, email} leaves password, so
        /// the result is false. The required list is emptied in place. The break after Remove stops
        /// the inner foreach from going on over the changed list.
        /// </summary>
        bool HasRequiredKeys(List<string> required,List<string> available)
        {
            foreach (var avail in available) 
            {
                foreach (var req in required)
                {
                    if(avail == req)
                    {
                        required.Remove(req);
                        break;
                    }
                }
            }

            return required.Count <=0;
        }

        string CreateFilteredURL(string baseURL, Dictionary<string,object> input)
        {
            if(input == null)
                return baseURL;
            if(input.Count <= 0)
                return baseURL;

            int i = 0;
            var filteredString = baseURL + "?";
            foreach (var pair in input) 
            {
                if(i > 0)
                    filteredString += "&";

                filteredString += pair.Key;
                filteredString += "=";
                filteredString += pair.Value.ToString();
                ++i;
            }

            return filteredString;
        }

        /// <summary>
        /// A plain substring test on the reply text, used by OnValidateJWTResponse to decide
        /// whether to refresh; a null reply would throw.
        /// </summary>
        public bool CheckForTokenFailure(string jsonResponse)
        {
            return jsonResponse.Contains("Authentication credentials were not provided");
        }
        #endregion

    }
}
