/*
 * Wraps Firebase Auth in a singleton that Init creates once. AnonymousSignin and the Auth property
 * need Init to have run first. AnonymousSignin logs an error otherwise, and Auth dereferences the
 * null instance. A StateChanged handler tracks the current user and logs sign-ins and sign-outs.
 * Two static helpers build random nonce strings and SHA-256 hex digests.
 */
using Firebase.Auth;
using UnityEngine;
using Firebase.Extensions;
using System;
using System.Text;
using System.Security.Cryptography;

using AppleAuth;
using AppleAuth.Interfaces;
using AppleAuth.Native;


public class FirebaseAuthManager
{
    private FirebaseAuth _auth;
    private FirebaseUser _user;
    private AppleAuthManager _appleAuthManager;

    private static FirebaseAuthManager _instance;
    /// <summary>
    /// Throws NullReferenceException if read before Init.
    /// </summary>
    public static FirebaseAuth Auth => _instance._auth;

    public static void Init()
    {
        if (_instance != null)
        {
            Debug.LogError("FirebaseAuth already instantiated");
            return;
        }

        _instance = new FirebaseAuthManager();
        _instance.InitializeFirebaseAuth();
    }
    public static void AnonymousSignin(Action callBack)
    {
        if (_instance != null)
        {
            if (_instance._auth == null)
            {
                Debug.LogError("FirebaseAuth: Not initialized yet");                
            }
            else
            {
                _instance.SignInAnonymously(callBack);
            }
            
        }
        else
        {
            Debug.LogError("FirebaseAuth: Instance is null");
        }
        
    }
    void InitializeFirebaseAuth()
    {
        if (_auth == null) {
            _auth = FirebaseAuth.DefaultInstance;
            _auth.StateChanged += AuthStateChanged;
            // Called once by hand so that a user already restored at startup is recorded and
            // logged.
            AuthStateChanged(this, null);
        }
        else
        {
            Debug.LogError("FirebaseAuth already initialized");
        }
    }
    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        if (_auth.CurrentUser != _user)
        {
            // The outer check already makes the users differ, so this reduces to CurrentUser !=
            // null.
            bool signedIn = _user != _auth.CurrentUser
                           && _auth.CurrentUser != null;
            // A sign-out is logged only when a user had been recorded.
            if (!signedIn && _user != null)
            {
                Debug.LogError("Firebase: Signed out " + _user.UserId);
            }
            _user = _auth.CurrentUser;
            if (signedIn)
                Debug.LogWarning("Firebase: Signed in " + _user.UserId);
        }
    }

    void SignInAnonymously(Action callBack)
    {                

        // ContinueWith may run off the main thread, so this step only logs.
        _auth.SignInAnonymouslyAsync().ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                Debug.LogError("SignInAnonymouslyAsync was canceled.");
                return;
            }
            if (task.IsFaulted)
            {
                Debug.LogError("SignInAnonymouslyAsync encountered an error: " + task.Exception);
                return;
            }

            Firebase.Auth.FirebaseUser newUser = task.Result;
            Debug.LogError(string.Format("User signed in successfully: {0}:{1}", newUser.DisplayName , newUser.UserId));
        }).ContinueWithOnMainThread(mainThreadTask =>
		{
			callBack?.Invoke();
        });
        
    }

    /// <summary>
    /// Hashes the UTF-8 bytes with SHA-256 and returns 64 lowercase hex characters, two per byte.
    /// </summary>
    private static string GenerateSHA256NonceFromRawNonce(string rawNonce)
    {
        var sha = new SHA256Managed();
        var utf8RawNonce = Encoding.UTF8.GetBytes(rawNonce);
        var hash = sha.ComputeHash(utf8RawNonce);

        var result = string.Empty;
        for (var i = 0; i < hash.Length; i++)
        {
            result += hash[i].ToString("x2");
        }

        return result;
    }

    /// <summary>
    /// Builds the string by rejection sampling. Random bytes at or above the charset length are
    /// discarded, so every kept character is equally likely.
    /// </summary>
    public static string GenerateRandomString(int length)
    {
        if (length <= 0)
        {
            throw new Exception("Expected nonce to have positive length");
        }

        // 64 characters, so about one byte in four is kept.
        const string charset = "0123456789ABCDEFGHIJKLMNOPQRSTUVXYZabcdefghijklmnopqrstuvwxyz-._";
        var cryptographicallySecureRandomNumberGenerator = new RNGCryptoServiceProvider();
        var result = string.Empty;
        var remainingLength = length;

        var randomNumberHolder = new byte[1];
        while (remainingLength > 0)
        {
            var randomNumbers = new System.Collections.Generic.List<int>(16);
            // Bytes are drawn in batches of 16, and more batches follow until the length is
            // reached. For length 2, a batch starting 3, 200, 10 gives "3", skips 200, gives "A",
            // then stops.
            for (var randomNumberCount = 0; randomNumberCount < 16; randomNumberCount++)
            {
                cryptographicallySecureRandomNumberGenerator.GetBytes(randomNumberHolder);
                randomNumbers.Add(randomNumberHolder[0]);
            }

            for (var index = 0; index < randomNumbers.Count; index++)
            {
                if (remainingLength == 0)
                {
                    break;
                }

                var randomNumber = randomNumbers[index];

                // Numbers outside the charset length are skipped,
                // since the character set's length is less than 256.
                if (randomNumber < charset.Length)
                {
                    result += charset[randomNumber];
                    remainingLength--;
                }
            }
        }

        return result;
    }
}
