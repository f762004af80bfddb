/*
 * Loads store product details at startup and forwards purchase and restore requests to the Android
 * store manager. Init sends the product request with a callback object whose handler parses the
 * JSON reply and, when it yields products, updates ProductData.
 */
using UnityEngine;

public class IAPurchaser {

    public IAPurchaser() { }

    public static void Init()
    {
        string[] infos = ProductData.GetProductRequestData();
        string[] infos2 = ProductData.GetProductCharacterRequestData();
        // No request is sent when ProductData supplies no products; only an error is logged.
        if (infos == null || infos.Length <= 0)
        {
            Debug.LogError("IAPurchaser, Init, GetProductRequestData Failed");
            return;
        }

        CallbackBehaviour requestBehaviour = CallbackBehaviour.New();
        requestBehaviour.OnResponseCallback = (string jsonData) => {
            System.Collections.Generic.List<Yodo1ManagerAndroid.ProductData> productList = Yodo1ManagerAndroid.ParseFromResponseProductData(jsonData);
            if (productList.Count > 0)
            {
                Debug.Log("IAPurchaser, Init, RequestProductData Succeeded");
                ProductData.UpdateProducts(productList);
            }
            else
            {
                Debug.LogError("IAPurchaser, Init, RequestProductData, ParseRequestProductData Failed");
                Debug.Log(jsonData);
            }

            // The callback behaviour is passed to Store once the reply is handled, whether parsing
            // succeeded or not.
            CallbackBehaviour.Store(requestBehaviour);
        }; 
        Yodo1ManagerAndroid.RequestProductData(requestBehaviour, requestBehaviour.OnResponse);
    }

    public static void PurchaseConsumable(string pid, MonoBehaviour obj, Yodo1SDK.Callback callback)
    {
        Yodo1ManagerAndroid.PurchaseConsumable(pid, obj, callback);
    }

    public static void RestoreCharacter(MonoBehaviour obj, Yodo1SDK.Callback callback)
    {
        Yodo1ManagerAndroid.Restore(obj, callback);
    }
}
