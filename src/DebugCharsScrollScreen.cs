/*
 * Writes an error log whenever the character select screen object is disabled or destroyed; Start
 * and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DebugCharsScrollScreen : MonoBehaviour
{
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        Debug.Log("ERROR: Char Select Screen Destroy!");
    }

    void OnDisable()
    {
        Debug.Log("ERROR: Char Select Screen Inactive!");
    }
}
