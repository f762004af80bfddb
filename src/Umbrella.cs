using UnityEngine;

/// <summary>
/// The umbrella the player holds in the falling room: open for a slow fall, closed for a sprint,
/// and detached (it drops away on its own) when the fall ends.
/// </summary>
public class Umbrella : MonoBehaviour
{
    [SerializeField] private GameObject m_opened;
    [SerializeField] private GameObject m_closed;

    public void Open()
    {
        Show(true);
    }

    public void Close()
    {
        Show(false);
    }

    /// <summary>
    /// Leaves the holder and falls under gravity; the holder destroys it shortly after.
    /// </summary>
    public void Detach()
    {
        transform.SetParent(null);
        Close();
        Rigidbody2D body = GetComponent<Rigidbody2D>();
        if (body == null)
        {
            body = gameObject.AddComponent<Rigidbody2D>();
        }
        body.isKinematic = false;
        body.gravityScale = 1f;
    }

    private void Show(bool open)
    {
        if (m_opened) m_opened.SetActive(open);
        if (m_closed) m_closed.SetActive(!open);
    }
}
