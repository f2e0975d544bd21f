/*
 * Receives callback strings from the native side in the form "Class.Method:arguments" and calls
 * the public method of that name on the single live instance through reflection. Callbacks that
 * arrive before Start are stored in a static pending list. A coroutine then drains that list one
 * entry per pass and holds UpdateUserConsent back until AdNetwork.isSdkInitialised is true.
 * Batches read from storage are split into WriteableCallBackInfo entries, and its queue cleanup is
 * called even when parsing fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using commonInfra.Unity;
using UnityEngine;


public class NativeCallbackManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and used for both immediate and queued dispatch, so callbacks need Awake to
    /// have run.
    /// </summary>
    public static NativeCallbackManager instance;
    
    /// <summary>
    /// Stays false until Start, and decides whether incoming callbacks run at once or wait in
    /// pendingActions.
    /// </summary>
    static bool _isInitialized = false;

    private static List<string> pendingActions;

    /// <summary>
    /// Keeps the text before the first colon, then the part after its last dot, so
    /// "NativeCallbackManager.UpdateUserConsent:true$cn" gives "UpdateUserConsent". With no dot,
    /// LastIndexOf returns -1 and the whole name is kept.
    /// </summary>
    private static string GetMethodNameFromCallback(string data) {
        string name = data.Split(':')[0];
        return name.Substring(name.LastIndexOf('.') + 1);

    }
    
    private void Awake()
    {
        // Keeps the object across scene loads so that instance stays valid for later native calls.
        DontDestroyOnLoad(this);
        instance = this;
    }

    private void Start()
    {
        _isInitialized = true;     
        
        StartCoroutine(PendingActionsExecutor());
    }

    /// <summary>
    /// Each pass waits one frame and then runs only the first runnable entry. After that it breaks,
    /// so RemoveAt never shifts the loop index. If entries remain, it schedules itself again and
    /// first waits 0.5s when nothing ran. For example, with [UpdateUserConsent, X] and the SDK not
    /// ready, X runs first and consent then retries every half second.
    /// </summary>
    private IEnumerator PendingActionsExecutor()
    {
        yield return null;
        bool isRemoved = false;
        if (pendingActions == null || pendingActions.Count == 0)
            yield break;
        
        for (int i = 0; i < pendingActions.Count; i++)
        {
            if (GetMethodNameFromCallback(pendingActions[i]) == "UpdateUserConsent")
            {
                if (AdNetwork.isSdkInitialised)
                {
                    instance.HandleFunctionCallFromNative(pendingActions[i]);
                    pendingActions.RemoveAt(i);
                    isRemoved = true;
                    break;
                }
            }
            else
            {
                if (GetMethodNameFromCallback(pendingActions[i]) != "UpdateUserConsent")
                {
                    instance.HandleFunctionCallFromNative(pendingActions[i]);
                    pendingActions.RemoveAt(i);
                    isRemoved = true;
                    break;
                }
            }
        }

        if (pendingActions.Count > 0)
        {
            if (!isRemoved)
            {
                yield return new WaitForSeconds(.5f);
            }
            
            PSThreadDispatcher.RunOnMainThread(PendingActionsExecutor());
        }
    }


    public void SendDataToCCPAv3(string data)
    {
        CCPAv3.UIControllerDataCallback(data);
    }
    
    
    public void HandleNativeCallback(string methodName, string arguments)
    {
        Type thisType = typeof(NativeCallbackManager);
        // GetMethod finds only public methods, so callback targets must stay public and take a
        // single string.
        System.Reflection.MethodInfo theMethod = thisType.GetMethod(methodName);
        object[] parameters = new object[] { arguments };

        // Check if the instance is not null before invoking the method
        if (NativeCallbackManager.instance != null && parameters != null)
        {
            theMethod.Invoke(NativeCallbackManager.instance, parameters);
        }
    }
    
    bool appLoaded = false;

    List<string> notifData = new List<string>();

    /// <summary>
    /// Entries are separated by underscores. The callback list is read back from
    /// WriteableCallBackInfo after InitialiseListOfCallBacks, not from the objects built in the
    /// loop.
    /// </summary>
    public void ParseInfoFromStorageAndExecuteCallBacks(string stringListOfCallBackInfo)
    {
        try
        {
            // Before Start has run, the first call creates the pending list, and its entries wait for
            // PendingActionsExecutor.
            if (!_isInitialized && pendingActions == null)
            {
                pendingActions = new List<string>();
            }
            string[] splitArray = stringListOfCallBackInfo.Split(char.Parse("_"));
            WriteableCallBackInfo.InitialiseListOfCallBacks();
            for (int i = 0; i < splitArray.Length; i++)
            {
                WriteableCallBackInfo writeableCallBackInfo = new WriteableCallBackInfo(splitArray[i]);
            }

            var listOfCallback = WriteableCallBackInfo.getListOfCallbacks();
                
            if (listOfCallback != null && listOfCallback.Count > 0)
            {
                for (int i = 0; i < listOfCallback.Count; i++)
                {
                    // Rebuilds the "Class.Method:arguments" form that HandleFunctionCallFromNative
                    // expects.
                    var callbackData = listOfCallback[i].methodName + ":" + listOfCallback[i].arguments;
                    if (_isInitialized)
                    {
                        instance.HandleFunctionCallFromNative(callbackData);
                    }
                    else
                    {
                        pendingActions.Add(callbackData);
                    }
                }
            }
            else
            {   //QALOGS
                Debug.LogError("QALOGS Exception in ParseInfoFromStorageAndExecuteCallBacks LISTOFCALLBACKS IS NULL"); //QALOGS
            }

        }
        catch (Exception ex)
        {   //QALOGS
            Debug.LogError("QALOGS Exception in ParseInfoFromStorageAndExecuteCallBacks " + ex);   //QALOGS
        }
        finally
        {
                // Sits in finally so it runs after success, an empty list, or an exception.
                Debug.LogError("QALOGS WriteableCallBackInfo.removeGivenCallBackIdsFromQueue being called");   //QALOGS
                WriteableCallBackInfo.removeGivenCallBackIdsFromQueue();
        }
    }
    

    /// <summary>
    /// Only the text between the first and second colon becomes the arguments, and only the
    /// NativeCallbackManager class prefix is dispatched. Any other prefix, a missing dot, or a
    /// thrown exception makes the call end silently.
    /// </summary>
    void HandleFunctionCallFromNative(string data)
    {
        try
        {
                
            if (!String.IsNullOrEmpty(data))
            {
                string[] splitedData = data.Split(':');
                if (splitedData.Length > 1)
                {
                    string[] splitedFunctionName = splitedData[0].Split('.');
                    try
                    {
                        if (splitedFunctionName.Length > 1)
                        {
                            string functionClassName = splitedFunctionName[0];
                            string functionName = splitedFunctionName[1];
                            string functionArguments = splitedData[1];
                                        
                            switch (splitedFunctionName[0])
                            {

                                case "NativeCallbackManager":
                                    HandleNativeCallback(functionName, functionArguments);
                                    break;
                                            
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }
    
    
    public void UpdateUserConsent(string consentParams){
        if(string.IsNullOrEmpty(consentParams)){
            return;
        }

        // "true$cn" gives consent true and name "cn", while "true" alone gives an empty name. Text
        // that does not parse as a boolean leaves gdprConsent false.
        String[] parts = consentParams.Split(new string[] { "$" }, StringSplitOptions.RemoveEmptyEntries);
        Boolean gdprConsent;
        Boolean.TryParse(parts[0], out gdprConsent);
        var piplName = parts.Length > 1 ? parts[1] : string.Empty;
        
        GameEvents.RaiseOnUserConsentUpdated(gdprConsent, piplName);
    }

    public void ExecutingFunctionsAfterGettingSharedData(string sharedData)
    {
        QuestsWrapper.ExecutingFunctionsAfterGettingSharedData(sharedData);
    }
   
}
