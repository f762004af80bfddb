/*
 * When a contact matches the base class tag list, stops every ParticleSystem returned by
 * GetComponentsInChildren, this object included.
 */
using UnityEngine;

public class TriggerToStopParticleSystem : TriggerToDo 
{
    public override void OnTriggerToDo(GameObject gObject)
    {
        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; ++i)
        {
            particleSystems[i].Stop();
        }
    }
}
