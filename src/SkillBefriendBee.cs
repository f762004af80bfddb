/*
 * A bee-befriending variant of the killer skill: on launch it calls FriendEffect on every bee in
 * the active room and collects their renderers, which ModifyLayer lifts to the skill layers along
 * with the host, the backlight and the room's coins; RevertLayer returns the host and bees to
 * normal layers. SprintUp and StopSprint swap the host's fly animation while it is alive.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillBefriendBee : SkillEffectKiller {
    // Animation
    [SerializeField]
    private string m_flyAnimation = string.Empty;
    [SerializeField]
    private string m_notFlyAnimation = string.Empty;

    // 在技能发动期间，哪些对象也放在Skill层
    private List<Renderer> m_skillOthers;

    public SkillBefriendBee()
    {
        m_skillOthers = new List<Renderer>();
    }

    protected override void OnLaunch()
    {
        Room kCurRoom = Helper.GetGameController().GetActiveRoom();
        if (kCurRoom)
        {
            // Passing true also finds bees on inactive objects, so hidden bees are befriended and
            // layered too.
            Bee[] bees = kCurRoom.GetComponentsInChildren<Bee>(true);
            for (int i = 0; i < bees.Length; ++i)
            {
                Bee bee = bees[i];
                if (bee)
                {
                    bee.FriendEffect();

                    Renderer[] rs = bee.GetComponentsInChildren<Renderer>(true);
                    for (int j = 0; j < rs.Length; j++)
                    {
                        m_skillOthers.Add(rs[j]);
                    }
                }
            }
        }

        base.OnLaunch();
    }

    protected override void OnEffect(GameObject food)
    {
        base.OnEffect(food);

        // A food item that is a bee also dances, after the base effect has been applied.
        Bee bee = food.GetComponent<Bee>();
        if (bee)
        {
            bee.FriendDances();
        }
    }

    protected override void ModifyLayer()
    {
        m_host.Render.sortingLayerName = "SkillPlayer";

        m_vfxBg.GetComponent<Renderer>().sortingLayerName = "SkillBG";

        for (int i = 0; i < m_skillOthers.Count; ++i )
        {
            Renderer r = m_skillOthers[i];
            if (r)
            {
                r.sortingLayerName = "SkillOther";
            }
        }

        // 全部金币
        Room kCurRoom = Helper.GetGameController().GetActiveRoom();
        if (kCurRoom)
        {
            Coin[] coins = kCurRoom.GetComponentsInChildren<Coin>(true);
            for (int i = 0; i < coins.Length; ++i)
            {
                // Coins are moved by their own Renderer only, not by renderers on their children.
                Renderer r = coins[i].GetComponent<Renderer>();
                if (r)
                {
                    r.sortingLayerName = "SkillOther";
                }
            }
        }
    }

    protected override void RevertLayer()
    {
        m_host.Render.sortingLayerName = "Player";

        // 恢复其他物体层级
        for (int i = 0; i < m_skillOthers.Count; ++i)
        {
            Renderer r = m_skillOthers[i];
            if (r)
            {
                r.sortingLayerName = "FGObjects";
            }
        }
        // Clearing the list keeps renderers from a finished launch out of the next one.
        m_skillOthers.Clear();
    }

    public void SprintUp()
    {
        if (m_flyAnimation != string.Empty && m_host && !m_host.IsDead())
        {
            m_host.SetAnimation(m_flyAnimation, true);
        }
    }

    public void StopSprint()
    {
        // StopSprint does nothing unless a fly animation is configured; it then falls back to
        // "stand" when no non-fly animation is set.
        if (m_flyAnimation != string.Empty && m_host && !m_host.IsDead())
        {
            if (m_notFlyAnimation != string.Empty)
            {
                m_host.SetAnimation(m_notFlyAnimation, true);
            }
            else
            {
                m_host.SetAnimation("stand", true);
            }
        }
    }
}
