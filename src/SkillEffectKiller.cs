/*
 * Temporarily powers up the host so it can consume killers whose death cause is listed in
 * m_eatTypes. Launch schedules OnLaunch after m_skillActivateDelay, but only in a listed room.
 * OnLaunch enlarges the host, blinks its shader, spawns power-up effects, briefly slows
 * Time.timeScale and creates the background effect. While launched, CanEffect accepts matching
 * killers and TakeEffect plays the combo, the effect, the sound and a one-shot animation before
 * calling the OnEffect hook. Update ends the launch when the host dies, and EndVfx undoes the
 * scale, the shader and the spawned objects.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
public class SkillEffectKiller : SkillCombo
{
	[SerializeField]
	protected string m_effectAnimation = string.Empty;
	[SerializeField]
	protected string m_discoverAnimation = string.Empty;
	protected bool m_isLaunch = false;
	/// <summary>
	/// False while the enlarged state is active. BlinkAnimation keeps rescheduling itself only
	/// while it is false, and EndVfx only undoes the scaling while it is false, so each multiply by
	/// m_scaleRatio is paired with exactly one divide.
	/// </summary>
	protected bool m_scaleNormal = false;
	/// <summary>
	/// Multiplies the host's localScale on launch and divides it on end; for example, a scale of 1
	/// becomes 1.5 and then returns to 1.
	/// </summary>
	public float m_scaleRatio = 1.5f;
	/// <summary>
	/// Multiplies Time.timeScale on launch; ResetTimeScale divides it back out. Invoke runs on
	/// scaled time, so at 0.3 the 0.3-second reset takes about one real second.
	/// </summary>
	public float m_slowTimeRatio = 0.3f;
	/// <summary>
	/// The shader alternated with the original to make the host blink; if it is unset, no blinking
	/// happens.
	/// </summary>
	public Shader m_newShader;
	protected CharacterBase m_host;
	/// <summary>
	/// Called each time ResetTimeScale restores the time scale.
	/// </summary>
	public System.Action onTimeScaleOver;
	public AudioClip m_activeSound;
	public GameObject m_vfxActivate;
	public GameObject m_vfxEffect;
	public GameObject m_vfxPowerUp;

	[SerializeField]
	protected AudioClip m_audioEffect;

	/// <summary>
	/// Death causes of the killers the host may consume while launched; checked by both CanEffect
	/// and OnTriggerCall.
	/// </summary>
	public List<CharacterBase.eCharacterDeathCause> m_eatTypes = new List<CharacterBase.eCharacterDeathCause>();
	/// <summary>
	/// Rooms where Launch schedules activation and where IsEffectiveNextRoom returns true.
	/// </summary>
	public List<RoomManager.RoomType> m_effectiveRooms = new List<RoomManager.RoomType>();
	public bool IsLaunch {
		get {
			return m_isLaunch;
		}	
	}
	protected GameObject m_vfxInstance;
	protected GameObject m_vfxTopInstance;
	protected GameObject m_vfxActivateInstance;
	/// <summary>
	/// Captured at launch so that the blinking and EndVfx can restore the host's real shader.
	/// </summary>
	protected Shader m_originalShader;
	protected override void Start()
	{
		base.Start ();
		m_host = GetComponent<CharacterBase>();
	}

	/// <summary>
	/// Start is re-run if Launch arrives before Unity called Start, so m_host is set. A second call
	/// while launched or waiting to launch does nothing; outside an effective room nothing is scheduled.
	/// </summary>
	public void Launch()
	{
		if (m_host == null) {
			Start ();
		}
		// The IsInvoking check stops a second delayed OnLaunch from being queued while one is
		// still pending.
		if(m_isLaunch || IsInvoking("OnLaunch"))
		{
			return;
		}
		Room curRoom = Helper.GetGameController().GetActiveRoom();
		if(curRoom!=null)
		{
			int roomId = curRoom.GetRoomID();
			// The room ID is cast to a RoomType, so activation needs the ID to match a listed enum
			// value.
			if(m_effectiveRooms.Contains((RoomManager.RoomType)roomId))
			{
				Invoke("OnLaunch", m_skillActivateDelay);
			}
		}
	}

	void BlinkAnimation()
	{
		if(!m_scaleNormal&&m_newShader)
		{
			// Swaps the shader every 0.1 scaled seconds (original, new, original and so on) until
			// EndVfx sets m_scaleNormal.
			if(m_render.material.shader==m_originalShader)
			{
				m_render.material.shader = m_newShader;
			}
			else
			{
				m_render.material.shader = m_originalShader;
			}
			Invoke("BlinkAnimation",0.1f);
		}
	}
	void ResetTimeScale()
	{
		// Dividing exactly undoes the earlier multiply: 1.0 × 0.3 = 0.3, then 0.3 / 0.3 = 1.0.
		Time.timeScale /= m_slowTimeRatio;
		if(onTimeScaleOver!=null)
		{
			onTimeScaleOver ();
		}
		FadeInOut scri = m_vfxBg.GetComponent<FadeInOut>();
		if(scri)
		{
			scri.Hide();
		}
		RevertLayer();
	}
	protected virtual void OnLaunch()
	{
		m_isLaunch = true;
		m_scaleNormal = true;
		// m_scaleNormal is set and then tested, so this body always runs; it is cleared at once so
		// that EndVfx later knows there is scaling to undo.
		if (m_scaleNormal) {
			m_scaleNormal = false;
			transform.localScale *= m_scaleRatio;
			// Captured before BlinkAnimation starts swapping shaders.
			m_originalShader = m_render.material.shader;
			BlinkAnimation ();
			if (m_vfxPowerUp != null) {
				// The null checks keep any instance that still exists instead of spawning a
				// duplicate.
				if (m_vfxInstance == null) {
					m_vfxInstance = GameObject.Instantiate (m_vfxPowerUp) as GameObject;
					if (m_vfxInstance != null) {
						m_vfxInstance.transform.SetParent (transform);
						m_vfxInstance.transform.localScale = Vector3.one;
						m_vfxInstance.transform.localPosition = Vector3.up;
					}
				}
				if (m_vfxTopInstance == null) {
					// A second copy of the same prefab is put in the FGVFX sorting layer, so the
					// effect draws in two layers.
					m_vfxTopInstance = GameObject.Instantiate (m_vfxPowerUp) as GameObject;
					if (m_vfxTopInstance != null) {
						m_vfxTopInstance.transform.SetParent (transform);
						m_vfxTopInstance.transform.localScale = Vector3.one;
						m_vfxTopInstance.transform.localPosition = Vector3.up;
						Renderer rend = m_vfxTopInstance.GetComponent<ParticleSystem> ().GetComponent<Renderer> ();
						rend.sortingLayerName = "FGVFX";
					}
				}
			}
			// Needs an AudioSource on this object.
			GetComponent<AudioSource>().PlayOneShot(m_activeSound);
			Time.timeScale *= m_slowTimeRatio;
			Invoke("ResetTimeScale",0.3f);
			m_vfxActivateInstance = GameObject.Instantiate(m_vfxActivate) as GameObject;
			if(m_vfxActivateInstance!=null)
			{
				m_vfxActivateInstance.transform.SetParent(transform);
				m_vfxActivateInstance.transform.localScale = Vector3.one;
				m_vfxActivateInstance.transform.localPosition = Vector3.one*0.5f;
			}
			CreateVfxBG (m_scaleRatio);
		}
	}
	protected virtual void EndVfx()
	{
		if(!m_scaleNormal)
		{
			m_scaleNormal = true;
			transform.localScale /= m_scaleRatio;
			// Restoring the shader here leaves the host unblinked; the next pending BlinkAnimation
			// call sees m_scaleNormal and stops.
			m_render.material.shader = m_originalShader;
			if(m_vfxInstance)
			{
				Destroy(m_vfxInstance);
				m_vfxInstance = null;
			}
			if(m_vfxTopInstance)
			{
				Destroy(m_vfxTopInstance);
				m_vfxTopInstance = null;
			}
			if(m_vfxActivateInstance)
			{
				Destroy(m_vfxActivateInstance);
				m_vfxActivateInstance = null;
			}
			EndVfxBG ();
		}

	}
	public void EndLaunch()
	{
		if(m_isLaunch)
		{
			// EndVfx runs before the flag clears; its own m_scaleNormal guard keeps a repeated end
			// from dividing the scale twice.
			EndVfx ();
			m_isLaunch = false;
		}
	}
	protected override void Update()
	{
		// The base update runs only while launched, so combo logic is idle at other times.
		if (m_isLaunch) {
			base.Update();
			if(m_host && m_host.IsDead())
			{
				EndLaunch();
			}
		}
	}

	public bool CanEffect(Killer killer)
	{
		if (m_isLaunch && m_eatTypes.Contains (killer.DeathCause)) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// An empty hook for subclasses, called last in TakeEffect.
	/// </summary>
	protected virtual void OnEffect(GameObject food)
	{

	}
	public void TakeEffect(GameObject food)
	{
		OnCombo();

		if (m_vfxEffect) {
			GameObject vfxEffectInstance = GameObject.Instantiate (m_vfxEffect) as GameObject;
			if (vfxEffectInstance != null) {
				vfxEffectInstance.transform.position = food.transform.position;
				float duration = 0.5f;
				ParticleSystem ps = vfxEffectInstance.GetComponent<ParticleSystem>();
				if (ps) {
					ps.Play ();
					// The lifetime covers the whole particle run; for example, a duration of 1.0
					// and a start delay of 0.2 give 1.2 s, and an object without a ParticleSystem
					// keeps the 0.5 s default.
					duration = ps.duration + ps.startDelay;
				}
				Destroy (vfxEffectInstance, duration);
				SingletonBehaviour<AudioManager>.Instance ().Play (m_audioEffect, vfxEffectInstance.transform);
			}
		}

		if(m_effectAnimation!=string.Empty)
		{
			// The current animation is saved so that it resumes looping, queued at default
			// priority, after the one-shot effect animation.
			string defaultAnimation = m_host.GetCurrentAnimation();
			m_host.SetAnimation(CharacterBase.eAnimationPriority.PRIORITY_SKILL,m_effectAnimation,false);
			m_host.AddAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT,defaultAnimation,true);
		}
		OnEffect(food);
	}
	/// <summary>
	/// Checks only room membership, not whether the skill is launched.
	/// </summary>
	public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
	{
		if (m_effectiveRooms.Contains (roomType)) {
			return true;
		}
		return false;
	}
	public void OnTriggerCall(Collider2D collider)
	{
		// Only plays the discover animation when a consumable killer touches the trigger; nothing
		// is consumed here.
		if (m_isLaunch && m_discoverAnimation != string.Empty) {
			Killer killer = collider.GetComponent<Killer>();
			if (killer && m_eatTypes.Contains (killer.DeathCause)) {
				string defaultAnimation = m_host.GetCurrentAnimation();
				m_host.SetAnimation(m_discoverAnimation,false);
				m_host.AddAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT,defaultAnimation,true);
			}		
		}
	}
}
