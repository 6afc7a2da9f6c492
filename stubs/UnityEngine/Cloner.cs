/*
 * Stands in for the Unity engine: Instantiate. The whole object tree is cloned; each component
 * is made anew (its field initializers run) and gets the serialized fields of the original,
 * with references to objects inside the tree pointed at their clones and plain serializable
 * data copied deeply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        // Unity's serializer stops at this depth of nested plain classes.
        const int MAX_DEPTH = 10;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)CreateInstance(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            root.name = source.name + "(Clone)";

            Transform t = root.transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                t.SetParent(parent, worldPositionStays);
                if (worldPositionStays)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            else
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }

            Engine.WakeTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.m_activeSelf = source.m_activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component component in source.m_components)
            {
                if (component is Transform || component.m_destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                Engine.Track(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.m_parent = clone.transform;
                clone.transform.m_children.Add(childClone.transform);
            }
            return clone;
        }

        static object CreateInstance(Type type)
        {
            return type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (System.Reflection.FieldInfo field in JsonUtility.SerializedFields(source.GetType()))
            {
                field.SetValue(target, CloneValue(field.GetValue(source), map, depth));
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the clone; Unity's serializer gives a serialized
            // plain-class field a new default instance instead.
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object clone) ? clone : o;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.Assembly == typeof(Object).Assembly && type.IsValueType)
            {
                return value;
            }
            if (depth >= MAX_DEPTH)
            {
                return null;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            if (value is UnityEventBase unityEvent)
            {
                return unityEvent.CloneFor(map);
            }
            // A plain serializable class or struct: copied field by field (a struct is copied in its box).
            object target = type.IsValueType ? value : CreateInstance(type);
            // The copy is made as the value's runtime type; without SerializeReference, Unity's
            // serializer rebuilds it as the field's declared type.
            CopyFields(value, target, map, depth + 1);
            return target;
        }
    }
}
