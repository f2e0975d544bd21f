/*
 * Unity component holding references for a Firebase authentication object, a signed-in user and a
 * user profile.
 */
using UnityEngine;
using Firebase;
using Firebase.Auth;
using UnityEngine.UI;

public class FirebaseAuth : MonoBehaviour
{
    private Firebase.Auth.FirebaseAuth auth;
    private Firebase.Auth.FirebaseUser user;
    private UserProfile profile;
    void Start()
    {
    }

    public void AuthenticateWithGoogle()
    {
        
    }

    void InitializeFirebase()
    {
    }

}
