/*
 * Abstract base for components that broadcast a change through Notify.
 */
using UnityEngine;

public abstract class Subject : MonoBehaviour
{
    public abstract void Notify();
}
