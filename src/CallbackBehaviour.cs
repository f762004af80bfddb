/*
 * Carries one native JSON response to a C# handler: New parents a fresh object under the Yodo1SDK
 * singleton, OnResponse forwards the string to OnResponseCallback when one is set, and Store
 * destroys the object.
 */
using UnityEngine;

/// <summary>
/// 监听Native回调
/// </summary>
public class CallbackBehaviour : MonoBehaviour
{
    public delegate void ResponseCallback(string jsonData);

    public ResponseCallback OnResponseCallback;

    public static CallbackBehaviour New()
    {
        var go = new GameObject("RequestBehaviour");
        // Needs SingletonBehaviour<Yodo1SDK>.CreateInstance called first, or Instance() returns
        // null and this line throws.
        go.transform.SetParent(SingletonBehaviour<Yodo1SDK>.Instance().transform);
        var requestBehaviour = go.AddComponent<CallbackBehaviour>();

        return requestBehaviour;
    }

    public static void Store(CallbackBehaviour requestBehaviour)
    {
        if (requestBehaviour == null || requestBehaviour.gameObject == null)
        {
            return;
        }

        Destroy(requestBehaviour.gameObject);
    }

    public void OnResponse(string jsonData)
    {
        if (OnResponseCallback != null)
        {
            OnResponseCallback(jsonData);
        }
    } 
}
