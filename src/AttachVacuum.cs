/*
 * Keeps a hidden vacuum instance as a child of this object, built from a prefab that is loaded
 * through ResourceManager and then cached. When a Player-tagged collider enters the trigger, the
 * vacuum is shown, renamed, and given the touching character's transform through Init.
 */
using UnityEngine;

public class AttachVacuum : MonoBehaviour
{
    private GameObject m_prefab;

    [SerializeField]
    private Vacuum m_vacuum;

    private void OnEnable()

    {
        // Re-enabling discards the old vacuum it still holds and builds a fresh one, so a reused pickup never
        // hands out one already attached.
        if (m_vacuum != null && m_vacuum.transform.parent == this.gameObject.transform)
        {
            Destroy(m_vacuum.gameObject);
        }

        if (m_prefab == null)
        {
            // The loaded prefab is cached in m_prefab, so later enables only instantiate it and do
            // not load it again.
            m_prefab = SingletonBehaviour<ResourceManager>.Instance().Load("SceneObjects/Equipment/", "Vacuum") as GameObject;
        }

        if (m_prefab != null)
        {
            m_vacuum = Instantiate<GameObject>(m_prefab).GetComponent<Vacuum>();
        }

        if (m_vacuum != null)
        {
            m_vacuum.transform.SetParent(this.gameObject.transform);
            // The vacuum stays inactive until Attach switches it on.
            m_vacuum.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log(">>>>>>>>>>>>>> Create m_vacuum Error!!!");
        }
    }
    /// <summary>
    /// m_vacuum is never cleared here, so every Player touch re-initializes the same vacuum until
    /// OnEnable builds a new one.
    /// </summary>
    private void Attach(Transform parent)
    {
        if (m_vacuum != null)
        {
            m_vacuum.name = "Equip_vacuum";
            m_vacuum.gameObject.SetActive(true);
            m_vacuum.Init(parent);
        }
        else
        {
            Debug.LogError("not find the vacuum prefab");
            Debug.Break();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            CharacterBase chr = other.gameObject.GetComponentInParent<CharacterBase>();

            Attach(chr.transform);
        }
    }
}
