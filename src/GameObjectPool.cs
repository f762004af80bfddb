using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stack-based pool. Idle objects sit under an inactive root, so they are hidden without touching
/// their own active flag.
/// </summary>
public class GameObjectPool<T> where T : UnityEngine.Component {
    Stack<T>    m_objectStack = new Stack<T>();
    GameObject  m_root;
    GameObject  m_prefab;

    //Action func for patch to get new component
    Action<T>   m_resetAction;

    /// <summary>
    /// The reset action is assigned after prebuffering, so it does not run on the initial objects.
    /// It runs on every New instead.
    /// </summary>
    public GameObjectPool(Transform parent, int initialBufferSize, GameObject prefab, Action<T> ResetAction = null) {
        m_root = new GameObject("Pool" + prefab.name);
        m_root.transform.SetParent(parent);
        m_root.SetActive(false);
        m_prefab = prefab;

        //create and keep some meshes in advance
        for (int i = 0; i < initialBufferSize; ++i) {
            T newObj = InnerNew();
            Store(newObj);
        }
        m_resetAction = ResetAction;
    }

    /// <summary>
    /// Pops the most recently stored object, or instantiates one when the stack is empty. Detaching
    /// it from the inactive root makes it visible again if its own flag is active.
    /// </summary>
    public T New() {
        T newObj = null;

        //Here we return an obj from stack
        if (m_objectStack.Count > 0) {
            newObj = m_objectStack.Pop();
        } else {
            newObj = InnerNew();
        }

        //change object status
        newObj.gameObject.transform.SetParent(null);

        if (m_resetAction != null) {
            m_resetAction(newObj);
        }
        return newObj;
    }

    /// <summary>
    /// Only reparents the object and pushes it, with no reset here. Storing the same object twice
    /// pushes it twice.
    /// </summary>
    public void Store(T t) {
        //null check and store it
        if (t == null || t.gameObject == null || m_root == null) {
            return;
        }
        t.gameObject.transform.SetParent(m_root.transform);
        m_objectStack.Push(t);
    }

    /// <summary>
    /// Naming the object after the prefab, without "(Clone)", is what PoolManager uses to find the
    /// pool again. If T is not on the prefab root, null is returned.
    /// </summary>
    T InnerNew() {
        //for efficiency - instantiate from given mesh
        GameObject newInst = GameObject.Instantiate(m_prefab) as GameObject;
        newInst.transform.SetParent(m_root.transform);
        newInst.name = m_prefab.name;
        T t = newInst.GetComponent<T>();

        return t;
    }
}
