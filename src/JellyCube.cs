/*
 * Sets up and drives one jelly barrier made of an upper half and a lower half, each of which may
 * carry a Moving2D. Setup calls tint the sprites for the difficulty, randomly place eyes and
 * mouths, pick or hide halves, space the halves apart, and load moving or clamping motion ranges.
 * When a Killer on this object or below it kills the character, KilledTheCharacter records that
 * killer and its posDeath child, zooms the camera there and plays the eating animation. Update
 * then pulls the dead character toward that point each frame until Reset clears the state.
 */
using System;
using UnityEngine;

public class JellyCube : MonoBehaviour, Resettable
{
    // <summary>
    // Jelly cube (barrier) logic.
    // 2 Types of Jelly: One can move up and down; the other clamp.
    // </summary>

    // <summary>
    // Constants
    // </summary>
    const string GAMEOBJECT_NAME_DEATH_POS = "posDeath";
    const string ANI_NAME_EATING = "JellyCubeEat";
    /// <summary>
    /// Mouth sprites are named MOUTH_SPRITE_NAME followed by a number from 1 up to this count.
    /// </summary>
    const int NUM_MOUTH_TYPES = 3;
    const string MOUTH_SPRITE_NAME = "mouth";

    //Public consts
    public const int SLIME_TYPE_STATIC = 0;
    public const int SLIME_TYPE_MOVING = 1;
    public const int SLIME_TYPE_RISE = 2;

    //Member Fields
    [SerializeField] Transform m_up;                //Jelly (Up)
    [SerializeField] Transform m_down;              //Jelly (Down)
    [SerializeField] Transform m_arts;              //Jelly arts
    [SerializeField] float m_speedMovingDeath = 0.05f;
    Killer m_killer;                                //Ref
    Transform m_targetPos;                          //Death position (Customize)

    [SerializeField] Color m_colorEasy;
    [SerializeField] Color m_colorMedium;
    [SerializeField] Color m_colorHard;

    [SerializeField] SpriteRenderer[] m_spritesNeedChangeColor;
    [SerializeField] tk2dSlicedSprite[] m_tkSpritesNeedChangeColor;

    [SerializeField] GameObject m_topEye;
    [SerializeField] GameObject m_bottomEye;
    [SerializeField] GameObject m_topMouth;
    [SerializeField] GameObject m_bottomMouth;

    [SerializeField] float m_mouthOffsetXMin;
    [SerializeField] float m_mouthOffsetXMax;
    [SerializeField] float m_mouthOffsetYMin;
    [SerializeField] float m_mouthOffsetYMax;

    [SerializeField] float m_eyeOffsetXMin;
    [SerializeField] float m_eyeOffsetXMax;
    [SerializeField] float m_eyeOffsetYMin;
    [SerializeField] float m_eyeOffsetYMax;

    int m_slimeType = SLIME_TYPE_STATIC;

    // <summary>
    // State Machine
    public void SetDifficulty (eDifficulty difficulty)
    {
        // Easy is the default, so any difficulty other than MEDIUM or HARD gets the easy colour.
        Color color = m_colorEasy;
        if (difficulty == eDifficulty.MEDIUM) { color = m_colorMedium; }
        else if(difficulty == eDifficulty.HARD) { color = m_colorHard; }

        // Eyes and mouths are rolled again on every call. A second call therefore re-rolls them
        // and adds another random offset on top of the previous one.
        SetupEyesAndMouth(difficulty);

        for (int i = 0;i< m_spritesNeedChangeColor.Length;i++)
        {
            m_spritesNeedChangeColor[i].color = color;
        }

        // Sliced sprites are null-checked and rebuilt with Build after the colour change so their
        // mesh picks it up; the SpriteRenderer loop above has no null check.
        for (int i = 0;i< m_tkSpritesNeedChangeColor.Length;i++)
        {
            tk2dSlicedSprite tkSprite = m_tkSpritesNeedChangeColor[i];
            if(tkSprite!=null)
            {
                tkSprite.color = color;
                tkSprite.Build();
            }
        }
    }

