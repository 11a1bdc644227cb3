/*
 * Gives each subclass type one shared instance. Instance finds an existing component in the scene,
 * or creates a new GameObject named after the type. Awake keeps whichever instance registered
 * first and destroys the whole GameObject of any later duplicate.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Core.Arch
{
    public class Singleton<T> : SerializedMonoBehaviour where T : SerializedMonoBehaviour
    {
        
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return _instance;
            }
        }
        
        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
