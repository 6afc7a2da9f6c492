/*
 * A scene object that runs coroutines for plain classes, which cannot run their own. It stays
 * through scene loads, so what it runs is not cut off by one.
 */
namespace DradaVia.Utils
{
    public class CoroutineHelper : MonoSingleton<CoroutineHelper>
    {
        protected override void Init()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
