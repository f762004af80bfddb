/*
 * A heart pickup. On first contact with a Player it removes its drop record, plays the disappear
 * effect and sound, and attaches itself above the character, switching from the init particles to
 * the attach particles. IsEffective tells whether it counters a death cause, and Revive asks the
 * game controller to revive. DestroySelf removes killers within 3 units in the active room and
 * then removes the heart.
 */
using UnityEngine;

public class ItemOneRevive : MonoBehaviour
{
    public GameObject m_vfxDisappear;
    public ParticleSystem m_vfxInit;
    public ParticleSystem m_vfxAttach;

    [SerializeField]
    AudioClip m_audioPickHeart;

    protected CharacterBase m_host;

    /// <summary>
    /// The drop item object that this script belongs to.
    /// </summary>
    public DropItem.DropItemID m_itemID = DropItem.DropItemID.DropItemHeart;

    // Use this for initialization
    void Start()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // Once m_host is set, later trigger contacts are ignored.
            if (m_host == null)
            {
                RoomManager mgr = Helper.GetRoomManager();
                if (mgr != null)
                {
                    mgr.DeleteDropItem(m_itemID);
                }

                CreateVfx();

                m_host = other.GetComponentInParent<CharacterBase>();
                if (m_host)
                {
                    Vector3 p = this.transform.localScale;
                    this.transform.SetParent(m_host.transform);
                    // SetParent keeps the world scale by changing the local scale. Restoring the
                    // saved local scale makes the heart scale with its host.
                    this.transform.localScale = p;

                    Bounds b = m_host.GetComponent<Renderer>().bounds;
                    Bounds selfBounds = this.GetComponent<Collider2D>().bounds;
                    // Centres it horizontally with its bottom resting on the host's top. For
                    // example, a host top at 2 and a half-height of 0.5 gives y = 2.5.
                    this.transform.position = new Vector3(b.center.x, b.max.y + selfBounds.extents.y, 0f);
                    m_vfxInit.Stop();
                    m_vfxAttach.Play();
                }
            }
        }
    }

    private void CreateVfx()
    {
        GameObject vfx = Instantiate(m_vfxDisappear);
        if (vfx != null)
        {
            vfx.transform.position = transform.position;
            Destroy(vfx, vfx.GetComponent<ParticleSystem>().duration);
            // The sound plays only when the effect object was instantiated.
            SingletonBehaviour<AudioManager>.Instance().Play(m_audioPickHeart,this.transform);
        }
    }

    public void DestroySelf()
    {
        //Kill all nearby killers if any.
        Room r = Helper.GetGameController().GetActiveRoom();

        //Gets all associated killer object
        Killer[] killerObj = r.GetComponentsInChildren<Killer>();

        foreach (Killer killer in killerObj)
        {
            // A killer 2.5 units away is destroyed, and one exactly 3 units away is kept.
            if (Vector2.Distance(killer.transform.position,transform.position) < 3)
            {
                Destroy(killer.gameObject);
            }
        }

        CreateVfx();

        Destroy(this.gameObject);
    }

    public void Revive()
    {
        Helper.GetGameController().ReviveGameForNormal();
    }

    public bool IsEffective(CharacterBase.eCharacterDeathCause deathCause)
    {
        //Killers will not work.
        if (deathCause == CharacterBase.eCharacterDeathCause.DEATH_CAUSE_CROCODILE
            || deathCause == CharacterBase.eCharacterDeathCause.DEATH_CAUSE_CHASER
            || deathCause == CharacterBase.eCharacterDeathCause.DEATH_CAUSE_GIANT)
        {
            // These three causes cannot be countered by the heart. Every other cause returns true.
            return false;
        }
        return true;
    }
}