    void SetupEyesAndMouth (eDifficulty difficulty)
    {
        // Each feature is a separate coin flip, because integer Random.Range(0, 2) returns 0 or 1.
        // Easy gets no eyes or mouths, medium can get only eyes, and hard can get eyes and mouths,
        // each with a one-in-two chance.
        bool haveTopEye = (difficulty == eDifficulty.MEDIUM || difficulty == eDifficulty.HARD) && (UnityEngine.Random.Range(0, 2) == 1);
        bool haveBottomEye = (difficulty == eDifficulty.MEDIUM || difficulty == eDifficulty.HARD) && (UnityEngine.Random.Range(0, 2) == 1);
        bool haveTopMouth = (difficulty == eDifficulty.HARD) && (UnityEngine.Random.Range(0, 2) == 1);
        bool haveBottomMouth = (difficulty == eDifficulty.HARD) && (UnityEngine.Random.Range(0, 2) == 1);

        //Eyes
        if(m_topEye)
        {
            m_topEye.SetActive(haveTopEye);
            // activeSelf reflects the SetActive call just above, so only a shown eye gets the
            // offset. The offset adds to the current position, and z is forced to 0.
            if (m_topEye.activeSelf)
            {
                //Move
                m_topEye.transform.position = new Vector3(m_topEye.transform.position.x + UnityEngine.Random.Range(m_eyeOffsetXMin, m_eyeOffsetXMax),
                                                          m_topEye.transform.position.y + UnityEngine.Random.Range(m_eyeOffsetYMin, m_eyeOffsetYMax),
                                                          0.0f);

                //Recalc eye bounds since we've changed its pos
                m_topEye.GetComponent<SlimeEye>().RecalcEyeBounds();
            }
        }

        if(m_bottomEye)
        {
            m_bottomEye.SetActive(haveBottomEye);
            if (m_bottomEye.activeSelf)
            {
                //Move
                m_bottomEye.transform.position = new Vector3(m_bottomEye.transform.position.x + UnityEngine.Random.Range(m_eyeOffsetXMin, m_eyeOffsetXMax),
                                                             m_bottomEye.transform.position.y + UnityEngine.Random.Range(m_eyeOffsetYMin, m_eyeOffsetYMax),
                                                             0.0f);

                //Recalc eye bounds since we've changed its pos
                m_bottomEye.GetComponent<SlimeEye>().RecalcEyeBounds();
            }
        }

        //Mouths
        if (m_topMouth)
        {
            m_topMouth.SetActive(haveTopMouth);
            // Integer Random.Range(1, NUM_MOUTH_TYPES + 1) yields 1 to 3, so the sprite becomes
            // mouth1, mouth2 or mouth3; the bottom mouth below works the same way.
            if (m_topMouth.activeSelf)
            {
                //Move
                m_topMouth.transform.position = new Vector3(m_topMouth.transform.position.x + UnityEngine.Random.Range(m_mouthOffsetXMin, m_mouthOffsetXMax),
                                                            m_topMouth.transform.position.y + UnityEngine.Random.Range(m_mouthOffsetYMin, m_mouthOffsetYMax)
                                                            , 0.0f);

                //Change sprite
                m_topMouth.GetComponent<tk2dSprite>().SetSprite(MOUTH_SPRITE_NAME + UnityEngine.Random.Range(1, NUM_MOUTH_TYPES + 1));
            }
        }

        if (m_bottomMouth)
        {
            m_bottomMouth.SetActive(haveBottomMouth);
            if (m_bottomMouth.activeSelf)
            {
                //Move
                m_bottomMouth.transform.position = new Vector3(m_bottomMouth.transform.position.x + UnityEngine.Random.Range(m_mouthOffsetXMin, m_mouthOffsetXMax),
                                                            m_bottomMouth.transform.position.y + UnityEngine.Random.Range(m_mouthOffsetYMin, m_mouthOffsetYMax)
                                                            , 0.0f);

                //Change sprite
                m_bottomMouth.GetComponent<tk2dSprite>().SetSprite(MOUTH_SPRITE_NAME + UnityEngine.Random.Range(1, NUM_MOUTH_TYPES + 1));
            }
        }
    }

    // <summary>
    // Public methods
    public void SetSlimeType (int givenSlimeType)
    {
        m_slimeType = givenSlimeType;
    }

    /// <summary>
    /// Shows one half at random: 0 keeps only the top, while 1 keeps the bottom together with the
    /// art, which is switched on and off with the bottom half here and in HideBottom.
    /// </summary>
    public void HideTopOrBottom ()
    {
        int value = UnityEngine.Random.Range(0, 2);
        m_up.gameObject.SetActive(value == 0);
        m_down.gameObject.SetActive(value == 1);
        m_arts.gameObject.SetActive(value == 1);
    }

    public void HideTopVFX()
    {
        m_arts.gameObject.SetActive(false);
    }

    public void HideTop ()
    {
        m_up.gameObject.SetActive(false);
    }

    public void HideTopEye ()
    {
        m_topEye.SetActive(false);
    }

    public void HideBottom ()
    {
        m_down.gameObject.SetActive(false);
        m_arts.gameObject.SetActive(false);
    }

    public void HideBottomEye ()
    {
        m_bottomEye.SetActive(false);
    }

    // <summary>
    // Resettable
    public void Reset ()
    {
        //Reset the logic
        m_killer = null;
        // Clearing the killer stops Update from pulling the character; the target is cleared as
        // well so the next kill sets a fresh one.
        m_targetPos = null;
    }

    // <summary>
    // Jelly blockers
    public void SetDistanceSpace( float distance)
    {
        // The gap is split evenly: a distance of 3 moves the top up 1.5 and the bottom down 1.5.
        // The shifts add to the current positions, so repeated calls accumulate.
        float step = distance / 2f;
        setJellyDistance(m_up, step);
        setJellyDistance(m_down, -step);
    }

