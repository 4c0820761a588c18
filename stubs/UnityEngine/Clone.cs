// Stand-in for the Unity engine: Instantiate's copy. It copies an object, its children and components with
// their serialized field values; references to anything inside the copied hierarchy (also in arrays, lists
// and [Serializable] nested classes) are pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Clone
    {
        internal static T Copy<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                Object copy = (Object)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return (T)copy;
            }
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            Object result = null;
            // Nested inside another Engine.Defer, such as a scene build, the copies get Awake and
            // OnEnable only when that outer call ends; otherwise they get them before Copy
            // returns, as Instantiate does in Unity.
            Engine.Defer(() =>
            {
                var map = new Dictionary<Object, Object>();
                GameObject root = CopyHierarchy(source, map);
                foreach (KeyValuePair<Object, Object> kv in map.ToArray())
                    if (kv.Key is Component from && !(from is Transform)) CopyFields(from, kv.Value, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
                result = map[original];
            });
            return (T)result;
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.active;
            copy.tag = source.tag;
            Transform st = source.transform, ct = copy.transform;
            ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
            map[source] = copy;
            map[st] = ct;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = copy;
                copy.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CopyHierarchy(child.gameObject, map);
                cc.transform.parentTransform = ct;
                ct.children.Add(cc.transform);
            }
            foreach (Component nc in copy.components) if (!(nc is Transform)) Engine.ComponentAdded(nc);
            return copy;
        }

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (engineType) return true;
            if (f.IsInitOnly) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f, engineType)) f.SetValue(to, Value(f.GetValue(from), map, engineType));
            }
        }

        static object Value(object v, Dictionary<Object, Object> map, bool engineType)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string) return v;
            if (v is Delegate d)
            {
                Delegate[] parts = d.GetInvocationList().Select(p => p.Target is Object target && map.TryGetValue(target, out Object m)
                    ? Delegate.CreateDelegate(p.GetType(), m, p.Method) : p).ToArray();
                return Delegate.Combine(parts);
            }
            if (v is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Value(array.GetValue(i), map, engineType), i);
                return copy;
            }
            if (v is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Value(item, map, engineType));
                return copy;
            }
            if (type.IsValueType) return v;
            if ((type.Attributes & TypeAttributes.Serializable) != 0 && !(type.Namespace ?? "").StartsWith("System"))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, copy, map);
                return copy;
            }
            // A non-engine field holding a reference type not handled above, such as a Dictionary
            // or another System collection, is set to null on the copy, unlike Unity, which leaves
            // such an unserialized field with the value its initializer gave the new instance.
            return engineType ? v : null;
        }
    }
}
