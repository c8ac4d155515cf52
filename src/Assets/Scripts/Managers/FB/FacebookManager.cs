/*
 * Queues Facebook SDK work and runs it one operation at a time, and keeps the data it fetches. The
 * public methods wrap each request in a nested operation object and append it to m_OperationList.
 * Most of them first check that a session exists. Update starts the operation at the head of the
 * list, then waits until that operation calls Finish from its SDK callback before it removes it.
 * An operation that is still running is also removed after 20 seconds, or when the app regains
 * focus. Fetched users go into the shared m_AllUsersFetched cache, and FacebookUser stores each
 * user's parsed Graph fields and delivers the profile picture to whoever is waiting for it.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO.MiniJSON;

public class FacebookManager : Singleton<FacebookManager>
{
    /// <summary>
    /// Outcome passed to FBCallback. Cancellation is kept separate from failure, so callers can
    /// tell a dismissed dialog from an error.
    /// </summary>
    public enum CBRESULT
    {
        CB_SUCCESS,
        CB_FAILED,
        CB_CANCELLED
    }

    /// <summary>
    /// The error text goes with CB_FAILED. The login operations pass string.Empty on success and
    /// cancel, while the share, invite and request operations pass the SDK's Error as it is.
    /// </summary>
    public delegate void FBCallback(CBRESULT i_Result, string i_Error);
    public delegate void FBJSONCallback(string i_JSON);
    public delegate void FBProfilePictureCallback(Texture2D i_Texture);
    public delegate void FBRegularCallback();

    #region Members
    /// <summary>
    /// Set only once FB reports it is initialized, in Start or Facebook_InitCB. Login refuses to
    /// queue anything while this is false.
    /// </summary>
    [HideInInspector]
    public bool m_FacebookInitiated;
    [HideInInspector]
    public string m_FacebookAppID = string.Empty;

    /// <summary>
    /// True while m_OperationList[0] has been executed and Update is waiting for it. It is reset
    /// whenever the head is removed or the queue is cleared.
    /// </summary>
    private bool m_OperationStarted;
    private FacebookUser m_User = new FacebookUser();
    private List<FacebookUser> m_FriendList = new List<FacebookUser>();
    /// <summary>
    /// Users parsed from Graph responses, keyed by Facebook ID, plus the key "me" for the logged-in
    /// user. Entries are only added, never replaced, and ClearAllOperations does not empty this
    /// cache.
    /// </summary>
    private Dictionary<string, FacebookUser> m_AllUsersFetched = new Dictionary<string, FacebookUser>();
    /// <summary>
    /// First-in first-out queue. Only index 0 runs, and Update removes it once IsFinished returns
    /// true.
    /// </summary>
    private List<FBAsyncOperation> m_OperationList = new List<FBAsyncOperation>();
    /// <summary>
    /// Time.time at the moment the head operation was executed. Update measures the 20 second
    /// timeout from this value.
    /// </summary>
    private float m_TimeStarted;

    /// <summary>
    /// Requested both by the first login and by FB_AddReadPermissions. HasPermision loops over it
    /// without a null check, so it must be set before that call.
    /// </summary>
    public string[] m_ReadPermissionList;

    #endregion

    #region CALLBACKS

    public FacebookDelegate<IGraphResult> m_ApiCallback;
    public FacebookDelegate<IAppRequestResult> m_AppRequestCallback;
    public FacebookDelegate<IShareResult> m_FeedShareCallback;
    public FacebookDelegate<ILoginResult> m_LoginCallback;
    private Action<bool> m_CompletedFetchAllFBInfos;

    #endregion 

    /// <summary>
    /// Base of every queued operation. Execute starts the work, and the subclass must call Finish,
    /// either at once or from its SDK callback, so that Update can remove it from the queue.
    /// </summary>
    private abstract class FBAsyncOperation
    {
        public FBCallback m_EndCallback;
        private bool m_Finished;

        public FBAsyncOperation()
        {
            m_Finished = false;
        }

        /// <summary>
        /// Virtual so that FB_GetFriendList can report its results at the moment it finishes.
        /// </summary>
        protected virtual void Finish()
        {
            m_Finished = true;
        }

        public abstract void Execute();

        public bool IsFinished()
        {
            return m_Finished;
        }
    }

    private class FB_LoginOP : FBAsyncOperation
    {
        //Login if necessary

        public FB_LoginOP(FBCallback i_EndCallback)
        {
            // Null is replaced with an empty delegate, so the null check in LoginCallback always
            // passes.
            m_EndCallback = i_EndCallback ?? delegate { };
        }

        public override void Execute()
        {
            // Already logged in: the operation finishes at once and m_EndCallback is not called.
            if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
            {
                Finish();
                return;
            }

            FB.LogInWithReadPermissions(Singleton<FacebookManager>.Instance.m_ReadPermissionList, LoginCallback);
        }

        private void LoginCallback(ILoginResult i_Result)
        {
            // goOn becomes true only on the success branch. On a null result, an error, a cancel
            // or an empty raw result, the whole queue is cleared after Finish, so operations
            // queued behind the login, such as the fetches, are dropped rather than run without a
            // session.
            bool goOn = false;
            if (m_EndCallback != null)
            {
                if (i_Result == null)
                {
                    m_EndCallback(CBRESULT.CB_FAILED, "Null response");
                }
                else if (i_Result.Error != null)
                {
                    m_EndCallback(CBRESULT.CB_FAILED, i_Result.Error);
                }
                else if (i_Result.Cancelled)
                {
                    m_EndCallback(CBRESULT.CB_CANCELLED, string.Empty);
                }
                else if (string.IsNullOrEmpty(i_Result.RawResult))
                {
                    m_EndCallback(CBRESULT.CB_FAILED, "Empty response");
                }
                else
                {
                    goOn = true;
                    m_EndCallback(CBRESULT.CB_SUCCESS, string.Empty);
                }
            }

            Finish();

            if (goOn == false)
                Singleton<FacebookManager>.Instance.ClearAllOperations();
        }
    }

    /// <summary>
    /// Requests m_ReadPermissionList again even when a session already exists. Results map to
    /// CBRESULT the same way as in FB_LoginOP, but a failure here does not clear the queue.
    /// </summary>
    private class FB_AddReadPermissions : FBAsyncOperation
    {
        public FB_AddReadPermissions(FBCallback i_EndCallback)
        {
            m_EndCallback = i_EndCallback;
        }

        public override void Execute()
        {
            FB.LogInWithReadPermissions(Singleton<FacebookManager>.Instance.m_ReadPermissionList, LoginCallback);
        }

        private void LoginCallback(ILoginResult i_Result)
        {
            if(m_EndCallback != null)
            {
                if (i_Result == null)
                {
                    m_EndCallback(CBRESULT.CB_FAILED, "Null response");
                }
                else if (i_Result.Error != null)
                {
                    m_EndCallback(CBRESULT.CB_FAILED, i_Result.Error);
                }
                else if (i_Result.Cancelled)
                {
                    m_EndCallback(CBRESULT.CB_CANCELLED, string.Empty);
                }
                else if (string.IsNullOrEmpty(i_Result.RawResult))
                {
                    m_EndCallback(CBRESULT.CB_FAILED, "Empty response");
                }
                else
                {
                    m_EndCallback(CBRESULT.CB_SUCCESS, string.Empty);
                }
            }

            Finish();
        }
    }

    private class FB_LogoutOP : FBAsyncOperation
    {
        private FBRegularCallback m_LogoutDone;

        public FB_LogoutOP(FBRegularCallback i_EndCallback)
        {
            m_LogoutDone = i_EndCallback;
        }

        /// <summary>
        /// Runs entirely within a single Update frame: it logs out, empties the queue (this
        /// operation included), marks itself finished and then notifies the caller. On the next
        /// frame Update finds an empty list.
        /// </summary>
        public override void Execute()
        {
            FB.LogOut();
            Singleton<FacebookManager>.Instance.ClearAllOperations();
            Finish();

            if(m_LogoutDone != null)
            {
                m_LogoutDone();
            }
        }
    }

    private class FB_FetchUserInfos : FBAsyncOperation
    {
        private FacebookUser m_User;
        int m_Fetch;
        /// <summary>
        /// The user object is held by reference, and FetchMyFBInfos fills its fields in place. That
        /// is how the manager's m_User receives the data when FetchAllFBInfos passes it in.
        /// </summary>
        public FB_FetchUserInfos(FBCallback i_EndCallback, ref FacebookUser i_User)
        {
            m_EndCallback = i_EndCallback;
            m_User = i_User;
            m_Fetch = 0;
        }


        public override void Execute()
        {
            // No connection reported by LoginManager: the caller is told of the failure and the
            // operation finishes with no Graph call.
            if (!Singleton<LoginManager>.Instance.IsFacebookConnected())
            {
                if (m_EndCallback != null)
                    m_EndCallback(CBRESULT.CB_FAILED, "ERROR: User not connected");

                Finish();
            }
            else if (Singleton<FacebookManager>.Instance.m_AllUsersFetched.ContainsKey("me"))
            { 
                // Already fetched: the cached "me" entry is reused and success is reported without
                // a network call.
                m_User = Singleton<FacebookManager>.Instance.m_AllUsersFetched["me"];

                if (m_EndCallback != null)
                    m_EndCallback(CBRESULT.CB_SUCCESS, string.Empty);

                Finish();
            }
            else
            {
                // Graph query for the logged-in user's id, name, location, first and last name,
                // and a 200x200 picture.
                string query = "me?fields=id,name,location,first_name,last_name,picture.width(200).height(200)";
                FB.API(query, HttpMethod.GET, FetchMeCallback);
            }
        }

        /// <summary>
        /// The fields are parsed and the picture download starts first. This operation is finished
        /// by the download's completion callback, not here. On success the user is cached under
        /// both "me" and its ID. On an error, failure is reported and the SDK session is logged
        /// out.
        /// </summary>
        private void FetchMeCallback(IGraphResult i_Result)
        {
            FetchMyFBInfos(i_Result, m_User);
            m_Fetch++;

            if (i_Result.Error == null && Singleton<FacebookManager>.Instance.m_AllUsersFetched.ContainsKey("me") == false)
            {
                Singleton<FacebookManager>.Instance.m_AllUsersFetched.Add("me", m_User);
            }

            if(i_Result.Error == null && Singleton<FacebookManager>.Instance.m_AllUsersFetched.ContainsKey(m_User.m_FacebookID) == false)
            {
                Singleton<FacebookManager>.Instance.m_AllUsersFetched.Add(m_User.m_FacebookID, m_User);
            }


            if (i_Result.Error != null)
            {
                if (m_EndCallback != null)
                    m_EndCallback(CBRESULT.CB_FAILED, i_Result.Error);

                FB.LogOut();
            }
            else
            {
                if (m_EndCallback != null)
                    m_EndCallback(CBRESULT.CB_SUCCESS, string.Empty);
            }
        }
        /// <summary>
        /// Only a non-empty RawResult is parsed. DownloadPic then calls Finish and afterwards
        /// ProfilePictureLoaded. With an empty picture link it calls both at once.
        /// </summary>
        private void FetchMyFBInfos(IGraphResult i_Result, FacebookUser i_User)
        {
            string res = i_Result.RawResult;
            if (!string.IsNullOrEmpty(res))
            {
                var fbInfos = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(res);
                i_User.SetFBInfos(fbInfos);

                Singleton<FacebookManager>.Instance.DownloadPic(i_User.m_PicLink, Finish, i_User.ProfilePictureLoaded);
            }
        }
    }

    /// <summary>
    /// Fetches one user by ID. m_FinishCallback is called without a null check, with the user, or
    /// with null when not connected.
    /// </summary>
    private class FB_FetchUser : FBAsyncOperation
    {
        private FacebookUser m_User;
        private string m_FacebookID;
        private Action<FacebookUser> m_FinishCallback;
        public FB_FetchUser(FBCallback i_EndCallback, Action<FacebookUser> i_Finish, string i_FacebookID)
        {
            m_FacebookID = i_FacebookID;
            m_EndCallback = i_EndCallback;
            m_FinishCallback = i_Finish;
            m_User = new FacebookUser();
        }


        public override void Execute()
        {
            if (!Singleton<LoginManager>.Instance.IsFacebookConnected())
            {
                m_FinishCallback(null);
                Finish();
            }
            else if (Singleton<FacebookManager>.Instance.m_AllUsersFetched.ContainsKey(m_FacebookID))
            {
                // Cache hit: there is no Graph call, and the cached instance is handed back, so
                // every caller shares the same object.
                m_User = Singleton<FacebookManager>.Instance.m_AllUsersFetched[m_FacebookID];
                m_FinishCallback(m_User);
                Finish();
            }
            else
            {
                // Requests fewer fields than the "me" query: no name and no location.
                string query = m_FacebookID + "?fields=id,first_name,last_name,picture.width(200).height(200)";
                FB.API(query, HttpMethod.GET, FetchUserCallback);
            }
        }

        /// <summary>
        /// m_FinishCallback runs before the picture has arrived, and also on error, so callers may
        /// receive a user whose fields are still empty. The picture reaches them later through
        /// FacebookUser.AddPictureCallback. The Finish at the end lets the queue move on without
        /// waiting for the download.
        /// </summary>
        private void FetchUserCallback(IGraphResult i_Result)
        {
            FetchFBInfos(i_Result, m_User);
            m_FinishCallback(m_User);

            if (i_Result.Error == null && Singleton<FacebookManager>.Instance.m_AllUsersFetched.ContainsKey(m_FacebookID) == false)
            {
                Singleton<FacebookManager>.Instance.m_AllUsersFetched.Add(m_FacebookID, m_User);
            }

            if (i_Result.Error != null)
            {
                if (m_EndCallback != null)
                    m_EndCallback(CBRESULT.CB_FAILED, i_Result.Error);
            }
            else
            {
                if (m_EndCallback != null)
                    m_EndCallback(CBRESULT.CB_SUCCESS, string.Empty);

                Singleton<FacebookManager>.Instance.DownloadPic(m_User.m_PicLink, Finish, m_User.ProfilePictureLoaded);
            }

            Finish();
        }
        private void FetchFBInfos(IGraphResult i_Result, FacebookUser i_User)
        {
            if (!string.IsNullOrEmpty(i_Result.RawResult))
            {
                var fbInfos = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(i_Result.RawResult);
                i_User.SetFBInfos(fbInfos);
            }
        }
       
    }

    /// <summary>
    /// Fetches the friend list of m_User, or of "me" when that is empty, and caches each friend. It
    /// then downloads their pictures one by one before it finishes.
    /// </summary>
    private class FB_GetFriendList : FBAsyncOperation
    {
        //Call FB.API to gather a list of uit's friend using our app that we can then present to the player
        private Action<List<FacebookUser>> m_Callback;
        /// <summary>
        /// Index of the friend whose picture is loading. It is set to -1 so that the first
        /// LoadFriendPic call raises it to 0.
        /// </summary>
        private int m_FriendPicLoaded;
        private string m_User;
        /// <summary>
        /// Kept so that Finish can choose the result. Null means the Graph call was never made.
        /// </summary>
        private IGraphResult m_Result;
        private List<FacebookUser> m_Friends = new List<FacebookUser>();

        public FB_GetFriendList(FBCallback i_EndCallback, Action<List<FacebookUser>> i_Callback, string i_User)
        {
            m_EndCallback = i_EndCallback;
            m_User = i_User;
            m_Callback = i_Callback;
        }

        /// <summary>
        /// When m_Result is null (not logged in), the result is CB_FAILED with "ERROR: User not
        /// connected". Otherwise it is a failure only if the Graph result has an error. m_Callback
        /// always receives m_Friends, which is empty when nothing was fetched.
        /// </summary>
        protected override void Finish()
        {
            base.Finish();

            if (m_EndCallback != null)
            {
                if(m_Result != null)
                {
                    m_EndCallback(m_Result.Error != null ? CBRESULT.CB_FAILED : CBRESULT.CB_SUCCESS, m_Result.Error);
                }
                else
                {
                    m_EndCallback(CBRESULT.CB_FAILED, "ERROR: User not connected");
                }
            }

            if (m_Callback != null)
            {
                m_Callback(m_Friends);
            }
        }

        public override void Execute()
        {
            if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
            {
                string query;
                // FetchAllFBInfos passes null here, so its request goes to "me".
                string user = string.IsNullOrEmpty(m_User) ? "me" : m_User;
                query = user+ "/friends?fields=id,name,first_name,last_name,picture.width(200).height(200)";

                FB.API(query, HttpMethod.GET, FriendListCallback);
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// Each entry in "data" becomes a new FacebookUser in m_Friends. The cache keeps the first
        /// instance stored for an ID, so a friend who was already cached stays mapped to the older
        /// object while m_Friends holds the new one.
        /// </summary>
        private void FriendListCallback(IGraphResult i_Result)
        {
            string res = i_Result.RawResult;
            if (!string.IsNullOrEmpty(res))
            {
                var fbInfos = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(res);
                if (fbInfos.ContainsKey("data"))
                {
                    var data = (List<object>)fbInfos["data"];

                    for (int i = 0; i < data.Count; i++)
                    {
                        FacebookUser user = new FacebookUser();

                        var infos = (Dictionary<string, object>)data[i];
                        user.SetFBInfos(infos);
                        m_Friends.Add(user);

                        if (Singleton<FacebookManager>.Instance.m_AllUsersFetched.ContainsKey(user.m_FacebookID) == false)
                        {
                            Singleton<FacebookManager>.Instance.m_AllUsersFetched.Add(user.m_FacebookID, user);
                        }
                    }
                }
            }

            m_Result = i_Result;
            m_FriendPicLoaded = -1;
            LoadFriendPic();
        }

        /// <summary>
        /// Each DownloadPic completion calls back into this method, so downloads never overlap.
        /// Friends with no link are skipped by direct recursion. Example with 3 friends where the
        /// second has no link: index 0 downloads, its callback moves to 1, which is skipped, then 2
        /// downloads, its callback moves to 3, and 3 &gt;= 3 calls Finish.
        /// </summary>
        private void LoadFriendPic()
        {
            m_FriendPicLoaded++;
            if(m_FriendPicLoaded >= m_Friends.Count)
            {
                Finish();
            }
            else
            {
                if (string.IsNullOrEmpty(m_Friends[m_FriendPicLoaded].m_PicLink))
                {
                    LoadFriendPic();
                }
                else
                {
                    Singleton<FacebookManager>.Instance.DownloadPic(m_Friends[m_FriendPicLoaded].m_PicLink, LoadFriendPic, m_Friends[m_FriendPicLoaded].ProfilePictureLoaded);
                }
            }
        }
    }

    private class FB_ShareOp : FBAsyncOperation
    {
        /// <summary>
        /// Holds the content Uri, title, description and photo Uri in that order, as
        /// OpenShareDialog builds them. The casts in Execute depend on this order.
        /// </summary>
        private object[] m_Arguments;
        public FB_ShareOp(object[] i_Arguments, FBCallback i_EndCallback)
        {
            m_Arguments = i_Arguments;
            m_EndCallback = i_EndCallback;
        }

        public override void Execute()
        {
            FB.ShareLink((Uri)m_Arguments[0], (string)m_Arguments[1], (string)m_Arguments[2], (Uri)m_Arguments[3], ShareCallback);
        }

        private void ShareCallback(IShareResult ao_Result)
        {
            if (m_EndCallback != null)
            {
                // An error takes precedence. With an empty Error, the result is cancelled or
                // success depending on Cancelled. Any error text gives CB_FAILED.
                m_EndCallback(string.IsNullOrEmpty(ao_Result.Error) ? (ao_Result.Cancelled ? CBRESULT.CB_CANCELLED : CBRESULT.CB_SUCCESS) : CBRESULT.CB_FAILED, ao_Result.Error);
            }
            Finish();
        }


    }

    private class FB_AppInvitesOP : FBAsyncOperation
    {
        /// <summary>
        /// The link Uri followed by the preview image Uri, in the order ShowInviteFriends packs
        /// them.
        /// </summary>
        private object[] mo_ArgumentList;
        public FB_AppInvitesOP(object[] ao_ArgumentList, FBCallback i_EndCallback)
        {
            mo_ArgumentList = ao_ArgumentList;
            m_EndCallback = i_EndCallback;
        }

        public override void Execute()
        {
            FB.Mobile.AppInvite((Uri)mo_ArgumentList[0], (Uri)mo_ArgumentList[1], this.AppInviteCallback);
        }

        void AppInviteCallback(IAppInviteResult ao_Result)
        {
            if (m_EndCallback != null)
            {
                m_EndCallback(string.IsNullOrEmpty(ao_Result.Error) ? (ao_Result.Cancelled ? CBRESULT.CB_CANCELLED : CBRESULT.CB_SUCCESS) : CBRESULT.CB_FAILED, ao_Result.Error);
            }
            Finish();
        }
    }

    private class FB_AppRequest : FBAsyncOperation
    {
        /// <summary>
        /// Message, recipient IDs and title, in the order AppRequest packs them.
        /// </summary>
        private object[] mo_ArgumentList;
        private Action<List<string>> m_SuccessCallback;
        public FB_AppRequest(object[] i_Arguments, FBCallback i_EndCallback, Action<List<string>> i_SuccessCallback)
        {
            mo_ArgumentList = i_Arguments;
            m_EndCallback = i_EndCallback;
            m_SuccessCallback = i_SuccessCallback;
        }

        public override void Execute()
        {
            FB.AppRequest((string)mo_ArgumentList[0], null, null, (IEnumerable<string>)mo_ArgumentList[1], null, string.Empty, (string)mo_ArgumentList[2], AppRequestCallback);
        }

        private void AppRequestCallback(IAppRequestResult ao_Result)
        {
            // Precedence is an error first, then a "cancelled" key, then success. Recipient IDs
            // are extracted only when a success callback exists, and that callback gets an empty
            // list when there is no "to" key.
            CBRESULT cb_result = CBRESULT.CB_SUCCESS;
            if (!string.IsNullOrEmpty(ao_Result.Error))
            {
                cb_result = CBRESULT.CB_FAILED;
            }
            else if (ao_Result.ResultDictionary.ContainsKey("cancelled"))
            {
                cb_result = CBRESULT.CB_CANCELLED;
            }
            else if (m_SuccessCallback != null)
            {
                List<string> idList = new List<string>();
                if (ao_Result.ResultDictionary.ContainsKey("to"))
                {
                    List<string> iList = new List<string>();
                    // "to" may come either as one comma-separated string with quotes or as a list.
                    // Example: the string "12","34" has its quotes stripped and splits into 12 and
                    // 34.
                    if (ao_Result.ResultDictionary["to"] is string)
                    {
                        string data = ao_Result.ResultDictionary["to"] as string;
                        data = data.Replace("\"", string.Empty);
                        string[] split = data.Split(',');

                        foreach (string iStr in split)
                        {
                            iList.Add(iStr);
                        }
                    }
                    else
                    {
                        List<object> data = (List<object>)ao_Result.ResultDictionary["to"];

                        foreach (object iObj in data)
                        {
                            iList.Add(iObj.ResultToString());
                        }
                    }

                    foreach (var i in iList)
                    {
                        idList.Add(i);
                    }
                }

                m_SuccessCallback.Invoke(idList);
            }

            if (m_EndCallback != null)
            {
                m_EndCallback(cb_result, ao_Result.Error);
            }
            Finish();
        }
    }

    /// <summary>
    /// With no link, both callbacks run synchronously and the picture callback receives null.
    /// Otherwise a coroutine on this component downloads the picture. The completion callback runs
    /// before the picture callback, so an operation waiting on completion is marked finished before
    /// the texture is stored.
    /// </summary>
    public void DownloadPic(string i_Link, FBRegularCallback i_Callback, FBProfilePictureCallback i_PictureCallback)
    {
        if (string.IsNullOrEmpty(i_Link))
        {
            i_Callback();
            i_PictureCallback(null);
        }
        else
        {
            StartCoroutine(DownloadPicCoroutine(i_Link, i_Callback, i_PictureCallback));
        }
    }

    private IEnumerator DownloadPicCoroutine(string i_Link, FBRegularCallback i_Callback, FBProfilePictureCallback i_PictureCallback)
    {
        // The texture is read before Dispose, since it is taken from the finished WWW object.
        WWW www = new WWW(i_Link);

        yield return www;

        i_Callback();

        i_PictureCallback(www.texture);
        www.Dispose();
    }

    #region Interfaces
    public bool IsFacebookInitiated()
    {
        return m_FacebookInitiated;
    }

    /// <summary> Returns if our facebook user is logged in </summary>
    public bool IsUserLoggedIn()
    {
        return FB.IsLoggedIn;
    }


    #endregion

    #region Properties
    /// <summary>
    /// The same object that FB_FetchUserInfos fills in place.
    /// </summary>
    public FacebookUser CurrentUser
    {
        get
        {
            return m_User;
        }
    }

    /// <summary>
    /// FetchUsers_Callback replaces this with a new list, so a reference taken earlier will not see
    /// later results.
    /// </summary>
    public List<FacebookUser> FriendList
    {
        get { return m_FriendList; }
    }
    #endregion

    /// <summary>
    /// Returns false without queuing when the SDK is not initialized or a session already exists.
    /// True only means the login was queued; the outcome arrives through i_EndCallback.
    /// </summary>
    public bool Login(FBCallback i_EndCallback)
    {
        if (!m_FacebookInitiated)
        {
            return false;
        }

        if(IsUserLoggedIn())
            return false;
        
        m_OperationList.Add(new FB_LoginOP(i_EndCallback));
        return true;
    }

    /// <summary>
    /// Queued like any other operation, so the logout waits for the work ahead of it.
    /// </summary>
    public void Logout(FBRegularCallback i_Callback)
    {
        m_OperationList.Add(new FB_LogoutOP(i_Callback));
    }

    /// <summary>
    /// Returns the configured list, not the permissions the SDK actually granted. The result is
    /// empty when logged out or when no list is set.
    /// </summary>
    public string[] GetPermissionList()
    {
        if (IsUserLoggedIn())
        {
            if (m_ReadPermissionList != null)
                return m_ReadPermissionList;
        }

        return new string[] { };
    }

    /// <summary>
    /// Exact, case-sensitive comparison against the configured permissions.
    /// </summary>
    public bool HasPermision(string i_Permission)
    {
        for (int i = 0; i < m_ReadPermissionList.Length; i++)
        {
            if (m_ReadPermissionList[i] == i_Permission)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false without queuing when logged out. The four values are boxed into an array in
    /// the order FB_ShareOp casts them.
    /// </summary>
    public bool OpenShareDialog(Uri ao_ContentURL, string ao_Title, string Description, Uri ao_PhotoURL, FBCallback ao_Callback)
    {
        if (IsUserLoggedIn())
        {
            object[] arguments = new object[]
            {
            ao_ContentURL,
            ao_Title,
            Description,
            ao_PhotoURL,
            };
            this.m_OperationList.Add(new FB_ShareOp(arguments, ao_Callback));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same pattern as OpenShareDialog: false when logged out, otherwise the two Uris are queued in
    /// the order FB_AppInvitesOP expects.
    /// </summary>
    public bool ShowInviteFriends(Uri ao_LinkURL, Uri ao_PreviewImgURL, FBCallback ao_Callback)
    {
        if (IsUserLoggedIn())
        {
            object[] arguments = new object[]
            {
                ao_LinkURL,
                ao_PreviewImgURL,
            };

            this.m_OperationList.Add(new FB_AppInvitesOP(arguments, ao_Callback));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false without queuing when logged out. i_SuccessCallback receives the recipient IDs
    /// only on a result that is neither an error nor a cancel.
    /// </summary>
    public bool AppRequest(string ao_Message, IEnumerable<string> ao_RecipientIDList, string ao_Title, FBCallback ao_Callback, Action<List<string>> i_SuccessCallback)
    {
        if (this.IsUserLoggedIn())
        {
            object[] arguments = new object[]
            {
                ao_Message,
                ao_RecipientIDList,
                ao_Title
            };
            this.m_OperationList.Add(new FB_AppRequest(arguments, ao_Callback, i_SuccessCallback));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads the app ID and three flags from PluginPlatformData. bool.Parse throws unless each flag
    /// is "true" or "false". Initialization is asynchronous, so m_FacebookInitiated becomes true
    /// only in Facebook_InitCB. If FB is already initialized, ActivateApp is called right away.
    /// </summary>
    public void Start()
    {
        m_FacebookAppID = string.Empty;
        m_FacebookAppID = PluginPlatformData.Instance.GetData("Facebook", "AppID");

        if (!FB.IsInitialized)
        {
            List<string> lList = new List<string>();
            lList.Add(m_FacebookAppID);
            FacebookSettings.AppIds = lList;
            FacebookSettings.Cookie = bool.Parse(PluginPlatformData.Instance.GetData("Facebook", "Cookie"));
            FacebookSettings.Status = bool.Parse(PluginPlatformData.Instance.GetData("Facebook", "Status"));
            FacebookSettings.FrictionlessRequests = bool.Parse(PluginPlatformData.Instance.GetData("Facebook", "FrictionLess"));
             
            FB.Init(Facebook_InitCB);
        }
        else
        {
            m_FacebookInitiated = true;
            FB.ActivateApp();
        }

        m_OperationStarted = false;
    }

    /// <summary>
    /// Marks the manager as initiated only if the SDK reports that initialization succeeded.
    /// </summary>
    public void Facebook_InitCB()
    {
        if (FB.IsInitialized)
        {
            m_FacebookInitiated = true;
            FB.ActivateApp();
        }
    }

    private void AllInfosFetched(CBRESULT i_Result, string i_Error)
    {
    }

    #region OPERATIONS
    /// <summary>
    /// Any SDK callback that arrives later still runs its operation's own code, but that operation
    /// is no longer in the queue.
    /// </summary>
    public void ClearAllOperations()
    {
        for (int i = 0; i < m_OperationList.Count; i++)
        {
            m_OperationList[i] = null;
        }

        m_OperationList.Clear();
        m_OperationStarted = false;
    }

    /// <summary>
    /// Advances the queue by one step per frame: it starts the head when idle, removes it when
    /// finished, or drops it after 20 seconds. Example: an operation executed at Time.time 5.0 and
    /// still unfinished at 25.1 is removed, and the next one executes in the following frame.
    /// </summary>
    private void Update()
    {
        if (m_OperationList.Count > 0)
        {
            if (m_OperationStarted)
            {
                if (m_OperationList[0].IsFinished())
                {
                    m_OperationList[0] = null;
                    m_OperationList.RemoveAt(0);

                    m_OperationStarted = false;
                }
                else
                {
                    if (Time.time - m_TimeStarted > 20f)
                    {
                        m_OperationList.RemoveAt(0);
                        m_OperationStarted = false;
                        m_TimeStarted = Time.time;
                    }
                }
            }
            else
            {
                m_OperationStarted = true;
                m_OperationList[0].Execute();
                m_TimeStarted = Time.time;
            }
        }
    }

    /// <summary>
    /// On regaining focus, a head operation that has started but not finished is removed so the
    /// queue does not wait on it. The next operation starts on the following Update.
    /// </summary>
    private void OnApplicationFocus(bool i_Focus)
    {
        if (i_Focus)
        {
            if (m_OperationList.Count > 0)
            {
                if (m_OperationStarted && !m_OperationList[0].IsFinished())
                {
                    m_OperationList.RemoveAt(0);
                    m_OperationStarted = false;
                }
            }
        }
    }
    #endregion
    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    #region LoginMNGR

    /*Fetches all Facebook user infos and the user's friend list */
    public void FetchAllFBInfos( FBCallback i_FetchPlayer, FBCallback i_FetchFriends)
    {
        // The friend list is emptied first, so FriendList stays empty until the friend operation's
        // callback replaces it. The player fetch is queued before the fetch of friends of "me", so
        // it runs first.
        m_FriendList.Clear();

        m_OperationList.Add(new FB_FetchUserInfos(i_FetchPlayer, ref m_User));
        m_OperationList.Add(new FB_GetFriendList(i_FetchFriends, FetchUsers_Callback, null));
    }

    /// <summary>
    /// Copies the list into a new one, so it does not share storage with the operation's m_Friends.
    /// </summary>
    private void FetchUsers_Callback(List<FacebookUser> i_Users)
    {
        m_FriendList = new List<FacebookUser>(i_Users);
    }

    /// <summary>
    /// A cache hit calls i_Finish synchronously. Otherwise an FB_FetchUser operation is queued with
    /// no end callback.
    /// </summary>
    public void FetchUser(string i_FacebookID, Action<FacebookUser> i_Finish)
    {
        if (m_AllUsersFetched.ContainsKey(i_FacebookID))
        {
            i_Finish(m_AllUsersFetched[i_FacebookID]);
        }
        else
        {
            FB_FetchUser opUser = new FB_FetchUser(null, i_Finish, i_FacebookID);
            m_OperationList.Add(opUser);
        }
    }

    /// <summary>
    /// Not cached and does not update m_FriendList; each call queues a new Graph request.
    /// </summary>
    public void FetchFriends(string i_FacebookID, Action<List<FacebookUser>> i_Callback)
    {
        m_OperationList.Add(new FB_GetFriendList(null, i_Callback, i_FacebookID));
    }
    /// <summary>
    /// Returns string.Empty when the SDK holds no current access token.
    /// </summary>
    public string GetFacebookToken()
    {
        return AccessToken.CurrentAccessToken == null ? string.Empty : AccessToken.CurrentAccessToken.TokenString;
    }

    #endregion
}
/// <summary>
/// Holds the fields parsed from a Graph user object and the profile picture. Code that needs the
/// picture waits for it through AddPictureCallback.
/// </summary>
public class FacebookUser
{
    #region Members
    public string m_FacebookID;
    public string m_FirstName;
    public string m_LastName;
    public Texture2D m_ProfilePic;
    public string m_PicLink;
    public bool m_ContainsOnlyName;
    private Action<Texture2D> m_PictureLoaded;

