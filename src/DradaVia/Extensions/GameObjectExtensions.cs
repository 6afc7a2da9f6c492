/*
 * Finds a component of type T on a GameObject, and searches its parent chain when the object
 * itself has none.
 */
using UnityEngine;

namespace DradaVia.Extensions
{
    public static class GameObjectExtensions
    {
        public static T GetComponentInSelfOrFirstParent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.GetComponentInParent<T>();
            }
            // This is null when neither the object nor any parent has a T.
            return component;
        }
    }
}
