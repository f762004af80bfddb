using UnityEngine;

/// <summary>
/// Removes whatever target-tagged object touches it. If an owner has set Action (as
/// InstantiateInterval does to pool its drops), the object is handed to it instead of destroyed.
/// </summary>
public class TriggerToDestroyOther : TriggerToDo
{
    public override void OnTriggerToDo(GameObject gObject)
    {
        if (Action != null)
        {
            Action(gObject);
        }
        else
        {
            Destroy(gObject);
        }
    }
}
