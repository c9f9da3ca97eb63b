/*
 * Gives each MonoBehaviour subclass T one static instance. Awake registers the waking component
 * and calls Init, and OnDestroy empties the slot only if it still holds that component, then calls
 * UnInit. Instance fills an empty slot lazily.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour 单例基类。Instance 依次取：醒来时登记的组件、场景里找到的组件（含未激活的）、
/// 新建的同名 GameObject 上挂的组件。
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Unity's null check: a destroyed component compares equal to null.
            if (instance == null)
            {
                // The true argument includes inactive objects, so a component on a hidden object
                // in the scene is still found.
                instance = FindObjectOfType<T>(true);
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = (T)this;
        Init();
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
        UnInit();
    }

    protected abstract void Init();

    protected abstract void UnInit();
}
