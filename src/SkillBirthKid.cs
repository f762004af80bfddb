/*
 * A one-time rebirth: BirthKid spawns the kid prefab at the father's position, gives it the
 * father's character ID, makes the game controller control and follow it, kills the father, passes
 * on any disguise sign, grants the kid god mode and plays the activation sound and effect. Once
 * used, the skill is off for every following room.
 */
using UnityEngine;

public class SkillBirthKid : SkillBase {
    public GameObject   m_prefabKid;
    public AudioClip    m_sfxBirthKid;
    public GameObject   m_vfxActivate;
    protected GameObject m_vfxActivateInstance;

    protected bool      m_isUsed;

    public SkillBirthKid()
    {
        
    }

    public void BirthKid()
    {
        if (m_isUsed)
        {
            return ;
        }
        // Setting the flag before spawning means later calls, even after one that failed the
        // reference checks below, never spawn a second kid.
        m_isUsed = true;

        GameObject goKid = GameObject.Instantiate<GameObject>(m_prefabKid);
        // position follow father
        Vector3 tPos = transform.position;
        goKid.transform.position = tPos;

        CharacterBase kidChar = goKid.GetComponent<CharacterBase>();
        CharacterBase dadChar = GetComponent<CharacterBase>();
        GameController gameController = Helper.GetGameController();
        if (kidChar != null && gameController != null && dadChar != null)
        {
            kidChar.InitCharacter(dadChar.GetCharacterID());
            gameController.SetCharacter(kidChar);
            gameController.SetCameraFollow(0.125f, 0f, 0.2f, 0.2f);

            // 原来的角色应该死了
            FatherDie(dadChar);

            // 继承假冒行为
            Skill72ChangeFake tFakeSign = GetComponent<Skill72ChangeFake>();
            if (tFakeSign)
            {
                tFakeSign.TransferFakeSign(kidChar);
            }

            // 新角色的游戏模式是无敌
            SkillKid kidSkill = kidChar.GetComponent<SkillKid>();
            if (kidSkill != null)
            {
                kidSkill.SetGodMode();
            }

            // 生成激活声
            if (m_sfxBirthKid)
            {
                SingletonBehaviour<AudioManager>.Instance().Play(m_sfxBirthKid, transform.position);
            }

            // 生成一个 激活vfx
            m_vfxActivateInstance = GameObject.Instantiate<GameObject>(m_vfxActivate);
            if (m_vfxActivateInstance != null)
            {
                m_vfxActivateInstance.transform.SetParent(transform);
                m_vfxActivateInstance.transform.localScale = Vector3.one;
                m_vfxActivateInstance.transform.localPosition = Vector3.one * 0.5f;
            }
        }
    }

    // 爸爸角色死亡
    private void FatherDie(CharacterBase kFather)
    {
        kFather.SetState(CharacterBase.eCharacterState.STATE_DYING);
        kFather.SetAnimation("death", true);
        // Making the body non-kinematic hands the corpse to physics once it is unparented.
        kFather.CRigidbody.isKinematic = false;

        // 和kid脱离
        kFather.transform.parent = null;
        // Unity expects a single active AudioListener, so the dying father's is switched off.
        kFather.GetComponent<AudioListener>().enabled = false;

        // 1s后删除死亡的father
        Destroy(kFather.gameObject, 1.0f);

        // 如果在蜂巢房间，则不能触发蜂巢事件
        BeeHiveRoom beeHiveRoom = Helper.GetGameController().GetActiveRoom() as BeeHiveRoom;
        if (beeHiveRoom)
        {
            // In a bee hive room the prop is detached so the dying father cannot trigger the hive
            // event.
            beeHiveRoom.DetachProp();
        }

        // 删除技能生效时的vfx
        if (m_vfxActivateInstance != null)
        {
            Destroy(m_vfxActivateInstance);
            m_vfxActivateInstance = null;
        }
    }

    // 在此房间内是否技能有效
    public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
    {
        if (m_isUsed)
        {
            return false;
        }

        return true;
    }
}
