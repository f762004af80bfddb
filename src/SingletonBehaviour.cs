/*
 * Keeps one component of type T in static fields: CreateInstance reuses the cached instance, else
 * adopts one already in the scene, else adds T to a new GameObject named after T. Instance only
 * reads the cache, so it stays null until CreateInstance runs.
 */
using UnityEngine;

/// <summary>
/// 单例MBS。
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : Component
{
    private static string m_name;

    /// <summary>
    /// 单例MBS，因为挂载到GameObject身上因此需要外部GameObject容器。
    /// </summary>
    private static GameObject m_container;

    /// <summary>
    /// 单例MBS的实例引用。
    /// </summary>
    private static T m_instance;

    /// <summary>
    /// 对象的创建。
    /// 对象请在使用时手动创建！
    /// 先查找当前场景中已有的实例，找不到则新建容器并挂载组件。
    /// </summary>
    public static T CreateInstance()
    {
        m_name = typeof(T).ToString();
        // Refreshes m_container so DestroyInstance targets the object that actually holds the
        // instance.
        if (m_instance != null)
        {
            m_container = m_instance.gameObject;
            return m_instance;
        }

        // 先尝试查找当前场景中已有的Component s，如果找到实例，就Attach过去，否则新建。
        m_instance = FindObjectOfType(typeof(T)) as T;

        if (m_instance != null)
        {
            m_container = m_instance.gameObject;
            return m_instance;
        }

        // 创建单例容器
        m_container = new GameObject(m_name);
        if (m_container == null)
        {
            Debug.LogError(m_name + "container is null.");
            return null;
        }

        // 单例容器挂载Component
        m_instance = m_container.AddComponent(typeof(T)) as T;
        return m_instance;
    }

    /// <summary>
    /// 销毁实例对象。
    /// </summary>
    public static void DestroyInstance()
    {
        // Only the container is destroyed; once Unity finishes the destruction, the cached
        // component compares equal to null, so CreateInstance searches again.
        Destroy(m_container);
    }

    /// <summary>
    /// 获取类实例对象。
    /// </summary>
    public static T Instance()
    {
        return m_instance;
    }
}
