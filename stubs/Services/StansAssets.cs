// Stand-in for Stan's Assets' SA.Common.Pattern.Singleton<T>. A plain stand-in, no real service.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        // The kept instance, or (first use, or after it was destroyed) a new GameObject with T.
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }
}
