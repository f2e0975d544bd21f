/*
 * Turns a Sign in with Apple result into a Firebase login for a Unity scene. AttemptAppleSignIn
 * first signs in anonymously, then asks for the Apple credential state. Whichever comes first, the
 * state reply or a 1.5-second timer, starts Login, and the shared _onCredentialsChecked flag lets
 * only one of them through. Login and credential requests each park one callback in a static slot,
 * which the native completion callbacks invoke and then clear. On success the Apple id token
 * becomes a Firebase credential, and the user details are written to UserWrapper on the main
 * thread and synced to the server.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using Firebase.Auth;

public class AppleSignIn : MonoBehaviour
{
    /// <summary>
    /// Starts at NOT_CHECKED. RefreshCredentialState(CallbackArgs) sets it to TRUE only for
    /// Authorized and to FALSE for every other state.
    /// </summary>
    private static AppleIdCredentialState _appleIdCredentialState = AppleIdCredentialState.NOT_CHECKED;
    public static AppleSignIn instance;

    /// <summary>
    /// The numbers matter because GetCredentialStateCallback receives this enum as a native-sized
    /// integer and reads it by these values.
    /// </summary>
    public enum UserCredentialState
    {
        Revoked = 0,
        Authorized = 1,
        NotFound = 2
    };

    public enum UserDetectionStatus
    {
        LikelyReal = 0,
        Unknown = 1,
        Unsupported = 2
    };

    private static string _dummyAppleId = "000000.00000000000000000000000000000000.0000";
    /// <summary>
    /// Shared by OnCredentialStateWrapper, OnCredentialStateReChecker and OnCredentialState. False
    /// means a credential check is pending and no Login has started. The first reader to see false
    /// sets it back to true and so claims the login.
    /// </summary>
    private static bool _onCredentialsChecked = true;
    /// <summary>
    /// Filled by marshalling in LoginCompletedCallback. As a C# struct it has sequential layout, so
    /// the field order is part of what the native side writes.
    /// </summary>
    public struct UserInfo
    {
        public string userId;
        public string email;
        public string displayName;
        public string idToken;
        public string error;
        public UserDetectionStatus userDetectionStatus;
    };

    public struct CallbackArgs
    {
        public UserCredentialState credentialState;
        public UserInfo userInfo;
        public string error;
    }

    public delegate void Callback(CallbackArgs args);
    
    
    private delegate void LoginCompleted(int result, UserInfo info);

    private delegate void GetCredentialStateCompleted(UserCredentialState state);

    private enum AppleIdCredentialState
    {
        NOT_CHECKED = 0,
        FALSE = 1,
        TRUE = 2,
    }

    [System.Serializable]
    public class SignInWithAppleEvent : UnityEvent<CallbackArgs>
    {
    }

    /// <summary>
    /// Callbacks that may arrive on any thread put work here, and Update runs it on Unity's main
    /// thread.
    /// </summary>
    private static readonly ConcurrentQueue<Action> s_EventQueue = new ConcurrentQueue<Action>();

    [Header("Event fired when login is complete.")]
    public SignInWithAppleEvent onLogin;

    [Header("Event fired when the users credential state has been retrieved.")]
    public SignInWithAppleEvent onCredentialState;

    [Header("Event fired when there is an error.")]
    public SignInWithAppleEvent onError;


    public static bool AppleIdConnected => !string.IsNullOrEmpty(UserWrapper.AppleId);

    public void Awake()
    {
        // Setup singleton instance
        instance = this;
    }

    public void Start()
    {
        RefreshCredentialState();
    }

    public static void RefreshCredentialState()
    {
    }

    private static void RefreshCredentialState(CallbackArgs args)
    {
        if (args.credentialState == UserCredentialState.Authorized)
        {
            _appleIdCredentialState = AppleIdCredentialState.TRUE;
        }
        else
        {
            _appleIdCredentialState = AppleIdCredentialState.FALSE;
        }
    }


    public static bool ShowAppleSignInOption
    {
        get 
        {
            return false;
        }
    }
	
    public static void AttemptAppleSignIn()
    {
        UIController.instance.ShowLoadingAnimation();
        FirebaseAuthManager.AnonymousSignin(instance.OnCredentialStateWrapper);

    }

    private void OnCredentialStateWrapper()
    {
        // If apple credential Authorized response doesn't return within 1.5 seconds
        StartCoroutine(OnCredentialStateReChecker());
        // StartCoroutine runs the body only up to its first yield, the 1.5-second wait, so
        // clearing the flag here still happens before the check that follows the wait.
        _onCredentialsChecked = false;
        GetCredentialState("<userid>", OnCredentialState);
    }

    /// <summary>
    /// After 1.5 s, if OnCredentialState has not claimed the flag, this claims it and starts Login
    /// itself. If the reply already came, the flag is true and nothing happens.
    /// </summary>
    IEnumerator OnCredentialStateReChecker()
    {
        yield return new WaitForSeconds(1.5f);
        if(_onCredentialsChecked == false)
        {
            // Try to restart login
            _onCredentialsChecked = true;
            Login(OnCredentialAuthorized);
        }
    }

    private static void OnCredentialState(CallbackArgs args)
    {
        if (_onCredentialsChecked)
            return;
        _onCredentialsChecked = true;

        // If currently signed in and authorized then log in again to obtain an id token, then synchronize with the server.
        if (args.credentialState == UserCredentialState.Authorized)
        {
            instance.Login(OnCredentialAuthorized);
        }
        else
        {
            // Either revoked or not found then enable login
            instance.Login(OnCredentialAuthorized);
        }
    }

    private static void OnCredentialAuthorized(CallbackArgs args)
    {
        // An empty id token covers a cancelled prompt and any failure, because
        // LoginCompletedCallback copies the token only on success. The UI is reset so the user can
        // pick a login method again.
        if(string.IsNullOrEmpty(args.userInfo.idToken)) { 
            Debug.LogError("Cancelled Login Mostly or some other issue.");
            UIController.instance.HideLoadingAnimation();
            if (FbLogin.instance != null)
            {
                FbLogin.instance.ToggleLoginButtonStates(true);
                FbLogin.LoginButtonClick = 0;
            }
            return;
        }

        Credential credential = OAuthProvider.GetCredential(
            providerId: "apple.com",
            idToken: args.userInfo.idToken,
            rawNonce: FirebaseAuthManager.GenerateRandomString(32),
            accessToken: null
        );

        FirebaseAuthManager.Auth.SignInWithCredentialAsync(credential).ContinueWith(task => {
            if (task.IsCanceled)
            {
                Debug.LogError("SignInWithCredentialAsync was canceled.");
                return;
            }
            if (task.IsFaulted)
            {
                Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
                return;
            }

            Firebase.Auth.FirebaseUser newUser = task.Result;

            // The JSON always carries the Apple user id. Name and email are added only when
            // non-empty, which IdServerRequest checks with HasField.
            JSONObject idServerRequestJson = new JSONObject();
            idServerRequestJson.AddField("id", args.userInfo.userId);
            Debug.LogError($"Apple id: {args.userInfo.userId}");
            Debug.LogError($"Name: {args.userInfo.displayName}");
            Debug.LogError($"email: {args.userInfo.email}");

            if (!string.IsNullOrEmpty(args.userInfo.displayName)) {
                UserWrapper.Name = args.userInfo.displayName;
                idServerRequestJson.AddField("name", args.userInfo.displayName);
            }

            if (!string.IsNullOrEmpty(args.userInfo.email)) {
                UserWrapper.Email = args.userInfo.email;
                idServerRequestJson.AddField("email", args.userInfo.email);
            }

            // IdServerRequest touches PlayerPrefs and UI objects, so it goes through the
            // dispatcher to run on the main thread instead of inside this continuation.
            commonInfra.Unity.PSThreadDispatcher.RunOnMainThread(IdServerRequestRoutine(idServerRequestJson));

            Debug.LogFormat("User signed in successfully: {0} ({1})", newUser.DisplayName, newUser.UserId);

        });
    }

    static IEnumerator IdServerRequestRoutine(JSONObject jsonObject)
    {
        IdServerRequest(jsonObject);
        yield return null;
    }

    /// <summary>
    /// Copies whichever fields the JSON holds into UserWrapper and marks the login as Apple. An
    /// exception while reading fields is only logged, and the sync and PlayerPrefs writes still
    /// run.
    /// </summary>
    static void IdServerRequest(JSONObject jsonObject)
    {       
        UIController.instance.ShowLoadingAnimation();
        try
        {
            if (jsonObject.HasField("id"))
            {
                UserWrapper.AppleId = jsonObject.GetField("id").str;
            }
            if (jsonObject.HasField("name"))
            {
                UserWrapper.Name = jsonObject.GetField("name").str;
            }
            if (jsonObject.HasField("email"))
            {
                UserWrapper.Email = jsonObject.GetField("email").str;
            }

            UserWrapper.LoginType = UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE;

        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        UserWrapper.syncToServer();

        PlayerPrefs.SetInt("FIRST_LAUNCH", 1);
        // LAUNCH_TIME is written only when missing, so it keeps the first recorded time across
        // later sign-ins.
        if (!PlayerPrefs.HasKey("LAUNCH_TIME"))
        {
            PlayerPrefs.SetString("LAUNCH_TIME", PSUtil.GetCurrentTimestamp().ToString());
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// The attribute lets native code call this under ahead-of-time compilation. That is why it is
    /// static and reaches the pending callback only through s_LoginCompletedCallback.
    /// </summary>
    [MonoPInvokeCallback(typeof(LoginCompleted))]
    private static void LoginCompletedCallback(int result, [MarshalAs(UnmanagedType.Struct)] UserInfo info)
    {
        CallbackArgs args = new CallbackArgs();
        // A non-zero result means success: the user fields are copied and error stays null. A zero
        // result carries only the error, so idToken stays null.
        if (result != 0)
        {
            args.userInfo = new UserInfo
            {
                idToken = info.idToken,
                displayName = info.displayName,
                email = info.email,
                userId = info.userId,
                userDetectionStatus =info.userDetectionStatus
            };
        }
        else
        {
            args.error = info.error;
        }

        s_LoginCompletedCallback(args); 
        
        // Clearing the slot after the callback is what lets the next Login call pass its
        // in-progress check.
        s_LoginCompletedCallback = null;
    }

    [MonoPInvokeCallback(typeof(GetCredentialStateCompleted))]
    private static void GetCredentialStateCallback([MarshalAs(UnmanagedType.SysInt)] UserCredentialState state)
    {
        CallbackArgs args = new CallbackArgs
        {
            credentialState = state
        };

        s_CredentialStateCallback(args);

        s_CredentialStateCallback = null;
    }

    /// <summary>
    /// Each slot holds at most one pending callback. Login and GetCredentialState throw
    /// InvalidOperationException if theirs is already set.
    /// </summary>
    private static Callback s_LoginCompletedCallback = null;
    private static Callback s_CredentialStateCallback = null;

    public void GetCredentialState(string userID)
    {
        GetCredentialState(userID, TriggerCredentialStateEvent);
    }

    public void GetCredentialState(string userID, Callback callback)
    {
        if (s_CredentialStateCallback != null)
            throw new System.InvalidOperationException("Credential state fetch called while another request is in progress");

        s_CredentialStateCallback = callback;
        GetCredentialStateInternal(userID);
    }

    private void GetCredentialStateInternal(string userID)
    {
    }

    public void Login()
    {
        Login(TriggerOnLoginEvent);
    }

    public void Login(Callback callback)
    {
        if (s_LoginCompletedCallback != null)
            throw new System.InvalidOperationException("Login called while another login is in progress");

        s_LoginCompletedCallback = callback;
        LoginInternal();
    }

    private void LoginInternal()
    {
    }

    /// <summary>
    /// A non-null error routes the args to onError instead. Otherwise the event is queued, so its
    /// listeners run later in Update on the main thread.
    /// </summary>
    private void TriggerOnLoginEvent(CallbackArgs args)
    {
        if (args.error != null)
        {
            this.TriggerOnErrorEvent(args);
            return;
        }

        s_EventQueue.Enqueue(() =>
        {
            if (this.onLogin != null)
            {
                this.onLogin.Invoke(args);
            }
        });
    }

    private void TriggerCredentialStateEvent(CallbackArgs args)
    {
        if (args.error != null)
        {
            this.TriggerOnErrorEvent(args);
            return;
        }

        s_EventQueue.Enqueue(() =>
        {
            if (this.onCredentialState != null)
            {
                this.onCredentialState.Invoke(args);
            }
        });
    }

    private void TriggerOnErrorEvent(CallbackArgs args)
    {
        s_EventQueue.Enqueue(() =>
        {
            if (this.onError != null)
            {
                this.onError.Invoke(args);
            }
        });
    }

    /// <summary>
    /// Drains the whole queue each frame, including actions queued while earlier ones run.
    /// </summary>
    public void Update()
    {
        Action action;
        while (s_EventQueue.TryDequeue(out action))
        {
            action.Invoke();
        }
    }
}