    #endregion

    #region Interface
    public FacebookUser()
    {
        m_FacebookID = string.Empty;
        m_FirstName = string.Empty;
        m_LastName = string.Empty;
        m_ProfilePic = null;
        m_PicLink = string.Empty;
    }

    /// <summary>
    /// Example: first "X" and last "Y" give "X Y", or "X_Y" with "_". Empty names keep the
    /// separator.
    /// </summary>
    public string GetFullName(string i_Seperator = " ")
    {
        return m_FirstName + i_Seperator + m_LastName;
    }

    /// <summary>
    /// Only keys that are present overwrite fields, so missing keys keep their earlier values.
    /// m_ContainsOnlyName is true when this call found no picture url, even if an earlier call had
    /// already set m_PicLink.
    /// </summary>
    public void SetFBInfos(Dictionary<string, object> i_FBInfos)
    {
        if (i_FBInfos.ContainsKey("id"))
        {
            m_FacebookID = i_FBInfos["id"].ToString();
        }

        if (i_FBInfos.ContainsKey("first_name"))
        {
            m_FirstName = i_FBInfos["first_name"].ToString();
        }

        if (i_FBInfos.ContainsKey("last_name"))
        {
            m_LastName = i_FBInfos["last_name"].ToString();
        }

        bool foundPic = false;
        if (i_FBInfos.ContainsKey("picture"))
        {
            // Expects the nested picture.data.url shape that the picture field queries return.
            var pic = (Dictionary<string, object>)i_FBInfos["picture"];
            if (pic.ContainsKey("data"))
            {
                var data = (Dictionary<string, object>)pic["data"];
                if (data.ContainsKey("url"))
                {
                    m_PicLink = data["url"].ToString();
                    foundPic = true;
                }

            }
        }
        m_ContainsOnlyName = !foundPic;
    }

    /// <summary>
    /// Callbacks that are waiting run once and are then cleared, so a later load does not call them
    /// again.
    /// </summary>
    public void ProfilePictureLoaded(Texture2D i_Texture)
    {
        m_ProfilePic = i_Texture;

        if (m_PictureLoaded != null)
        {
            m_PictureLoaded(m_ProfilePic);
            m_PictureLoaded = null;
        }
    }

    /// <summary>
    /// The callback runs at once when there is no link (receiving null) or when the picture has
    /// already loaded. Otherwise it is added to m_PictureLoaded and runs once, on
    /// ProfilePictureLoaded.
    /// </summary>
    public void AddPictureCallback(Action<Texture2D> i_Callback)
    {
        if (string.IsNullOrEmpty(m_PicLink) || m_ProfilePic != null)
            i_Callback(m_ProfilePic);
        else
        {
            m_PictureLoaded += i_Callback;
        }
    }
    #endregion
}
