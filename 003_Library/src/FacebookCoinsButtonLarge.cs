/*
 * A component with no members that adds no behaviour of its own.
 */
using UnityEngine;

public class FacebookCoinsButtonLarge : MonoBehaviour
{
}
