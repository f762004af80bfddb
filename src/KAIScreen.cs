/*
 * Declares a UI click handler and lifecycle hooks that all have empty bodies.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class KAIScreen : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData peData)
    {

    }

    void Awake()
    {

    }

    void Start()
    {

    }

}
