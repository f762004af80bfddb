/*
 * Gives coins when a collider tagged "Player" touches the box. The amount is multiplied by the
 * host's SkillDoubleCoin if it has one. Then a pickup event is sent, the drop item is removed from
 * the room manager, a sound and a coin effect play, and the box is destroyed. The coin amount is
 * stored in PlayerPrefs under a key built from the item ID: SetCoin writes it and SetItemID reads
 * it back.
 */
using UnityEngine;

public class CoinBox : MonoBehaviour {

    const string DROP_COIN_NUMBER = "DropCoinNumber";

    [SerializeField]
    AudioClip m_audioPickUp;

    protected DropItem.DropItemID m_itemID;

    /// <summary>
    /// The value 100 applies only until SetCoin or SetItemID sets the amount. SetItemID gives 0
    /// when nothing was saved for that ID.
    /// </summary>
    protected int m_coinNumer = 100;

    void OnTriggerEnter2D(Collider2D other)
    {
        // For characters only.
        if (other.CompareTag("Player"))
        {
            int number = m_coinNumer;

            CharacterBase host = other.GetComponentInParent<CharacterBase>();
            // A tagged collider without a parent CharacterBase gives no coins and leaves the box
            // in place.
            if (host == null)
            {
                return;
            }
            SkillDoubleCoin skillDoubleCoin = host.GetComponent<SkillDoubleCoin>();
            if (skillDoubleCoin != null)
            {
                // For example, 100 coins with a Multiple of 2 gives 200, and the effect below
                // receives that multiplied amount.
                number = number * skillDoubleCoin.Multiple;
            }

            Helper.AddCoin(number);

            PlayerEventParam p;
            p = new PlayerEventParam();
            p.pe = RoDPlayerEvent.PE_PICKUPSANTAGIFTBOX;
            p.chaid = host.GetCharacterID();
            Singleton<PlayerEventMgr>.Instance().SendEvent(p);

            RoomManager mgr = Helper.GetRoomManager();
            if (mgr != null)
            {
                mgr.DeleteDropItem(m_itemID);
            }

            SingletonBehaviour<AudioManager>.Instance().Play(m_audioPickUp, host.transform);

            CreateVfx(number);
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Create the fireworks vfx according to coin number.
    /// </summary>
    /// <param name="coinNumber"></param>
    private void CreateVfx(int coinNumber)
    {
        string vfxPath = "VFX/Skills/VFXCoinSplosionOne";
        if (coinNumber > 1 && coinNumber <= 5)
        {
            vfxPath = "VFX/Skills/VFXCoinSplosionSmall";
        }
        else if (coinNumber > 6 && coinNumber <= 15)
        {
            vfxPath = "VFX/Skills/VFXCoinSplosionMedium";
        }
        else if (coinNumber > 15)
        {
            vfxPath = "VFX/Skills/VFXCoinSplosionLots";
        }

        vfxPath = "VFX/Skills/VFXCoinSplosionLots";
        GameObject vfx = Instantiate(Resources.Load(vfxPath)) as GameObject;
        if (vfx != null)
        {
            vfx.transform.position = transform.position;
            // The effect object is destroyed after its particle system's duration has passed.
            Destroy(vfx, vfx.GetComponent<ParticleSystem>().duration);
        }
    }

    public void SetCoin(DropItem.DropItemID itemID,int coinNum)
    {
        // IDs that are not defined in the enum are ignored and leave both fields unchanged.
        if (!System.Enum.IsDefined(typeof(DropItem.DropItemID), itemID))
        {
            return;
        }
        m_itemID = itemID;
        m_coinNumer = coinNum;
        // Concatenating an enum value writes its name, so the key is "DropItemNumber", then the
        // ID's name, then "DropCoinNumber".
        PlayerPrefs.SetInt("DropItemNumber" + m_itemID + DROP_COIN_NUMBER, m_coinNumer);
    }

    public void SetItemID(DropItem.DropItemID itemID)
    {
        if (!System.Enum.IsDefined(typeof(DropItem.DropItemID), itemID))
        {
            return;
        }
        m_itemID = itemID;
        m_coinNumer = PlayerPrefs.GetInt("DropItemNumber" + itemID + DROP_COIN_NUMBER, 0);
    }

}