    // <summary>
    // Camera zoom as character is eaten
    void KilledTheCharacter (Killer killer)
    {
        // This is received through SendMessageUpwards from a Killer on this object or one of its
        // children, with that Killer as the argument. The killer is recorded even when it has no
        // posDeath child, but the target and the camera zoom are set only when it has one.
        if (killer)
        {
            //Set logic and reference
            m_killer = killer;
            Transform posDeath = m_killer.gameObject.transform.FindChild(GAMEOBJECT_NAME_DEATH_POS);
            if(posDeath)
            {
                m_targetPos = posDeath;

                //Camera zoom
                CameraZoom cameraZoom = Camera.main.GetComponent<CameraZoom>();
                if(cameraZoom)
                {
                    cameraZoom.ZoomIn(m_targetPos);
                }
            }
        }

        //Play kill anim
        Animator anim = GetComponent<Animator>();
        // The eating animation plays whether or not a killer was passed in.
        if(anim)
        {
            anim.Play (ANI_NAME_EATING);
        }
    }

    void Update()
    {
        //Particularly moving the character to the dest pos in a dying situation asap

        // <summary>
        // Moving his character when dying
        if (m_killer)
        {
            // <summary>
            // Get character once is dying
            CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
            // Lerp with a fixed factor of 0.05 moves the character 5% of the remaining gap each
            // frame, so it eases in without ever quite arriving: from 10 units away it is 9.5 away
            // after one frame. The speed depends on the frame rate, and writing a Vector2 sets z
            // to 0.
            if (character && character.IsDead())
            {
                Vector2 start = character.transform.position;
                float x = Mathf.Lerp(start.x, m_targetPos.position.x, m_speedMovingDeath);
                float y = Mathf.Lerp(start.y, m_targetPos.position.y, m_speedMovingDeath);
                character.transform.position = new Vector2(x, y);
            }
        }
    }

    // <summary>
    // Private Methods
    //
    void setJellyDistance(Transform jelly, float distance)
    {
        //Set pos
        Vector3 pos = jelly.position;
        // The Moving2D RangeY, when present, is shifted by the same amount as the position.
        pos.y += distance;
        jelly.position = pos;

        //Set flow range
        Moving2D move = jelly.gameObject.GetComponent<Moving2D>();
        if(move)
        {
            move.RangeY += distance;
        }
    }

    //
    // <summary>
    // End Private Methods
    // <summary>
    // End State Machine

    //
    // <summary>
    // Params Settings
    public void SetMovingParams()
    {
        // In moving mode both halves share a vertical range of -2 to 2 and an upward speed of 1,
        // with no horizontal range.
        Moving2D upJellyMove = m_up.gameObject.GetComponent<Moving2D>();
        Moving2D downJellyMove = m_down.gameObject.GetComponent<Moving2D>();

        if(upJellyMove)
        {
            upJellyMove.SetRangeX(new MinMax(0.0f, 0.0f));
            upJellyMove.SetRangeY(new MinMax(-2.0f, 2.0f));
            upJellyMove.SetSpeed(new Vector2(0.0f, 1.0f));
        } 

        if(downJellyMove)
        {
            downJellyMove.SetRangeX(new MinMax(0.0f, 0.0f));
            downJellyMove.SetRangeY(new MinMax(-2.0f, 2.0f));
            downJellyMove.SetSpeed(new Vector2(0.0f, 1.0f));
        }   
    }

    public void SetClampingParams()
    {
        // Unlike moving mode, the two halves get mirrored ranges and speeds of opposite sign, at
        // four times the moving speed.
        Moving2D upJellyMove = m_up.gameObject.GetComponent<Moving2D>();
        Moving2D downJellyMove = m_down.gameObject.GetComponent<Moving2D>();

        if (upJellyMove)
        {
            upJellyMove.SetRangeX(new MinMax(0.0f, 0.0f));

            //During clamping state, will go up to 2.0f from current pos, then steadily
            //...come back to current position in clamping mode.
            upJellyMove.SetRangeY(new MinMax(0.0f, 2.0f));
            upJellyMove.SetSpeed(new Vector2(0.0f, 4.0f));
        }

        if (downJellyMove)
        {
            downJellyMove.SetRangeX(new MinMax(0.0f, 0.0f));

            //During clamping state, will go up to -2.0f from current pos, then steadily
            //...come back to current position in clamping mode.
            downJellyMove.SetRangeY(new MinMax(-2.0f, 0.0f));
            downJellyMove.SetSpeed(new Vector2(0.0f, -4.0f));
        }
    }

    public void SetArtPositionY(float y)
    {
        if(m_arts)
        {
            // Only y is replaced; going through a Vector2 keeps x but sets the art's z to 0.
            Vector2 artPos = m_arts.position;
            artPos.y = y;
            m_arts.position = artPos;
        }
    }
    // <summary>
    // End Params Settings
}
