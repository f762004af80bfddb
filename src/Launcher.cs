/*
 * A launcher skill that reuses Bullet objects from a pool kept in m_bulletList. Nothing fires
 * until SetON. After that, Update either fires continuously (m_autoShoot) or spends a burst count
 * set by Shoot, while TouchShoot fires single shots toward a screen point. Each launch takes a
 * pooled bullet or creates one, aims it along m_bulletPath at m_speed, and starts a cooldown of
 * m_interval seconds through Invoke. Bullets return to the pool through RecoveryBullet.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Launcher : SkillBase
{
    public bool m_autoShoot = false;
    public GameObject m_prefabBullet;

    [SerializeField]
    private AudioClip m_audioLaunchBullet = null;

    protected GameObject m_muzzle = null;
    public float m_speed = 10;
    public float m_interval = 0.3f;
    protected bool m_switch = false;
    protected bool m_ableShoot = true;
    protected Vector2 m_bulletPath = Vector2.right;
    protected List<Bullet> m_bulletList = new List<Bullet>();

    /// <summary>
    /// Remaining burst count; it is -1 until Shoot sets it, so manual mode does not fire on its
    /// own.
    /// </summary>
    protected int m_bulletNum = -1;

    protected void Update()
    {
        if (m_switch)
        {
            if (m_autoShoot)
                LaunchBullet();
            else
            {
                // The count drops only when the cooldown allows a shot, so a burst of 3 fires
                // exactly three bullets spaced by m_interval.
                if (m_bulletNum > 0 && m_ableShoot)
                {
                    --m_bulletNum;
                    LaunchBullet();
                }
            }
        }
    }

    public void SetON()
    {
        m_switch = true;
    }

    private void CreateBullet()
    {
        GameObject bullet = null;
		
		if(m_prefabBullet != null)
        {
			bullet = Instantiate(m_prefabBullet);
        }
		else
        {
			// Without an assigned prefab, the bullet is loaded from the Resources path
			// SceneObjects/Bullet.
			bullet = (GameObject)Instantiate(Resources.Load("SceneObjects/Bullet"));
        }

        if (bullet != null)
        {
            Bullet clone = bullet.GetComponent<Bullet>();
            if (clone != null)
            {
                // New bullets enter the pool inactive, the same state RecoveryBullet returns them
                // in.
                clone.gameObject.SetActive(false);
                m_bulletList.Add(clone);
            }
        }
    }

    // 탄약 충전 시간.
    private void CanShoot()
    {
        m_ableShoot = true;
    }

    protected void LaunchBullet()
    {
        if (m_ableShoot)
        {
            // 탄약 부족할때.
            if (m_bulletList.Count < 1)
                CreateBullet();

            // Takes the last pooled bullet, so the most recently recovered bullet is reused first.
            Bullet clone = m_bulletList[m_bulletList.Count - 1];
            m_bulletList.Remove(clone);
            clone.gameObject.SetActive(true);
            Vector2 targetVec = m_bulletPath * m_speed;
            clone.Init(targetVec, this);

            // 머즐 위치.
            if (m_muzzle != null)
                clone.SetPos(m_muzzle.transform.position);

            SingletonBehaviour<AudioManager>.Instance().Play(m_audioLaunchBullet, clone.transform);

            m_ableShoot = false;
            // CanShoot is invoked by its name string, so renaming that method would stop the
            // cooldown from ever resetting.
            Invoke("CanShoot", m_interval);
        }
    }

    /// <summary>
    /// Converts a screen point to world space, aims at it, and fires one bullet if the launcher is
    /// on, not in auto mode, and off cooldown.
    /// </summary>
    public void TouchShoot(Vector2 target)
    {
        // 화면 좌표 to 월드 좌표 변환
        target = UnityEngine.Camera.main.ScreenToWorldPoint(target);

        if (m_switch && !m_autoShoot)
        {
            // The path is a unit vector from this launcher toward the target, so bullet speed
            // stays m_speed whatever the distance.
            m_bulletPath = (target - (Vector2)this.transform.position).normalized;
            LaunchBullet();
        }
    }

    // 지정된 탄창 만큼만 발사하고 멈춘다.
    public void Shoot(Vector2 target, int bulletCount)
    {
        if (m_switch && !m_autoShoot)
        {
            m_bulletNum = bulletCount;
            m_bulletPath = (target - (Vector2)this.transform.position).normalized;
        }
    }

    public void SetOFF()
    {
        m_switch = false;
    }

    public bool IsON()
    {
        return m_switch;
    }

    public void RecoveryBullet(Bullet kBullet)
    {
        kBullet.gameObject.SetActive(false);
        m_bulletList.Add(kBullet);
    }
	
	void OnDestroy()
	{
        DestroyAll();
    }

    public void DestroyAll()
    {
        // Only bullets currently in the pool are destroyed here, because launched bullets are
        // removed from m_bulletList until recovered.
        foreach (Bullet bullet in m_bulletList)
        {
            Destroy(bullet.gameObject);
        }
		
        Destroy(this.gameObject);		

    }

}
