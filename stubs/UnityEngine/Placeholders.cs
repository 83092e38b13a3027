// Stand-in for Unity's scene/prefab deserialization, which is not available here: Cloner copies serialized fields
// on Instantiate; Placeholders fill missing references with blank assets after a scene build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();
        static readonly Assembly engine = typeof(Object).Assembly;
        // Fields Unity would serialize; for the stand-in's own component types, every data field.
        internal static List<FieldInfo> Of(Type t)
        {
            if (cache.TryGetValue(t, out var list)) return list;
            list = new List<FieldInfo>();
            for (var k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(Object) && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized) continue;
                    if (k.Assembly == engine ? !f.IsInitOnly : IsSerialized(f)) list.Add(f);
                }
            return cache[t] = list;
        }
        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType);
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (t.Assembly == engine && t.IsValueType) return true;
            return t.IsSerializable && t.Namespace?.StartsWith("System") != true;
        }
    }

    internal static class Cloner
    {
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields.Of(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case string _: return v;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase e: return e.CloneFor(o => o is Object x && map.TryGetValue(x, out var m) ? m : null);
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CloneValue(e, map, depth + 1));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 6 || !SerializedFields.IsSerializableType(t) || t.Assembly == typeof(object).Assembly) return v;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    internal static class Placeholders
    {
        const int MaxDepth = 3;
        static readonly Type[] concrete = { typeof(RectTransform), typeof(UI.Image), typeof(UI.Button), typeof(UI.Text), typeof(SpriteRenderer), typeof(BoxCollider), typeof(Texture2D) };
        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            foreach (var c in concrete) if (t.IsAssignableFrom(c)) return c;
            return null;
        }
        internal static void FillTree(GameObject root, int depth)
        {
            FillComponents(root, depth);
            foreach (var ch in root.rt.children.ToArray()) FillTree(ch.gameObject, depth);
        }
        internal static void FillComponents(GameObject go, int depth)
        {
            foreach (var c in go.components.ToArray()) if (!c.destroyed) FillObject(c, depth, go.isAsset ? go : null);
        }
        static readonly Assembly engine = typeof(Object).Assembly;
        // Placeholders for an asset's fields become its children, as a prefab's own parts would be.
        internal static void FillObject(object target, int depth, GameObject owner = null)
        {
            foreach (var f in SerializedFields.Of(target.GetType()))
            {
                if (f.DeclaringType.Assembly == engine || f.GetValue(target) != null) continue;
                var ft = f.FieldType;
                object v = null;
                if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                else if (typeof(Object).IsAssignableFrom(ft)) v = Make(ft, f.Name, depth + 1, owner);
                else if (ft != typeof(string) && !ft.IsValueType && depth < MaxDepth && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    v = Activator.CreateInstance(ft, true);
                    FillObject(v, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }
        internal static Object Make(Type ft, string name, int depth, GameObject owner = null)
        {
            if (depth > MaxDepth) return null;
            if (ft == typeof(Object)) return null;
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                var t = ft == typeof(GameObject) ? null : Concrete(ft);
                if (ft != typeof(GameObject) && t == null) return null;
                var go = new GameObject(name, true, false);
                if (owner != null) go.rt.AttachRaw(owner.rt);
                var c = t == null ? null : go.GetComponent(t) ?? Engine.AddComponent(go, t);
                FillComponents(go, depth);
                return t == null ? go : (Object)c;
            }
            var ct = Concrete(ft);
            if (ct == null) return null;
            var o = typeof(ScriptableObject).IsAssignableFrom(ct) ? ScriptableObject.CreateInstance(ct) : (Object)Activator.CreateInstance(ct, true);
            o.name = name;
            if (o is ScriptableObject) FillObject(o, depth);
            return o;
        }
    }
}
