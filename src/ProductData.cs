/*
 * Keeps a static product catalogue for in-app purchases. Init reads local entries from an XML text
 * resource into LocalEntryList_, then builds placeholder Product records from their ids.
 * UpdateProducts later replaces them with store data: ids containing "coin" go to the coin list
 * and all others to the character list. Lookup helpers search these lists by product id, and
 * GetProductRequestData supplies the local ids to request from the store. Every list starts empty,
 * so Init must run before lookups or request data return anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class ProductData
{
	// Store local file for information
	private static List<LocalDataEntry> LocalEntryList_ = new List<LocalDataEntry>();

	// Structure holding data for each products
	private static List<Product> ProductList_ = new List<Product>();

	/// <summary>
	/// Holds store products whose id lacks "coin"; only UpdateProducts fills it.
	/// </summary>
	private static List<Product> ProductListCharacters = new List<Product>();

	public struct Product
	{
		public Product(string pid) : this()
		{
			productId = pid;
		}

		/// <summary>
		/// Placeholder built from a local entry: only the id is set, the text fields are empty, and
		/// isConsumable stays false until store data replaces it.
		/// </summary>
		public Product(LocalDataEntry localEntry) : this()
		{
			productId = localEntry.pid_;
			title = String.Empty;
			price = String.Empty;
			description = String.Empty;
			currencyCode = String.Empty;
			formattedPrice = String.Empty;
		}

		/// <summary>
		/// consumable defaults to true, and UpdateProducts passes true for coin ids and false
		/// otherwise. price is the store's numeric price turned into text, while formattedPrice
		/// keeps the store's display string.
		/// </summary>
		public Product(Yodo1ManagerAndroid.ProductData iapProduct, bool consumable = true) : this()
		{
			productId = iapProduct.productId;
			title = iapProduct.title;
			price = iapProduct.price.ToString();
			description = iapProduct.description;
			currencyCode = iapProduct.currency;
			formattedPrice = iapProduct.priceDisplay;
			isConsumable = consumable;
		}

		public string productId { get; private set; }
		public string title { get; private set; }
		public string price { get; private set; }
		public string description { get; private set; }
		public string currencyCode { get; private set; }
		public string formattedPrice { get; private set; }
		public bool isConsumable { get; private set; }
	}
	
	public struct LocalDataEntry
	{
		public string pid_;
		public string pname_;
		public string refpicture_;
		public Dictionary<string, int> contents_;
	};

	/// <summary>
	/// Find returns default(LocalDataEntry) when no id matches, so an unknown id yields null here
	/// and in FindProductName and FindContents.
	/// </summary>
	public static string FindPictureRef(string productid)
	{
		LocalDataEntry localDataEntry = LocalEntryList_.Find((LocalDataEntry dataEntry) => dataEntry.pid_ == productid);
		return localDataEntry.refpicture_;
	}
	
	public static string FindProductName(string productid)
	{
		LocalDataEntry localDataEntry = LocalEntryList_.Find((LocalDataEntry dataEntry) => dataEntry.pid_ == productid);
		return localDataEntry.pname_;
	}
	
	/// <summary>
	/// The only keys are "Coins", "Skin" and "BonusAmount", whichever the entry's Content element
	/// held; the result is null if the entry had no Content element.
	/// </summary>
	public static Dictionary<string, int> FindContents(string productid)
	{
		LocalDataEntry localDataEntry = LocalEntryList_.Find((LocalDataEntry dataEntry) => dataEntry.pid_ == productid);
		return localDataEntry.contents_;
	}

	/// <summary>
	/// An unmatched id gives a default Product whose productId is null rather than throwing.
	/// </summary>
	public static Product FindProduct(string productid)
	{
		Product product = ProductList_.Find((Product p) => p.productId == productid);
		return product;
	}

	public static Product FindProductCharacter(string productid)
	{
		Product product = ProductListCharacters.Find((Product p) => p.productId == productid);
		return product;
	}

	/// <summary>
	/// Returns the live list, so callers see later clears and refills.
	/// </summary>
	public static List<Product> GetProducts()
	{
		return ProductList_;
	}

	/// <summary>
	/// Matching is a case-sensitive substring test: "coin_100" qualifies, "Coin_100" does not.
	/// After UpdateProducts the list already holds only coin ids, so this filter only narrows the
	/// placeholders made by InitProducts.
	/// </summary>
	public static List<Product> GetCoinProducts()
	{
		List<Product> coinPros = new List<Product>();
		foreach (Product i in ProductList_)
		{
			if (i.productId.Contains("coin"))
			{
				coinPros.Add(i);
			}
		}
		return coinPros;
	}

	public static  List<Product> GetProductCharacters()
	{
		return ProductListCharacters;
	}

	/// <summary>
	/// Returns the local product ids in XML order, or null when none were loaded, so callers must
	/// check for null. An entry without an ID element contributes a null key.
	/// </summary>
	public static string[] GetProductRequestData()
	{
		if(LocalEntryList_.Count > 0)
		{
			string[] iapKeys = new string[LocalEntryList_.Count];
			for(int i = 0; i < LocalEntryList_.Count;i++)
			{
				iapKeys[i] = LocalEntryList_[i].pid_;
			}
			return iapKeys;
		}
		
		return null;
	}

	/// <summary>
	/// Uses each character's m_index, as text, as its request key; returns null when
	/// CharacterManager has no characters.
	/// </summary>
	public static string[] GetProductCharacterRequestData()
	{
		if (Singleton<CharacterManager>.Instance().CharacterList.Count > 0)
		{
			string[] iapKeys = new string[Singleton<CharacterManager>.Instance().CharacterList.Count];
			for (int i = 0; i < Singleton<CharacterManager>.Instance().CharacterList.Count; i++)
			{
				iapKeys[i] = Singleton<CharacterManager>.Instance().CharacterList[i].m_index.ToString();
			}
			return iapKeys;
		}

		return null;
	}
	
	
	// Make this class able to retrieve data and save data
	public static void Init()
	{
		// Load must come before InitProducts because the placeholders are built from
		// LocalEntryList_.
		Load ();
		InitProducts ();
	}

	static void InitProducts()
	{
		ProductList_.Clear();
		ProductList_.Clear();

		// One placeholder per local entry, in file order.
		foreach (LocalDataEntry localEntry in LocalEntryList_)
		{
			ProductList_.Add(new Product(localEntry));
		}
	}

	/// <summary>
	/// Both lists are rebuilt from scratch, so any product missing from this call disappears.
	/// </summary>
	public static void UpdateProducts(List<Yodo1ManagerAndroid.ProductData> productList)
	{
		ProductList_.Clear();
		ProductListCharacters.Clear();

		// Sorts by numeric price, cheapest first, so both lists come out in that order. OrderBy is
		// stable, so products with equal prices keep the store's order.
		productList = productList.OrderBy(i => i.price).ToList();
		
		foreach (Yodo1ManagerAndroid.ProductData iapProduct in productList)
		{
			// Add own product data to be used by the game
			if (iapProduct.productId.Contains("coin"))
			{
				ProductList_.Add(new Product(iapProduct, true));
			}
			else
			{
				ProductListCharacters.Add(new Product(iapProduct, false));
			}
		}
    }

    // Load Data from XML file
    static void Load()
	{        
        //Cleanup
        LocalEntryList_.Clear();
        
        // Reads the XML text from the Resources path Xml/ProductLocalData.
        TextAsset assetTextTemp = Resources.Load("Xml/ProductLocalData") as TextAsset;

        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver stops the parser from fetching external DTDs or entities.
        xmlDoc.XmlResolver = null;
        
        if(assetTextTemp != null)
        {
			xmlDoc.LoadXml( assetTextTemp.text );
        }        

        // Only direct children named Product become entries; other elements are skipped.
        XmlNode rootNode = xmlDoc.DocumentElement;     
        foreach (XmlNode node in rootNode.ChildNodes)
        {
            if (!node.Name.Equals("Product"))
                continue;

            LocalDataEntry localEntry = new LocalDataEntry();

            foreach (XmlNode sub in node.ChildNodes)
            {
                // Unrecognised child elements are ignored, and a repeated element overwrites the
                // earlier value.
                if(sub.Name.Equals("ID"))
                {
                    localEntry.pid_ = sub.FirstChild.Value;
                }
                else if (sub.Name.Equals("Name"))
                {
                    localEntry.pname_ = sub.FirstChild.Value;
                }
                else if (sub.Name.Equals("PictureRef"))
                {
					// An empty PictureRef element leaves refpicture_ null.
					if(sub.FirstChild != null)
					{
						localEntry.refpicture_ = sub.FirstChild.Value;
					}
                }
                // Parse each element in this content
                else if (sub.Name.Equals("Content"))
                {
                    localEntry.contents_ = new Dictionary<string, int>();
                    foreach (XmlNode subsub in sub.ChildNodes)
                    {
                        if (subsub.Name.Equals("Coins"))
                        {
                            int coins = 0;
                            // TryParse sets the out value to 0 on failure, so <Coins>abc</Coins>
                            // stores Coins = 0.
                            int.TryParse(subsub.FirstChild.Value, out coins);
                            localEntry.contents_["Coins"] = coins;
                        }
                        else if (subsub.Name.Equals("Skin"))
                        {
                            int skins = 0;
                            int.TryParse(subsub.FirstChild.Value, out skins);
                            localEntry.contents_["Skin"] = skins;
                        }
                        else if (subsub.Name.Equals("BonusAmount"))
                        {
                            int bonus = 0;
                            int.TryParse(subsub.FirstChild.Value, out bonus);
                            localEntry.contents_["BonusAmount"] = bonus; ;
                        }
                        // Possible for adding other content values
                        else
                        {

                        }
                    }
                }
                else
                {

                }
            }
			
			// Entries are added even when some fields were never set.
			LocalEntryList_.Add(localEntry);
		}
	}
	
	static void HandlePurchase()
	{
		
	}
};
