using UnityEngine;

/// <summary>
/// Makes and plays one-off effects. Every effect is kept under one VFXParent object, so destroying
/// that object (as a revive does) clears all effects still showing.
/// </summary>
public class TriggerToAddVFXR : MonoBehaviour
{
    private static GameObject s_vfxParent;

    public static GameObject VFXParent
    {
        get
        {
            if (s_vfxParent == null)
            {
                s_vfxParent = new GameObject("VFXParent");
            }
            return s_vfxParent;
        }
    }

    /// <summary>
    /// A looping effect stays until destroyed; any other is destroyed after lifeTime seconds, or
    /// after its particle length when lifeTime is 0. A null prefab gives null.
    /// </summary>
    public static GameObject CreateAndPlayVFX(GameObject prefab, bool loop = false, float lifeTime = 0f)
    {
        if (prefab == null)
        {
            return null;
        }
        GameObject vfx = Instantiate(prefab) as GameObject;
        vfx.transform.SetParent(VFXParent.transform);

        ParticleSystem[] systems = vfx.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in systems)
        {
            ps.loop = loop;
            ps.Play();
        }

        if (!loop)
        {
            Destroy(vfx, lifeTime > 0f ? lifeTime : Mathf.Max(Helper.ParticleSystemLength(vfx.transform), 1f));
        }
        return vfx;
    }

    public static GameObject CreateAndPlayVFX(string resPath, bool loop, float lifeTime)
    {
        return CreateAndPlayVFX(Resources.Load(resPath) as GameObject, loop, lifeTime);
    }
}
