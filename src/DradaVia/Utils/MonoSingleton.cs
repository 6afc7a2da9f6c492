/*
 * Base of the game's single scene objects. Instance answers the object of that type that the scene
 * holds, or makes one on a new object. Init runs once, when the instance is first taken or awakes,
 * whichever comes first; a subclass that declares its own Awake still gets it through Instance.
 */
using UnityEngine;

namespace DradaVia.Utils
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        protected static T s_instance;

        public static T Instance
        {
            get { return GetTypedInstance<T>(); }
        }

        protected static U GetTypedInstance<U>() where U : T
        {
            if (s_instance == null)
            {
                U found = FindObjectOfType<U>();
                if (found == null)
                {
                    found = new GameObject(typeof(U).Name).AddComponent<U>();
                }
                found.TakeInstance();
            }
            return (U)s_instance;
        }

        protected abstract void Init();

        private void Awake()
        {
            TakeInstance();
        }

        private void TakeInstance()
        {
            if (s_instance == null)
            {
                s_instance = (T)this;
                Init();
            }
        }

        protected virtual void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
