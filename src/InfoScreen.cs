/*
 * A panel with title and content texts that callers can set, moved sideways through its
 * Rigidbody2D. SetIsMoving(true) sets the velocity to moveSpeed along x and false stops it. Both
 * need a Rigidbody2D on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoScreen : MonoBehaviour
{
    public Text titleText;
    public Text contentText;
    public float moveSpeed;

    private bool m_IsMoving;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        if (m_IsMoving) {  }
    }

    public void SetIsMoving(bool givenBool)
    {
        m_IsMoving = givenBool;

        if (m_IsMoving)
        {
            // The Vector3 is converted to the Vector2 velocity, so z is dropped.
            gameObject.GetComponent<Rigidbody2D>().velocity = new Vector3(moveSpeed, 0f, 0f);
        }
        else
        {
            gameObject.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
        }
    }

    public void SetTitleText(string givenText)
    {
        titleText.text = givenText;
    }

    public void SetContentText(string givenText)
    {
        contentText.text = givenText;
    }
}
