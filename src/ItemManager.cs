/*
 * Keeps the game's item catalog in memory and mirrors each item's owned flag, equipped flag and
 * level to Unity PlayerPrefs under per-index keys. Init builds the list from three parallel string
 * arrays plus the stored values, so it must run before most other calls; only IsItemEquipped and
 * GetItemInfo call it themselves when the list is null. SetEquipItem, UnlockItem and SetLevel each
 * change one item, found by type, and then call Save, which writes every entry back. The query
 * methods read the same shared list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemManager : Singleton<ItemManager>
{

    /// <summary>
    /// SetLevel accepts levels from 1 through 3, which matches this value.
    /// </summary>
    public const int	ITEM_MAX_LEVEL			= 3;
	public const int	ITEM_TYPE_MAGNET		= 0;
    public const int ITEM_TYPE_BIG_COIN			= 1;
	public const int	ITEM_TYPE_SOUND_JUMP_FART			= 2;
	public const int	ITEM_TYPE_TBD1				= 3;
	public const int	ITEM_TYPE_TBD2				= 4;
    public const int ITEM_TYPE_TBD3				= 5;
	public const int ITEM_TYPE_TBD4				= 6;
	public const int	ITEM_TYPE_TBD5				= 7;
	public const int	ITEM_TYPE_TBD6				= 8;
    public const int ITEM_TYPE_TBD7				= 9;
	public const int ITEM_TYPE_TBD8				= 10;
	public const int	ITEM_TYPE_TBD9				= 11;
	public const int	ITEM_TYPE_TBD10				= 12;
    public const int ITEM_TYPE_TBD11				= 13;
	public const int ITEM_TYPE_TBD12				= 14;
	public const int	ITEM_TYPE_TBD13				= 15;
	public const int	ITEM_TYPE_TBD14				= 16;
    public const int ITEM_TYPE_TBD15				= 17;
	public const int ITEM_TYPE_TBD16				= 18;
	public const int	ITEM_TYPE_TBD17				= 19;
	public const int	ITEM_TYPE_TBD18				= 20;
	public const int ITEM_TYPE_TBD19				= 21;
	public const int ITEM_TYPE_TBD20				= 22;
	public const int	ITEM_TYPE_TBD21				= 23;
	public const int	ITEM_TYPE_TBD22				= 24;
    /// <summary>
    /// NUM_ITEMS is the loop count in Init, Save and Reset, so each of the three string arrays
    /// needs at least this many entries; each has 25, and index i of every array describes item
    /// type i.
    /// </summary>
    public const int NUM_ITEMS					= 25;

	public const int NUM_IMPLEMENTED_ITEMS		= 25;

    /// <summary>
    /// Item is a reference type, so objects returned by Find or GetItemInfo are the stored entries,
    /// and changing them changes the list that Save writes out.
    /// </summary>
    public class Item
    {
        public int type;
        public string name;
		public string desc;
        public string image;
        public bool isOwned;
        public bool isEquipped;
        /// <summary>
        /// Level is written to and read from preferences with the ownership flags; a missing key
        /// reads as level 0.
        /// </summary>
        public int _Level;

        public Item(int givenType, string givenName, string givenImage, string givenDesc, bool givenIsOwned, bool givenIsEquipped, int givenLevel = 0)
        {
            type = givenType;
            name = givenName;
            image = givenImage;
            desc = givenDesc;
            isOwned = givenIsOwned;
            isEquipped = givenIsEquipped;
            _Level = givenLevel;
        }

        public void SetEquip()
        {
            isEquipped = true;
        }
    }

    /// <summary>
    /// Null until Init runs; after Init it holds NUM_ITEMS entries in type order, so a list index
    /// equals the item's type.
    /// </summary>
    private List<Item> itemList;

	[HideInInspector]
	private string[] itemDesc = 
	{
		"Suck in coins near player.",
		"10% chance of coins turning big",
		"Farts when jumping",
		"Become 10% smaller. NOT IMPLEMENTED",
		"Room that player dies in won't appear for 1 run. NOT IMPLEMENTED",
		"Survive 1 electrocution. NOT IMPLEMENTED",
		"10% of gold stays on ground after death. NOT IMPLEMENTED",
		"Head start power-up blast through 1 more room. NOT IMPLEMENTED",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
	};

    private string[] itemNameArray =
	{
		"Coin Magnet",
		"Coin Magnifier",
		"Cool Beans",
		"Dwarfism",
		"Strange Map",
		"Anti-Electric Underpants ",
		"Tombstone",
		"Rocket Booster",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
		"TBD",
    };

    private string[] itemImageArray =
    {
        "itemGoldMagnet",
        "itemCoinMagnifier",
        "itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
        "itemBean", 
		"itemBean",
    };
    
    private ItemManager()
    {
    }

    public void Init()
    {
        // Reusing and clearing the list lets Init be called again to reload from preferences
        // without adding duplicate entries.
        if (itemList == null)
        {
            itemList = new List<Item>();
        }
        itemList.Clear();
        for (int i = 0; i < NUM_ITEMS; ++i)
        {
            // A missing key reads as 0, so a fresh install starts with nothing owned or equipped,
            // and only a stored value of exactly 1 counts as true.
            bool isOwned = PlayerPrefs.GetInt("isCurrentItemOwned" + i, 0) == 1? true : false;
            bool isEquipped = PlayerPrefs.GetInt("isCurrentItemEquipped" + i, 0) == 1? true : false;
            int level = PlayerPrefs.GetInt("currentItemLevel" + i, 0);
            itemList.Add(new Item(i, itemNameArray[i], itemImageArray[i], itemDesc[i], isOwned, isEquipped, level));
        }
    }

    public void Save()
    {
        if (itemList == null)
            Debug.Log("ERROR! itemList is null");

        for (int i = 0; i < NUM_ITEMS; ++i)
        {
            // Convert.ToInt32 turns true into 1 and false into 0, the values Init tests for when
            // reading back.
            PlayerPrefs.SetInt("isCurrentItemOwned" + i, System.Convert.ToInt32(itemList[i].isOwned));
            PlayerPrefs.SetInt("isCurrentItemEquipped" + i, System.Convert.ToInt32(itemList[i].isEquipped));
            PlayerPrefs.SetInt("currentItemLevel" + i, itemList[i]._Level);
        }
    }

    public void Reset()
    {
        if (itemList == null)
            Debug.Log("ERROR! itemList is null");

        for (int i = 0; i < NUM_ITEMS; ++i)
        {
            // Ownership and equip state are cleared both in preferences and in memory, while
            // stored and in-memory levels keep their values.
            PlayerPrefs.SetInt("isCurrentItemOwned" + i, 0);
            PlayerPrefs.SetInt("isCurrentItemEquipped" + i, 0);
            var item = itemList[i];
            item.isOwned = false;
            item.isEquipped = false;
            itemList[i] = item;
        }
    }

    public void SetEquipItem(int itemType)
    {
        if (itemList != null)
        {
            Item itemData = itemList.Find(x => x.type == itemType);
            if (itemData != null)
            {
                // Equipping requires ownership, and an item that is already equipped is left as it
                // is without saving.
                if (itemData.isOwned == true && itemData.isEquipped == false)
                {
                    itemData.SetEquip();
                    Save();
                }
            }
        }
    }

    public bool IsItemEquipped(int givenID)
    {
        if (itemList == null)
        {
            Init();
        }
        // Returns true when the item is equipped or owned, so an owned item counts here even while
        // isEquipped is false; givenID is a list index and must be from 0 to NUM_ITEMS - 1.
        return (itemList[givenID].isEquipped || itemList[givenID].isOwned) ? true : false;
    }

	public Item GetItemInfo(int itemType)
	{
		if (itemList == null)
		{
			Init();
		}
		if (itemList != null)
		{
            // Find returns null for a type that matches no entry, so a type outside 0 to 24 gives
            // null.
            Item itemData = itemList.Find(x => x.type == itemType);
		
            return itemData;
		}
		return null;
	}

    public bool IsUnlocked(int itemType)
    {
        if (itemList != null)
        {
            Item itemData = itemList.Find(x => x.type == itemType);
            return itemData.isOwned;
        }
        return false;
    }

    public void UnlockItem(int itemType)
    {
        if (itemList != null)
        {
            // A first unlock sets the level to 1 and saves; an item that is already owned keeps
            // its current level.
            Item itemData = itemList.Find(x => x.type == itemType);
			if (itemData != null)
			{
				if (itemData.isOwned == false)
				{
					itemData.isOwned = true;
					itemData._Level = 1;
					Save();
				}
			}
		}
    }

    public void SetLevel(int itemType, int level)
    {
        if (itemList != null)
        {
            Item itemData = itemList.Find(x => x.type == itemType);
			if (itemData != null)
			{
				// Only owned items take a new level, and only from 1 to 3; for example SetLevel(0,
				// 4), or any call on an unowned item, changes nothing.
				if (itemData.isOwned && level > 0 && level <= 3)
				{
					itemData._Level = level;
					Save();
				}
			}
        }
    }

    public int GetLevel(int itemType)
    {
        if (itemList != null)
        {
            Item itemData = itemList.Find(x => x.type == itemType);
            return itemData._Level;
        }
        return 0;
    }

    /// <summary>
    /// Copies the image names of equipped items, in type order, into the caller's array and stops
    /// once it is full; slots after the last equipped item keep their earlier contents. With a
    /// 2-slot array and three equipped items, only the first two images are written.
    /// </summary>
    public void GetSelectedItems(string[] items)
    {
        int itemCount = 0;

        foreach (var item in itemList)
        {
            if (item.isEquipped)
            {
                items[itemCount] = item.image;
                ++itemCount;

                if (itemCount >= items.Length)
                    break;
            }
        }
    }

    /// <summary>
    /// Counts items whose owned flag is set, whether or not they are equipped.
    /// </summary>
    public int GetUnlockedItemNum()
    {
        if (itemList != null)
        {
            int itemCount = 0;
            foreach (var item in itemList)
            {
                if (item.isOwned)
                    ++itemCount;
            }
            return itemCount;
        }
        return 0;
    }

    /// <summary>
    /// Returns NUM_ITEMS after Init and 0 before it.
    /// </summary>
    public int GetItemsCount()
    {
        if (itemList != null)
        {
            return itemList.Count;
        }
        return 0;
    }
}
