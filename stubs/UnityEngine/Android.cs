/*
 * Stands in for the Unity engine's Android bridge (the device's Java side). There is no Java
 * here: each call is logged and answers its type's empty value (false, 0, "", or an empty Java
 * object, so that a caller going on with the answer does not fail).
 */
using System;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            Debug.Log("AndroidJNI.AttachCurrentThread");
            return 0;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
            Debug.Log("AndroidJava: new " + className + Arguments(args));
        }

        internal static string Arguments(object[] args)
        {
            return "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a is object[] inner ? "[" + string.Join(", ", inner) + "]" : Convert.ToString(a))) + ")";
        }

        internal static T Empty<T>()
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)"";
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject("java.lang.Object");
            }
            return default(T);
        }

        internal T Answer<T>(string what, string member, object[] args)
        {
            Debug.Log("AndroidJava: " + m_className + "." + what + " " + member + Arguments(args));
            return Empty<T>();
        }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>("Call", methodName, args); }
        public void Call(string methodName, params object[] args) { Answer<object>("Call", methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>("CallStatic", methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Answer<object>("CallStatic", methodName, args); }
        public T GetStatic<T>(string fieldName) { return Answer<T>("GetStatic", fieldName, null); }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
