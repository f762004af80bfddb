/*
 * Tracks how many of each powerup the player owns, keyed by a type number that is also an index
 * into parallel name, description and price arrays. Init must run first: Load rebuilds the list
 * from PlayerPrefs keys "numPowerupOwned" plus the index, so element i holds type i. UsePowerup
 * lowers a count and writes it back through Save right away. PurchaseItem raises a count and
 * charges its price to the user's coins, but leaves saving to a later call.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerupManager : Singleton<PowerupManager> {
    /// <summary>
    /// Plain record for one powerup; after construction the manager changes only _NumOwned.
    /// </summary>
    public class Powerup    {
        public int _Type;
        public string _Name;
        public string _Desc;
        public int _NumOwned;
        public int _Price;
        public Powerup(int givenType, string givenName, string givenDesc, int givenNumOwned, int price)        {
            this._Type = givenType;
            this._Name = givenName;
            this._Desc = givenDesc;
            this._NumOwned = givenNumOwned;
            _Price = price;
        }
    }
        
    /// <summary>
    /// Load reads these three arrays by type index, so each needs NUM_POWERUP entries in type
    /// order.
    /// </summary>
    [HideInInspector] private string[] powerupDescArray = {
            "Boost through 3 rooms", "TBD", "TBD"
        };
    private string[] powerupNameArray = {
            "Head start", "TBD", "TBD"
        };
    private int[] powerupPriceArray = {
            100, 200, 100
        };
    public const int POWERUP_TYPE_HEADSTART = 0;
    public const int ITEM_TYPE_BIG_COIN = 1;
    public const int ITEM_TYPE_SOUND_JUMP_FART = 2;
    /// <summary>
    /// Set to the last type plus one: with types 0 to 2 it is 3, the count that Load, Save and
    /// Reset loop over.
    /// </summary>
    public const int NUM_POWERUP = ITEM_TYPE_SOUND_JUMP_FART + 1;
    private List<Powerup> powerupList;
    private PowerupManager() {
    }
    public void Init() {
        Load();
    }
    private void Load()    {
        if (powerupList == null)     {
            powerupList = new List<Powerup>();
        }
        powerupList.Clear();
        for (int i = 0; i < NUM_POWERUP; i++)        {
            // A type that was never saved reads as 3 owned.
            int numOwned = (int)PlayerPrefs.GetInt("numPowerupOwned" + i, 3);
            powerupList.Add(new Powerup(i, powerupNameArray[i], powerupDescArray[i], numOwned, powerupPriceArray[i]));
        }
    }
    public void Save()    {
        if (powerupList == null)     {
            Debug.Log("ERROR! powerupList is null");
        }
        for (int i = 0; i < NUM_POWERUP; i++)        {
            // Indexes by position, relying on Load having stored type i at index i; Save before
            // Init has filled the list fails here.
            Powerup powerupInfo = powerupList[i];
            PlayerPrefs.SetInt("numPowerupOwned" + i, powerupInfo._NumOwned);
        }
    }
    public void Reset()    {
        if (powerupList == null)     {
            Debug.Log("ERROR! powerupList is null");
        }
        for (int i = 0; i < NUM_POWERUP; i++)        {
            // PlayerPrefs gets the default 3 back, while the in-memory count becomes 0 until the
            // next Load.
            PlayerPrefs.SetInt("numPowerupOwned" + i, 3);
            var powerupInfo = powerupList[i];
            powerupInfo._NumOwned = 0;
        }
    }
    public int GetPowerupOwned(int givenPowerupType)    {
        Powerup powerupInfo = powerupList[givenPowerupType];
        return powerupInfo._NumOwned;
    }
    public void UsePowerup(int givenPowerupType)    {
        Powerup powerupInfo = powerupList[givenPowerupType];
        // At zero owned, nothing changes and nothing is saved.
        if (powerupInfo._NumOwned > 0)     {
            powerupInfo._NumOwned--;
            Save();
        }
        if (givenPowerupType == POWERUP_TYPE_HEADSTART)     {
        }
    }
    public Powerup GetItemInfo(int itemType)    {
        if (powerupList == null)     {
            Load();
        }
        if (powerupList != null)     {
            return powerupList.Find(x => x._Type == itemType);
        }
        return null;
    }
    public void PurchaseItem(int itemType)    {
        if (powerupList != null)     {
            // Finds the entry by _Type rather than by index; an unknown type or missing user data
            // leaves everything unchanged. Coins are charged by adding the negated price, e.g.
            // -100 for the head start, and the raised count reaches PlayerPrefs only on a later
            // Save or UsePowerup.
            Powerup powerupInfo = powerupList.Find(x => x._Type == itemType);
            UserData userData = Helper.GetUserData();
            if (powerupInfo != null && userData != null)      {
                powerupInfo._NumOwned++;
                userData.AddCoin(-1 * powerupInfo._Price);
            }
        }
    }
}
