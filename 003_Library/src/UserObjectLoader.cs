/*
 * Loads the user's data through UserWrapper when this component awakes.
 */
using UnityEngine;


public class UserObjectLoader : MonoBehaviour 
{
    void Awake()
    {
        UserWrapper.LoadUserData();
    }
}
