/*
 * Empty MonoBehaviour that only imports Firebase and adds no behaviour.
 */
using UnityEngine;
using Firebase;

public class FirebaseAnalyticsInitializer : MonoBehaviour
{
}
