using System;
using System.Reflection;

/// <summary>
/// 单例类。
/// 对象请在使用时手动创建!<para />
/// 务必保证T有一个Private的无参构造函数。
/// </summary>
public class Singleton<T> where T : class
{
    /// <summary>
    /// 类的单例。
    /// </summary>
    private static T m_instance;

    /// <summary>
    /// 保证子类是一个单例类。
    /// </summary>
    protected Singleton()
    {
    }

   	/// <summary>
   	/// 构造函数参数列表。
   	/// </summary>
    public static readonly Type[] EmptyTypes = new Type[0];

    /// <summary>
    /// 创建单例。
    /// </summary>
    ///  <remarks>
    /// 非线程安全。
    /// </remarks>
    public static void CreateInstance()
    {
        // 非线程安全，不允许在不同线程动态创建单例
        if (m_instance == null)
        {
            // 在此确保Private构造函数是存在的。
            ConstructorInfo constructor = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic,
                                                                        null, EmptyTypes, null);
            // Requiring the private parameterless constructor keeps callers from building extra
            // instances with new.
            if (constructor == null)
            {
                throw new InvalidOperationException(typeof(T).ToString() + " class must contain a private constructor");
            }

            // Passing true allows the non-public constructor to be used; calling again after
            // creation keeps the first instance.
            m_instance = (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    /// <summary>
    /// 获取类实例对象。
    /// </summary>
    public static T Instance()
    {
        // Stays null until CreateInstance has run.
        return m_instance;
    }

}
