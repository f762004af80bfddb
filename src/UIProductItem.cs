/*
 * Shows one store product and starts its purchase. SetProductInfo stores the product id and
 * formatted price, looks up the product's contents map and fills the labels and picture through
 * refresh; it must run before Buy, which reads the same id and contents. Buy logs a charge request
 * under a fresh order number, then asks the purchaser for a consumable purchase. The response
 * handler on the callback object credits any "Coins" content, logs the reward and the successful
 * charge, calls onBuyProduct, and passes the callback object to CallbackBehaviour.Store.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UIProductItem : MonoBehaviour
{
    [SerializeField]
    public Text TextItemDesc;
    [SerializeField]
    public Text TextPrice;
    [SerializeField]
    public Text TxtContentDesc;
    [SerializeField]
    public Image ImagePicture;
    [SerializeField]
    public Text TextBonusTitle;
    [SerializeField]
    public Text TextBonusCount;   

    /// <summary>
    /// Called with the product record only after a successful purchase whose contents include
    /// Coins.
    /// </summary>
    public Action<ProductData.Product> onBuyProduct;

    private string pid_;
    private string price_;
    private string formattedPrice_;
    private Dictionary<string, int> contents_; // 상품에 포함된 아이템 정보 Key(아이템종류), Value(개수) 타입..

    public Action onBuySuccess;

    // 상품 정보를 설정합니다.
    public void SetProductInfo(string pid, string formattedprice)
    {
        pid_ = pid;
        formattedPrice_ = formattedprice;
        contents_ = ProductData.FindContents(pid_);
        refresh();
    }

    // 상품을 구매를 시도합니다.
    public void Buy()
    {
        // product is dereferenced without a check, so pid_ must be an id known to ProductData.
        var product = ProductData.FindProduct(pid_);

        double priceValue = 0;
        // A price string that does not parse is reported as 0.
        double.TryParse(product.price, out priceValue);
        string currencyCode = product.currencyCode;

        int goldCoins = 0;
        if (contents_ != null)
        {
            // goldCoins stays 0 when contents_ is null or has no Coins entry.
            contents_.TryGetValue("Coins", out goldCoins);
        }

        // 결제요청 이벤트 기록
        string orderId = Helper.CreateOrderNumber(64);

        StatisticsAnalytics.ChargeRequest(orderId, pid_, priceValue, currencyCode, goldCoins, StatisticsAnalytics.PaySource.GooglePlay);

        // The lambda captures product, orderId and requestBehaviour, so the response handler logs
        // success under the same order number as the request.
        CallbackBehaviour requestBehaviour = CallbackBehaviour.New();
        requestBehaviour.OnResponseCallback = (jsonData) =>
        {
            string message = string.Empty;
            if (Yodo1ManagerAndroid.IsPurchaseConsumableSucceeded(jsonData, out message))
            {
                Debug.Log("UIProductItem, Buy, PurchaseConsumable: " + pid_ + " Succeeded Data: " + jsonData);

                // Checks contents_ for null here, like the null check above. Only "Coins" is
                // granted; other content keys award nothing.
                if (contents_ != null && contents_.Count > 0)
                {
                    // 코인증가
                    if (contents_.ContainsKey("Coins"))
                    {
                        Helper.AddCoin(contents_["Coins"]);

                        // analytics 이벤트 기록.
                        StatisticsAnalytics.Reward(contents_["Coins"], 2);

                        if (onBuyProduct != null)
                            onBuyProduct(product);
                    }
                }

                StatisticsAnalytics.ChargeSuccess(orderId, StatisticsAnalytics.PaySource.GooglePlay);
            }
            else
            {
                Debug.LogError("UIProductItem, Buy, PurchaseConsumable: " + pid_ + " Failed: " + message);
            }

            // Store runs after both success and failure, once the result has been handled.
            CallbackBehaviour.Store(requestBehaviour);
        };

        IAPurchaser.PurchaseConsumable(pid_, requestBehaviour, requestBehaviour.OnResponse);
    }

    private void refresh()
    {
        // 상품 제목
        if (TextItemDesc != null)
            TextItemDesc.text = TextHelper.Text(ProductData.FindProductName(pid_));

        // 상품 가격
        if (TextPrice != null)
            TextPrice.text = formattedPrice_;

        // 스킨 & 코인개수 내용 Text 적용
        if (TxtContentDesc != null && contents_ != null && contents_.Count > 0)
        {
            // When both Skin and Coins are present, the Coins text overwrites the Skin count
            // because it is assigned second.
            if (contents_.ContainsKey("Skin"))
                TxtContentDesc.text = contents_["Skin"].ToString();

            if (contents_.ContainsKey("Coins"))
                TxtContentDesc.text = Utility.SetNumFormat(contents_["Coins"]) + " " + TextHelper.Text("TXT_COINS");

            // The bonus labels change only when a BonusAmount entry exists. A value of 0 hides
            // both, and 1500 shows as 1,500 in an English culture, followed by the coins text.
            if (contents_.ContainsKey("BonusAmount"))
            {
                TextBonusTitle.gameObject.SetActive(contents_["BonusAmount"] > 0);
                TextBonusCount.gameObject.SetActive(contents_["BonusAmount"] > 0);
                TextBonusCount.text = string.Format("{0:N0}", contents_["BonusAmount"]) + " " + TextHelper.Text("TXT_COINS");
            }
                
        }


        if (ImagePicture)
        {
            string pictureRef = ProductData.FindPictureRef(pid_);

            // pictureRef is a Resources path. If nothing loads, overrideSprite becomes null and
            // the Image shows its own sprite.
            ImagePicture.overrideSprite = Resources.Load(pictureRef, typeof(Sprite)) as Sprite;
        }
    }
}
