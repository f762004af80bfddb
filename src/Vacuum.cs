/*
 * Drives a vacuum item attached to a carrier. Init parents and resets it, then starts its looping
 * sound and attach effect. CatchGhost and GhostFlee keep a count of caught ghosts that turns the
 * active effect on and off, and EatGhost plays the eat animation and effect. DropOnTheFloor
 * detaches it into the active room as a physics object; from then until the next Init, the active
 * effect ignores the ghost count.
 */
using UnityEngine;

public class Vacuum : MonoBehaviour
{
    #region variable
    private const string ANI_NAME_EAT_GHOST = "ghostroom_vacuum_eat";

    [SerializeField]
    private AudioClip kAudioLoopName;

    [SerializeField]
    private AudioClip m_soundVacuumStart;


    AudioSource m_audioSource;

    [SerializeField]
    SkeletonAnimation m_vacuumSkeleton;

    [SerializeField]
    private GameObject m_vfxActive;

    private int m_countGhost;

    [SerializeField]
    private GameObject m_vfxEatPrefab;

    [SerializeField]
    private GameObject m_colliderSelf;

    // 掉落在地面
    private bool m_isDropped;

    protected EquipmentAddVfx m_vfxControl;
    #endregion

    #region public method
    public void Init(Transform parent)
    {
        transform.SetParent(parent);

        // Offset of one unit right and up from the new parent's origin, with the parent's scale
        // taken as is.
        transform.localPosition = new Vector3(1f, 1f, 0);
        transform.localScale = Vector3.one;

        m_isDropped = false;

        m_countGhost = 0;

        // The looping source is created only on the first Init; later calls reuse it.
        if(m_audioSource == null)
        {
            m_audioSource = AudioManager.Instance().Play(kAudioLoopName, this.transform, true);
        }

        AudioManager.Instance().Play(m_soundVacuumStart, this.transform);

        PlayActiveVFX(false);

        if (m_vfxControl == null)
		{
			m_vfxControl = GetComponent<EquipmentAddVfx>();
		}

		// 播放載具粒子特效
		if (m_vfxControl)
		{
			m_vfxControl.PlayAttachVfx();
		}
	}

    public void EatGhost()
    {
        if(m_vacuumSkeleton)
        {
            // Track 0 with loop off, so the animation plays once per call.
            m_vacuumSkeleton.state.SetAnimation(0, ANI_NAME_EAT_GHOST, false);
        }

        if (m_vfxEatPrefab)
        {           
            var vfxEat = TriggerToAddVFXR.CreateAndPlayVFX(m_vfxEatPrefab, false, 0f);
            if (vfxEat)
            {
                // 設定在奧客座標
                vfxEat.transform.position = this.transform.position;
            }
        }
    }

    void OnDestroy()
    {
        if (m_audioSource != null)
        {
            m_audioSource.Stop();
        }
    }

    public void CatchGhost()
    {
        /** 抓到鬼 */
        MissionManager.OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.SuckInGhost));

        m_countGhost ++;

        // The count rises with each catch and falls with each flee, and the effect shows while it
        // is above 0. Two catches and then one flee leave it at 1, so the effect stays on.
        if(m_countGhost > 0)
        {
            PlayActiveVFX(true);
        }
    }

    public void GhostFlee()
    {
        m_countGhost --;

        if(m_countGhost < 1)
        {
            PlayActiveVFX(false);
        }
    }
    #endregion

    #region private method
    private void PlayActiveVFX(bool inActive)
    {
        // Once dropped, ghost events no longer toggle the effect.
        if(m_isDropped)
        {
            return;
        }

        if (m_vfxActive)
        {
            m_vfxActive.SetActive(inActive);
        }
    }
    #endregion

    #region drop on the floor

    // 脫落在地，可供搜刮
    public void DropOnTheFloor()
    {
        var activeRoom = GameController.Instance().GetActiveRoom();
        if (activeRoom)
        {
            // 附掛在房間內
            this.transform.SetParentE(activeRoom.transform, true);
        }
        else
        {
            // With no active room, the object is destroyed after 0.1 seconds, but the rest of this
            // method still runs this frame.
            Destroy(gameObject, 0.1f);
        }

        // 設定地面可搜刮
        this.m_isDropped = true;

        // 保持座標
        Vector3 posBackup = this.transform.position;
        this.transform.position = posBackup;

        // 故意設定為動態
        // 因為快照狀態下會導致物理效果不啟動，例如碰撞不掉落
        var rigid = gameObject.AddComponent<Rigidbody2D>();
        if (rigid)
        {
            rigid.interpolation = RigidbodyInterpolation2D.Interpolate;
        }

        // 移除自己身上的碰撞
        Destroy(GetComponent<Collider2D>());

        // 啟用常駐的觸發器碰撞框(小孩身上)
        if(m_colliderSelf) m_colliderSelf.SetActive(true);

        // 關閉生效特效
        if (m_vfxActive)
        {
            // The particles are stopped rather than the object deactivated, so particles already
            // emitted can finish.
            var particles = m_vfxActive.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Stop();
            }
        }

        // 播放卸除特效
        if (m_vfxControl)
        {
            m_vfxControl.PlayDetachVfx();
        }

        if (m_audioSource != null)
        {
            m_audioSource.Stop();
        }
    }
    #endregion    
}
