/*
 * Lets the host hide from a limited number of poop killers, using m_count charges loaded at Start
 * from the "Count" attribute of the host's skill level. AddLock and SubtractLock keep a nesting
 * count, so the hide animation starts on the first lock and the rise animation plays when the last
 * lock is released. TakeEffect spends a charge and plays the rise animation once none remain. The
 * skill is effective only in the bird-poop room.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
public class SkillHoleUp : SkillBase
{	
	public int m_count = 10;
	protected int m_lockCount = 0;
		
	private const string HIDEANIMATION = "run_hide";
	private const string HIDEUPANIMATION = "run_hideend";
	private const string HIDEINANIMATION = "run_hideingon";

	protected CharacterBase m_host;
	
	void Start()
	{
		Init();
	}
	
	private void Init() {
		m_host = GetComponent<CharacterBase>();
		CharacterManager.CharacterSkill.SkillLevel skillInfo = m_host.GetSkillLevelInfo();
		if (skillInfo != null) {
			// The attribute value is cast to int, which replaces the default of 10.
			m_count = (int)skillInfo.m_skillAttributes["Count"];
		}
	}
	
	public bool IsEffect(Killer killer)
	{
		// Besides needing a charge, the killer's object must carry the Poop tag.
		if (m_count > 0 && killer.gameObject.CompareTag("Poop")) {
			return true;
		}
		return false;
	}
	
	public bool IsEffect()
	{
		if(m_count>0)
		{
			return true;
		}
		return false;
	}
	
	public void AddLock()
	{
		// Locks change only while charges remain; two overlapping AddLock calls give 2, and only
		// the second SubtractLock plays the rise animation.
		if(m_count>0)
		{
			if(m_lockCount==0)
			{
				m_host.SetAnimation(CharacterBase.eAnimationPriority.PRIORITY_SKILL,HIDEANIMATION,false);
				m_host.AddAnimation(CharacterBase.eAnimationPriority.PRIORITY_SKILL,HIDEINANIMATION,true);
			}
			++m_lockCount;
		}
	}
	public void SubtractLock()
	{
		if(m_count>0)
		{
			--m_lockCount;
			if(m_lockCount==0)
			{
				m_host.SetAnimation(CharacterBase.eAnimationPriority.PRIORITY_SKILL,HIDEUPANIMATION,false);
				m_host.AddAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT,"run",true);
			}
		}
	}
	
	public void TakeEffect()
	{
		--m_count;
		if(m_count<=0)
		{
			m_host.SetAnimation(CharacterBase.eAnimationPriority.PRIORITY_SKILL,HIDEUPANIMATION,false);
			m_host.AddAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT,"run",true);
		}
	}

	public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
	{
		if (roomType == RoomManager.RoomType.BIRDPOOP_ROOM) {
			return true;
		}
		return false;
	}
}
