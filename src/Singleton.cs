/// <summary>
/// 普通单例基类：每个 T 一个实例，第一次访问 Instance 时创建。
/// </summary>
public class Singleton<T> where T : new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}

namespace Singleton
{
    /// <summary>
    /// Same singleton reached as Singleton.Singleton&lt;T&gt;; Instance is the inherited static of the
    /// global base, so both names share one instance.
    /// </summary>
    public class Singleton<T> : global::Singleton<T> where T : new()
    {
    }
}
