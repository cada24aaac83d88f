/*
 * Keeps one save blob per signed-in user in Firebase Storage, and signs users in through Facebook
 * login. Init must run first because it sets auth: Login, Logout, Fetch and SaveFile return early
 * or cancel while auth is null. Login gets a Facebook session and exchanges its token for a
 * Firebase user in LoginInternal. After a fresh Facebook login it also requests profile fields,
 * which OnFacebookResult stores as player properties. Fetch and SaveFile move bytes between
 * remoteSaveData and the per-user path from GetRemoteStoragelocation, and their async callbacks
 * write the same field that GetRemoteSave reads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using DravaRio;
using DravaRio.PlayerProperties;
using Firebase;
using Firebase.Auth;
using Firebase.Storage;

using Facebook.Unity;

public class FirebaseCloudSave : ICloudSaveProvider
{
    private FirebaseAuth auth;
    private FirebaseUser user;
    private string storageBucket;
    /// <summary>
    /// Last known cloud save: null before any fetch and after Logout, an empty array after a failed
    /// download, otherwise the last downloaded bytes, the last successfully uploaded bytes or the
    /// bytes passed to OverrideRemoteSave.
    /// </summary>
    private byte[] remoteSaveData;

    #region ICloudSaveProvider Interface
    public FirebaseCloudSave(){}

    public bool Init()
    {
        // Picks the beta or the regular setting, and the resulting string prefixes every remote
        // path built by GetRemoteStoragelocation.
        storageBucket = CommonUtils.GetString(CommonUtils.BetaBuild ? "frbbeta" : "frb");
        try
        {
            auth = FirebaseAuth.DefaultInstance;
            user = auth.CurrentUser;
        }
        catch (Exception e)
        {
            string log = String.Empty;

            // An InitializationException carries the init result, and the dependency status is
            // added to the log to show why setup failed. If DefaultInstance threw, auth stays null
            // and the other methods treat Firebase as unavailable.
            if (e is InitializationException)
            {
                InitializationException ie = (InitializationException)e;
                DependencyStatus dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                log = "[FirebaseCloudSave] InitializationException: " + ie.InitResult + " DependencyStatus: " + dependencyStatus;
            }
            else
            {
                log = "[FirebaseCloudSave] Exception: " + e.ToString();
            }
            GameAnalyticsSDK.Events.GA_Debug.HandleLog(log, e.StackTrace, LogType.Exception);

            return false;
        }
        return true;
    }

    public void Login(Action onLoginComplete, Action onLoginCancelled)
    {
        #region NULL Firebase dependency check
        if (auth == null)
        {
            onLoginCancelled();
            return;
        }
        #endregion //NULL Firebase dependency check

        // With an existing Facebook session no login dialog is shown, and only the Firebase
        // sign-in or cached user is awaited.
        if(FB.IsLoggedIn)
        {
            // onLoginComplete runs once the sign-in task finishes, and the task's result or fault
            // is not inspected here.
            LoginInternal().ContinueWith((Task<FirebaseUser> task) =>
            {
                onLoginComplete();
            });
        }
        else
        {
            List<string> permissions = new List<string>() { "email" };
            FB.LogInWithReadPermissions(permissions, (ILoginResult result) =>
            {
                if(FB.IsLoggedIn)
                {
                    // Profile fields are requested only after a fresh login, and OnFacebookResult
                    // handles the reply independently of the Firebase sign-in.
                    FB.API("/me?fields=id,first_name,last_name,email", HttpMethod.GET, OnFacebookResult);

                    LoginInternal().ContinueWith((Task<FirebaseUser> task) =>
                    {
                        onLoginComplete();
                    });
                }
                else
                    onLoginCancelled();
            });
        }
    }

    public void Logout()
    {
        if(auth == null)
            return;

        // Signs out of both services and drops the cached user, so the next LoginInternal signs in
        // with a new credential. Clearing remoteSaveData makes GetRemoteSave return null until the
        // next Fetch.
        auth.SignOut();
        FB.LogOut();
        user = null;

        remoteSaveData = null;
    }

    public byte[] GetRemoteSave()
    {
        return remoteSaveData;
    }

    public void OverrideRemoteSave(byte[] data)
    {
        remoteSaveData = data;
    }

    public bool IsLoggedIn
    {
        get { return (auth != null) && (auth.CurrentUser != null); }
    }

    public void Fetch(Action onFetchComplete)
    {
        #region NULL Firebase dependency check
        // With no auth, onFetchComplete is never called, so callers waiting on it will not
        // proceed.
        if (auth == null)
            return;
        #endregion //NULL Firebase dependency check
        DownloadFromFirebaseStorage(onFetchComplete);
    }

    public void SaveFile(byte[] data)
    {
        #region NULL Firebase dependency check
        if (auth == null)
            return;
        #endregion //NULL Firebase dependency check

        // Without a signed-in user the upload is skipped silently, because
        // GetRemoteStoragelocation reads CurrentUser.UserId.
        if (auth.CurrentUser != null)
            UploadToFirebaseStorage(data);
    }
    #endregion //ICloudSaveProvider Interface

    private string GetRemoteStoragelocation(string fileName)
    {
        // Example: storageBucket "root", user id "u1" and "gdata" give "root/u1/gdata", so each
        // user gets a separate path. The string is passed to GetReferenceFromUrl.
        return string.Format("{0}/{1}/{2}", storageBucket, auth.CurrentUser.UserId, fileName);
    }

    private Task<FirebaseUser> LoginInternal()
    {
        Task<FirebaseUser> task = null;

        if(user == null)
        {
            // We need a FB token to access additional credentials (I thought this would be stored in FirebaseUser, but it seems to eagerly release it)
            Credential credential = FacebookAuthProvider.GetCredential(AccessToken.CurrentAccessToken.TokenString);
            // The returned task is the sign-in task itself, not the continuation below, so code
            // continuing from it may run before user is assigned.
            task = auth.SignInWithCredentialAsync(credential);
            task.ContinueWith((Task<FirebaseUser> _task) =>
            {
                if (_task.IsCanceled || _task.IsFaulted)
                    Debug.Log("[FirebaseCloudSave] SignInWithCredentialAsync encountered an error: " + _task.Exception);
                else
                {
                    user = _task.Result;
                    Debug.LogFormat("[FirebaseCloudSave] User signed in successfully: {0} ({1})", user.DisplayName, user.UserId);
                }
            });
        }
        else
        {
            // Wraps the cached user in a task so both branches give callers the same return type.
            task = Task.Factory.StartNew(() => user);
        }
        return task;
    }

    private void UploadToFirebaseStorage(byte[] data)
    {
        StorageReference storage_reference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl(GetRemoteStoragelocation("gdata"));
        storage_reference.PutBytesAsync(data).ContinueWith(
        (task) =>
        {
            if (task.IsFaulted || task.IsCanceled)
                Debug.Log("[FirebaseCloudSave] UploadToFirebaseStorage encountered an error: " + task.Exception);
            else
            {
                // Only a successful upload updates remoteSaveData, which keeps it matching what
                // was stored remotely.
                remoteSaveData = data;
                Debug.Log("[FirebaseCloudSave] Finished uploading... Download Url: " + task.Result.DownloadUrl);
            }
       });
    }

    private void DownloadFromFirebaseStorage(Action onDownloadComplete)
    {
        StorageReference storage_reference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl(GetRemoteStoragelocation("gdata"));
        // Limits the download to 1024*1024 = 1,048,576 bytes.
        storage_reference.GetBytesAsync(1024*1024).ContinueWith((Task<byte[]> task) =>
        {
            if(task.IsFaulted || task.IsCanceled)
            {   
                // On failure the field becomes an empty array rather than null, and
                // onDownloadComplete runs on both paths.
                remoteSaveData = new byte[0];
                Debug.Log("[FirebaseCloudSave] DownloadFromFirebaseStorage encountered an error: " + task.Exception);
            }
            else
            {   
                remoteSaveData = task.Result;
                Debug.Log("[FirebaseCloudSave] Finished downloading " + task.Result.Length + " bytes");   
            }
            onDownloadComplete();
        });
    }

    private void OnFacebookResult(IGraphResult result)
    {
        if(result.Error != null)
            Debug.LogWarning("[FirebaseCloudSave] Cannot get facebook data: " + result.Error);
        else
        {
            IDictionary<string, object> data = result.ResultDictionary;
            // Each field is checked before use, so a reply missing some of them still sets the
            // others.
            if(data.ContainsKey("id"))
                DravaRioSDK.SetPlayerKnownProperty(KnownProperties.FacebookId, data["id"].ToString());
            if(data.ContainsKey("first_name"))
                DravaRioSDK.SetPlayerKnownProperty(KnownProperties.FirstName, data["first_name"].ToString());
            if(data.ContainsKey("last_name"))
                DravaRioSDK.SetPlayerKnownProperty(KnownProperties.LastName, data["last_name"].ToString());
            if(data.ContainsKey("email"))
                DravaRioSDK.SetPlayerKnownProperty(KnownProperties.Email, data["email"].ToString());

            // Analytics errors are logged and swallowed, and the properties above are already set
            // by then.
            try{
                AnalyticsManager.Instance.SendSNConnectEvent(DravaRioSDK.ConnectedNetworks.Facebook);
            }catch(Exception err){
                Debug.LogWarning("Could not track SNS login: " + err.Message);
            }
        }
    }

}
