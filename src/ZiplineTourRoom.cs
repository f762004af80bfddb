/*
 * Runs a zipline room. LoadHazards collects the child ziplines sorted from top to bottom, reads
 * spawn timing and tuning from the difficulty, and places coins between them. While the player is
 * inside the action zone and alive, Update spawns a rider at a screen edge on a random zipline
 * every spawn interval, and removes riders that drift past the left edge. A touch while the player
 * hangs from a hook detaches it, and Transition then moves the falling player from the bottom of
 * the camera view to its top. SetStateOnZipline and SetStateOnZiplineDeath set characters up for
 * riding and for dying.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZiplineTourRoom : RoomBase {
    private List<Zipline> ziplines = new List<Zipline>();
    [SerializeField] private GameObject prefabHook;
    [SerializeField] private GameObject prefabCloud;
    /// <summary>
    /// Seconds between spawns; LoadHazards replaces it with the difficulty's TimeOffset only when
    /// that value is positive.
    /// </summary>
    private float kSpawnTimeOffset = 2f;
    private bool m_isStarted;

    /// <summary>
    /// Countdown to the next spawn. It starts at 0, so the first spawn happens on the first frame
    /// after the room starts.
    /// </summary>
    private float m_spawnTimeOffset;
    private ZiplineTuningParameters m_parameters;
    private List<CharacterBase> m_characters = new List<CharacterBase>();
    private CharacterBase m_character;
    private bool m_isTransition;

    protected override void LoadHazards(Difficulty difficulty) {
        difficulty.HazardCreater.SetActive(true);
        float offset = difficulty.ValueFloat("TimeOffset");
        if ( offset > 0f ) {
            kSpawnTimeOffset = offset;
        }
        m_parameters = difficulty.HazardCreater.GetComponent<ZiplineTuningParameters>();
        CameraFollow.SetOffset( difficulty.ValueFloat("CameraOffset"),0f, 0.15f, float.PositiveInfinity);
        CreateZiplines();
        CreateCoins();
    }

    public override void OnEnterRoom() {
        base.OnEnterRoom();
        m_character = GameController.Instance().GetCharacter();
    }

    public override void OnEnterActionZone() {
        base.OnEnterActionZone();
        m_isStarted = true;
    }

    public override void OnExitActionZone() {
        base.OnExitActionZone();
        m_isStarted = false;

        // On leaving the zone, any hook found under the player is unlocked, and the shadow that
        // riding hid is shown again.
        var playerHook = m_character.gameObject.GetComponentInChildren<ZiplineHook>();
        if (playerHook) {
            playerHook.Unlock(true);
        }
        m_character.ShowShadow(true);
    }

    private void CreateCoins()
    {
        var script = GetComponent<RandomCreateCoinBetweenHazard>();
        if (script == null) return;
        script.Create( GetHazardPositions(), null );
    }


    private List<Vector3> GetHazardPositions()
    {
        List<Vector3> list = new List<Vector3>();

        // With no ziplines there is no vertical range, so no coin positions are produced.
        if ( ziplines.Count < 1 ) return list;

        Vector3 v = m_colliderActionZoneIn.position;
        int count = 100;
        // Walks right from the action zone entry in random Distance steps until it passes the
        // zone's end, producing at most 100 points; each point is stepped before it is added.
        while ( count > 0 && v.x < m_colliderActionZoneEnd.position.x ) {
            v.x += m_difficulty.Distance.RandomBetween();

            // Because ziplines is sorted highest first, each y falls between the top and bottom
            // ziplines.
            float left = ziplines[0].transform.position.y;
            float right = ziplines[ziplines.Count-1].transform.position.y;

            v.y = Random.Range( left, right );
            list.Add( v );
            count--;
        }
        return list;
    }

    private void Update() {
        if (!m_isStarted) {
            return;
        }
        if (!m_character || m_character.IsDead()) {
            return;
        }
        m_spawnTimeOffset -= Time.deltaTime;
        if (m_spawnTimeOffset <= 0) {
            m_spawnTimeOffset = kSpawnTimeOffset;
            Spawn();

            // Spawned riders more than one unit left of the camera's left edge are removed from
            // m_characters and destroyed; this check runs only on spawn ticks.
            for ( int i = 0; i < m_characters.Count; ++i ) {
                var chr = m_characters[i];
                if ( chr != null ) {
                    if ( chr.transform.position.x <= GetCameraLeftX() - 1f ) {
                        m_characters.Remove(chr);
                        Destroy(chr.gameObject);
                    }
                }
            }
        }

        Transition();
    }

    private void Spawn()
    {
        var param = m_parameters.Get();
        if (param == null) {
            return;
        }
        var zipline = ziplines[Random.Range(0, ziplines.Count)];
        // The chosen zipline must reach past both screen edges, with its head left of the left
        // edge and its tail right of the right edge; otherwise nothing spawns on this tick and no
        // other zipline is tried.
        if (GetCameraRightX() >= zipline.GetTailPosition().x) {
            return;
        }
        if (GetCameraLeftX() <= zipline.GetHeadPosition().x) {
            return;
        }

        // The rider starts at the screen edge named by the entry, clamped to the zipline's
        // head-to-tail span.
        var x = param.appearLeft ? GetCameraLeftX() : GetCameraRightX();
        x = Mathf.Clamp( x, zipline.GetHeadPosition().x, zipline.GetTailPosition().x );

        var obj = GameObject.Instantiate(param.target);

        var chr = obj.GetComponent<CharacterBase>();
        if (chr) {

            // Colliders, any AudioListener and the VFXBySpineEvent are switched off on each
            // spawned character.
            foreach( var collider in obj.GetComponentsInChildren<Collider2D>() ) {
                collider.enabled = false;
            }

            var lister = obj.GetComponentInChildren<AudioListener>();
            if ( lister != null ) {
                lister.enabled = false;
            }

            SetStateOnZipline(chr);

            var vfxBySpine = chr.GetComponentInChildren<VFXBySpineEvent>();
            if ( vfxBySpine != null ) {
                vfxBySpine.enabled = false;
            }
            m_characters.Add( chr );
        }

        obj.transform.position = new Vector3( x, zipline.gameObject.transform.position.y, obj.transform.position.z );

        var hook = GameObject.Instantiate(prefabHook);
        hook.transform.SetParent(obj.transform);
        // The hook is placed at the rider's hat position and handed to the zipline together with
        // the entry's speed.
        hook.transform.position = chr.GetHatPosition();
        zipline.AttachHook(hook.GetComponent<ZiplineHook>(), param.speed);
    }

    private float GetCameraLeftX() {
        // Half the visible width of an orthographic camera is orthographicSize times aspect. For
        // example, a size of 5 and an aspect of 16/9 give 8.89, so a camera at x 10 sees from 1.11
        // to 18.89.
        var view = Camera.main.orthographicSize * Camera.main.aspect;
        var camera = Camera.main.gameObject.transform.position.x;
        return camera - view;
    }

    private float GetCameraRightX() {
        var view = Camera.main.orthographicSize * Camera.main.aspect;
        var camera = Camera.main.gameObject.transform.position.x;
        return camera + view;
    }

    private float GetCameraBottomY() {
        var view = Camera.main.orthographicSize;
        var camera = Camera.main.gameObject.transform.position.y;
        return camera - view;
    }

    private float GetCameraTopY() {
        var view = Camera.main.orthographicSize;
        var camera = Camera.main.gameObject.transform.position.y;
        return camera + view;
    }

    private void Transition() {
        if (!m_isTransition) {
            return;
        }

        if (m_character) {
            // After a touch detach, once the falling player reaches the camera's bottom edge, a
            // cloud effect is placed one unit above it and parented to the room, and the player is
            // moved to the top edge at the same x; the transition ends there.
            if (m_character.transform.position.y <= GetCameraBottomY()) {
                var position = m_character.transform.position;
                position.y++;
                var cloud = Helper.LoadVFX(prefabCloud, position, false);
                cloud.transform.SetParent(transform);
                m_isTransition = false;

                m_character.transform.position = new Vector3(m_character.transform.position.x, GetCameraTopY(), m_character.transform.position.z);
            }
        }

    }

    public override void OnTouch(Vector3 position) {
        base.OnTouch(position);

        // Touches act only while the player is controllable and at least one zipline exists.
        if ( !m_character.IsNotControl() ) {
            if (ziplines.Count < 1) {
                return;
            }

            // GetComponentInParent also searches the player's own object, so a hook is found
            // whether it sits on the player or on an ancestor, and the Zipline is found the same
            // way.
            var hook = m_character.GetComponentInParent<ZiplineHook>();
            if (hook) {
                var c = m_character.GetComponentInParent<Zipline>();
                c.DetachHook(hook, m_character.gameObject);
                m_isTransition = true;
                SingletonBehaviour<AudioManager>.Instance().Play(m_character.m_soundChangeZip, m_character.transform);
            }
        }
    }

    /// <summary>
    /// Empty override: releases do nothing here, and the base OnRelease is not called.
    /// </summary>
    public override void OnRelease(Vector3 position) {
    }

    private void CreateZiplines() {
        var list = gameObject.GetComponentsInChildren<Zipline>();
        foreach( var zipline in list ) {
            ziplines.Add( zipline );
        }
        if (ziplines.Count > 0) {
            // Sorts by descending y, so the highest zipline is at index 0 and the lowest is last.
            ziplines.Sort((left,right)=>{
                if ( left.gameObject.transform.position.y < right.gameObject.transform.position.y ) {
                    return 1;
                }
                if (left.gameObject.transform.position.y == right.gameObject.transform.position.y ) {
                    return 0;
                }
                return -1;
            });
        }
    }

    /// <summary>
    /// Sets idle state with the "float" animation, no gravity and no shadow; this is applied to
    /// every rider spawned here.
    /// </summary>
    public static void SetStateOnZipline(CharacterBase character) {
        character.SetState( CharacterBase.eCharacterState.STATE_IDLE );
        character.SetAnimation("float", true);
        character.SetGravityScale(0f);
        character.ShowShadow(false);
    }

    public static void SetStateOnZiplineDeath(CharacterBase target) {
        // A clone at the target's position plays the death: it gets no gravity, the "death"
        // animation and all colliders switched off, and OnDeathDrop is invoked on it after one
        // second.
        var unique = GameObject.Instantiate(target.gameObject, target.transform.position, Quaternion.identity) as GameObject;
        if ( unique ) {
            unique.name += "Zipline";
            var chr = unique.GetComponent<CharacterBase>();
            chr.SetGravityScale(0f);
            chr.SetState( CharacterBase.eCharacterState.STATE_IDLE );
            chr.SetAnimation("death", true);
            if ( chr.CCollider ) {
                chr.CCollider.enabled = false;
            }
            foreach ( var collider in chr.GetComponentsInChildren<Collider2D>() ) {
                collider.enabled = false;
            }
            chr.Invoke("OnDeathDrop", 1f);

            if ( target.CCollider) {
                target.CCollider.enabled = false;
            }

            foreach (var collider in target.GetComponentsInChildren<Collider2D>()) {
                collider.enabled = false;
            }

            var player = GameController.Instance().GetCharacter();
            // A non-player target is destroyed. The player object is kept, made kinematic and
            // scaled to zero, and the hit sound from the clone's field plays at the player's
            // position.
            if ( target != player ) {
                GameObject.Destroy(target.gameObject);
            } else {
                target.CRigidbody.isKinematic = true;
                target.transform.localScale = Vector3.zero;
                SingletonBehaviour<AudioManager>.Instance().Play(chr.m_soundHitOtherCharacter, target.transform.position);
            }
        }
    }
}
