/*
 * Coin shop screen: on start it builds one item panel per coin product under the "Content" child,
 * scrolls to the chosen section and hides the purchase popup. Buying a product opens a popup with
 * its name, picture and coin count, and shows a gacha button beside the exit button. SetSection
 * only takes effect if it is called before Start, because the section is read there and nowhere
 * else.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class Shop : MonoBehaviour {

    [SerializeField]
    public int CoinStartIndex;

    #region UI Value
    [SerializeField]
    private GameObject popupGetCoin;
    [SerializeField]
    private Image popupImg;
    [SerializeField]
    private Text popupName;
    [SerializeField]
    private Text popupCoins;
    [SerializeField]
    private Button btnGacha;
    [SerializeField]
    private Button btnExit;
    [SerializeField]
    private GameObject removeAdsTip;
    #endregion
    private List<GameObject> _ItemList;
    private int _sectionIndex;

    /// <summary>
    /// Index of the first key item; goToSection(1) scrolls the list to this position.
    /// </summary>
    [SerializeField]
    public int KeyStartIndex = 7;
	// Use this for initialization
	void Start () {
        refresh();
        goToSection(_sectionIndex);
        HidePopup();
	}

    void OnEnable()
    {
        HideGachaButton();
        // The remove-ads tip shows only in the China region, with the online "FullScreenAd" value
        // set to "on" and no "ROD_VIP" flag; ShowPopup repeats the same check.
        bool bReMoveAds = (Yodo1SDK.IsChinaRegion() && Yodo1SDK.OnlineValue("FullScreenAd").Equals("on") && PlayerPrefs.GetInt("ROD_VIP") == 0);
        removeAdsTip.SetActive(bReMoveAds);
    }
	
    void Update()
    {
        //ESC
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // ESC goes through the game manager's back handling with the shop's back type, which
            // may call Close.
            Singleton<GameManager>.Instance().BackFunction(UIType.BACK_TYPE_EIGHT_SHOP, delegate() {
                Close();
            });
        }
    }

    public void Close()
    {
        Destroy(this.gameObject);
        // Leaving the shop also ends battery-saving mode.
        GameController.LeaveBatterySaving();
    }

    public void SetSection(int sectionIdx)
    {
        _sectionIndex = sectionIdx;
    }

    private void goToSection(int sectionIdx)
    {
        //go to UI section
        var scrollRect = transform.GetComponentInChildren<ScrollRect>();


        if (scrollRect != null && scrollRect.content != null && scrollRect.content.childCount > 0)
        {

            //need update layout first
            Canvas.ForceUpdateCanvases();

            //list width
            var listWidth = scrollRect.content.rect.width * scrollRect.content.localScale.x;

            // Only sections 0 and 1 move the list; any other index leaves its position unchanged.
            if (sectionIdx == 0) {
                var anchoredPosition = scrollRect.content.anchoredPosition;
                anchoredPosition.x = listWidth * 0.5f;

                scrollRect.content.anchoredPosition = anchoredPosition;
            }

            if (sectionIdx == 1)
            {
                var anchoredPosition = scrollRect.content.anchoredPosition;

                // Section 1 moves further left by the share of children before KeyStartIndex:
                // width 2000, 10 children and KeyStartIndex 7 give 1000 - 0.7 × 2000 = -400.
                anchoredPosition.x = listWidth * 0.5f - ( (float)KeyStartIndex / scrollRect.content.childCount) * listWidth;

                scrollRect.content.anchoredPosition = anchoredPosition;
            }


        }
    }

    private void refresh()
    {
        // Earlier panels are destroyed before the list is rebuilt.
        if (_ItemList != null)
        {
            foreach (GameObject tmp in _ItemList)
            {
                Destroy(tmp);
            }
        }

        List<ProductData.Product> coinProducts = ProductData.GetCoinProducts();
        foreach(ProductData.Product p in coinProducts)
        {
            //player panel
            var Item = Instantiate(Resources.Load<GameObject>("UI/Shop/ItemPanel"));
            if (Item == null) { continue; }

            var content = transform.FindInChildren("Content");

            Item.transform.SetParent(content);
            Item.transform.localScale = Vector3.one;
            Item.transform.localPosition = Vector3.zero;

            var _UIProduct = Item.GetComponent<UIProductItem>();
            if (_UIProduct != null)
            {                
                _UIProduct.SetProductInfo(p.productId, p.formattedPrice);
            }
            // The buy callback opens the popup for the bought product.
            _UIProduct.onBuyProduct = (ProductData.Product boughtProduct) =>
            {
                ShowPopup(boughtProduct);
            };
        }
    }

    private void HideGachaButton()
    {
        // With the gacha button hidden, the exit button sits centred; ShowGachaButton shifts it
        // 120 units left to make room.
        btnExit.transform.localPosition = new Vector3(0f, -323f, 0f);
        btnGacha.gameObject.SetActive(false);
    }

    private void ShowGachaButton()
    {
        // The gacha button's Flash animation starts 1 s after the button appears.
        btnGacha.gameObject.SetActive(true);
        btnExit.transform.localPosition = new Vector3(-120f, -323f, 0f);
        //After 1s, display the flash of Gacha butotn
        Invoke("DisplayGachaFlash", 1);
    }

    private void DisplayGachaFlash()
    {
        btnGacha.GetComponent<Animator>().Play("Flash");
    }

    public void ClickGachaButton()
    {   
        // Opens the character gacha from the main UI, then closes the shop.
        UIManager.Instance().MainUI().ClickBtnCharacterGacha();
        Close();
    }

    public void ShowPopup(ProductData.Product product)
    {
        popupGetCoin.SetActive(true);

        bool bReMoveAds = (Yodo1SDK.IsChinaRegion() && Yodo1SDK.OnlineValue("FullScreenAd").Equals("on") && PlayerPrefs.GetInt("ROD_VIP") == 0);
        removeAdsTip.SetActive(bReMoveAds);

        var contents = ProductData.FindContents(product.productId);
        // Packs without contents or a "Coins" entry show an empty count rather than 0.
        if (contents != null && contents.ContainsKey("Coins"))
        {
            // The coin count is formatted with thousands separators and followed by the localized
            // coins word.
            popupCoins.text = string.Format("{0:N0}", contents["Coins"]) + " " + TextHelper.Text("TXT_COINS");
        }
        else
        {
            popupCoins.text = string.Empty;
        }
        popupName.text = TextHelper.Text(ProductData.FindProductName(product.productId));
        popupImg.overrideSprite = Resources.Load(ProductData.FindPictureRef(product.productId), typeof(Sprite)) as Sprite;

        ShowGachaButton();
    }

    public void HidePopup()
    {
        popupGetCoin.SetActive(false);
    }

    void HandleBuyProduct(ProductData.Product p)
    {
        ShowPopup(p);
    }

}
