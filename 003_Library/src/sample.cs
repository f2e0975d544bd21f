using UnityEngine;
using System;

/// <summary>
/// The type argument is accepted but never stored.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
  public MonoPInvokeCallbackAttribute(Type type)
  {
  }
}

public class sample : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        // Error level keeps these messages visible where lower log levels are filtered.
        Debug.LogError("Event system is enabled");
    }

    void OnDisable()
    {
        Debug.LogError("Event System is disabled........ ");
    }
}
