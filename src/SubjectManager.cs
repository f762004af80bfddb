/*
 * Finds or creates Subject components. GetSubject returns an active object of type T in the scene
 * if there is one. Otherwise it creates a GameObject named after T, adds T to it, and parents it
 * under this manager's "Subject__Root__" child, creating that child on first use.
 */
using UnityEngine;
using System;

/// <summary>
/// The subject manager will handle everything about subject and other record.
/// </summary>
public class SubjectManager : SingletonBehaviour<SubjectManager>
{	
    public SubjectManager()
    {
    }

    public T GetSubject<T>() where T : Subject
    {
        T subject = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;

        if (subject == null)
        {
            GameObject newSubject = new GameObject(typeof(T).ToString());
            subject = newSubject.AddComponent<T>();
            newSubject.transform.SetParent(GetSubjectRoot().transform);
        }

        return subject;
    }

    private GameObject GetSubjectRoot()
    {
        // A name with no slash searches only the direct children of this object.
        Transform subjectRoot = gameObject.transform.Find("Subject__Root__");

        if (subjectRoot == null)
        {
            GameObject objectSubjectRoot = new GameObject("Subject__Root__");
            objectSubjectRoot.transform.SetParent(gameObject.transform);
            subjectRoot = objectSubjectRoot.transform;
        }

        return subjectRoot.gameObject;
    }
}
