/*
 * Gives an eye a random size and retina sprite, then moves the retina toward the character while
 * the character is within one unit horizontally. Each move steps at most 0.05 units per frame and
 * is clamped to the box collider's current world bounds, which are recomputed before every clamp.
 */
using UnityEngine;

public class SlimeEye : MonoBehaviour
{

    private CharacterBase m_character;
    [SerializeField] private float m_minScale;
    [SerializeField] private float m_maxScale;

    // ball stuff
    [SerializeField]
    private GameObject m_retina;
    [SerializeField]
    private BoxCollider2D m_boundaries;
    private float m_leftBounds;
    private float m_rightBounds;
    private float m_topBounds;
    private float m_bottomBounds;

    void Start()
    {
        float randomScale = UnityEngine.Random.Range(m_minScale, m_maxScale);
        gameObject.transform.localScale = new Vector3(randomScale, randomScale, randomScale);

        // Assign random sprite to retina
        const int eyeRetinaSpriteNameBegin = 1;
        const int eyeRetinaSpriteNameEnd = 5;
        // The int overload of Random.Range excludes its upper bound, so this picks eye_retina1 to
        // eye_retina4.
        var eyeRetinaSpriteName = "eye_retina" + UnityEngine.Random.Range(eyeRetinaSpriteNameBegin, eyeRetinaSpriteNameEnd);
        tk2dSprite sprite = m_retina.GetComponent<tk2dSprite>();
        sprite.SetSprite(eyeRetinaSpriteName);
    }

    public void RecalcEyeBounds()
    {
        if( m_boundaries )
        {
            // Bounds are in world space, so moving or scaling the eye moves the limits; a centre
            // of (2,1) with size (0.4,0.2) gives left 1.8, right 2.2, bottom 0.9 and top 1.1.
            m_leftBounds = m_boundaries.bounds.center.x - (m_boundaries.bounds.size.x / 2);
            m_rightBounds = m_boundaries.bounds.center.x + (m_boundaries.bounds.size.x / 2);
            m_topBounds = m_boundaries.bounds.center.y + (m_boundaries.bounds.size.y / 2);
            m_bottomBounds = m_boundaries.bounds.center.y - (m_boundaries.bounds.size.y / 2);
        }
    }

    void Update()
    {
        // The character is fetched lazily, and tracking starts on the frame after it is found.
        if( !m_character )
        {
            m_character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        }
        else
        {
            //if the character isn't within some threshhold of us, don't bother!
            const float trackXThreshold = 1f;
            if(Mathf.Abs(m_character.transform.position.x - transform.position.x) < trackXThreshold)
            {
                // Move retina around
                var retinaPos = m_retina.transform.position;
                // MoveTowards never overshoots, so the retina settles on the character's position
                // when that position lies inside the bounds.
                var newPos = Vector3.MoveTowards(retinaPos, m_character.transform.position, 0.05f);

                RecalcEyeBounds();

                // Stay within bounds
                if (newPos.x < m_leftBounds)
                {
                    newPos.x = m_leftBounds;
                }
                else if (newPos.x > m_rightBounds)
                {
                    newPos.x = m_rightBounds;
                }

                if (newPos.y < m_bottomBounds)
                {
                    newPos.y = m_bottomBounds;
                }
                else if (newPos.y > m_topBounds)
                {
                    newPos.y = m_topBounds;
                }

                m_retina.transform.position = newPos;
            }
        }
    }
}
