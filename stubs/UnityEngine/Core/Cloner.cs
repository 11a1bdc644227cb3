// Stand-in for Unity's Object.Instantiate copying (serialized-field deep copy with in-hierarchy reference remapping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Copies a GameObject hierarchy (or a ScriptableObject / other asset). The fields Unity serializes are
    // copied, base classes included: public or [SerializeField] (or Odin's [OdinSerialize]), not
    // [NonSerialized], not readonly, not C# events; the stand-ins' own types copy all their fields. References to objects inside the copied hierarchy point into the
    // copy; references outside stay shared. Lists, arrays, dictionaries, structs and plain classes are
    // deep-copied (one copy per original, so shared graphs stay shared); UnityEvent listeners and other
    // delegates whose target is inside the copy are re-bound to the copy.
    internal sealed class Cloner
    {
        private static readonly Assembly _stubs = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        private readonly Dictionary<object, object> _map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var cloner = new Cloner();
            switch (original)
            {
                case GameObject go:
                    return cloner.CloneHierarchy(go, parent, worldPositionStays);
                case Component c:
                    cloner.CloneHierarchy(c.gameObject, parent, worldPositionStays);
                    return (Object)cloner._map[c];
                case ScriptableObject so:
                    var soCopy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    cloner._map[so] = soCopy;
                    cloner.CopyFields(so, soCopy);
                    soCopy.name = so.name + "(Clone)";
                    Engine.OnScriptableObjectCreated(soCopy);
                    return soCopy;
                default:
                    var other = (Object)Activator.CreateInstance(original.GetType(), true);
                    cloner._map[original] = other;
                    cloner.CopyFields(original, other);
                    other.name = original.name + "(Clone)";
                    return other;
            }
        }

        private GameObject CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays)
        {
            var root = CreateShells(original, null);
            foreach (var pair in _map.ToArray())
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, pair.Value);
                }
            }
            root.name = original.name + "(Clone)";
            if (parent != null)
            {
                Engine.SetParent(root.transform, parent, worldPositionStays, false);
            }
            Engine.Refresh(root);
            return root;
        }

        // Creates the copied GameObjects/components (no fields yet) and records original -> copy.
        private GameObject CreateShells(GameObject original, Transform parent)
        {
            var go = new GameObject(original.name);
            _map[original] = go;
            go._activeSelf = original._activeSelf;
            go.tag = original.tag;
            go.layer = original.layer;
            var ot = original.transform;
            if (ot is RectTransform ort)
            {
                Engine.ReplaceTransform(go);
                var rt = (RectTransform)go.transform;
                rt.anchorMin = ort.anchorMin;
                rt.anchorMax = ort.anchorMax;
                rt.sizeDelta = ort.sizeDelta;
                rt.pivot = ort.pivot;
            }
            var t = go.transform;
            t._localPosition = ot._localPosition;
            t._localRotation = ot._localRotation;
            t._localScale = ot._localScale;
            if (parent != null)
            {
                go._scene.Roots.Remove(go);
                t._parent = parent;
                parent._children.Add(t);
            }
            _map[ot] = t;
            foreach (var c in original._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                _map[c] = copy;
            }
            foreach (var child in ot._children.ToArray())
            {
                CreateShells(child._gameObject, t);
            }
            return go;
        }

        private static FieldInfo[] FieldsOf(Type type)
        {
            if (_fields.TryGetValue(type, out var fields))
            {
                return fields;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || IsEngineState(f) || !(f.DeclaringType.Assembly == _stubs || IsSerialized(f)))
                    {
                        continue;
                    }
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            _fields[type] = fields;
            return fields;
        }

        // As Unity serializes: public or [SerializeField] fields, not readonly,
        // not delegates (C# events).
        private static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        // The engine's own bookkeeping is never copied.
        private static bool IsEngineState(FieldInfo f) =>
            f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Behaviour) ||
            f.DeclaringType == typeof(MonoBehaviour) || f.DeclaringType == typeof(ScriptableObject) ||
            f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(RectTransform);

        private void CopyFields(object src, object dst)
        {
            if (src is Behaviour sb && dst is Behaviour db)
            {
                typeof(Behaviour).GetField("_enabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(db, sb.enabled);
            }
            foreach (var f in FieldsOf(src.GetType()))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src)));
            }
        }

        private object CloneValue(object value)
        {
            // A null plain-class field stays null in this stub, while Unity's serializer gives a
            // null field of a serializable class a fresh instance in the copy.
            if (value == null)
            {
                return null;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is Type)
            {
                return value;
            }
            if (value is Object obj)
            {
                return _map.TryGetValue(obj, out var mapped) ? mapped : obj;
            }
            // Each plain object, array, list or dictionary is copied once and that copy is reused
            // wherever the original appears again, so shared references stay shared here. Unity's
            // serializer, without [SerializeReference], writes such values inline, so in Unity two
            // fields that held one object end up holding two separate copies.
            if (_map.TryGetValue(value, out var done))
            {
                return done;
            }
            if (value is Delegate d)
            {
                return CloneDelegate(d);
            }
            if (type.IsValueType)
            {
                if (!NeedsDeepCopy(type))
                {
                    return value;
                }
                object boxed = RuntimeHelpers.GetObjectValue(value);
                foreach (var f in AllFields(type))
                {
                    f.SetValue(boxed, CloneValue(f.GetValue(boxed)));
                }
                return boxed;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                _map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i)), i);
                }
                return copy;
            }
            if (type.IsGenericType && value is IList list && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IList)Activator.CreateInstance(type);
                _map[value] = copy;
                foreach (var item in list)
                {
                    copy.Add(CloneValue(item));
                }
                return copy;
            }
            // Dictionaries are deep-copied in this stub. Unity does not serialize Dictionary
            // fields, so in Unity the copy keeps only what its constructor and field initializers
            // produce.
            if (type.IsGenericType && value is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                _map[value] = copy;
                foreach (DictionaryEntry entry in dict)
                {
                    copy[CloneValue(entry.Key)] = CloneValue(entry.Value);
                }
                return copy;
            }
            bool copyable = type.Assembly == _stubs || type.IsDefined(typeof(SerializableAttribute), false) || IsClosure(type);
            if (!copyable || type.Namespace?.StartsWith("System") == true)
            {
                return value;
            }
            var clone = RuntimeHelpers.GetUninitializedObject(type);
            _map[value] = clone;
            // Unity builds a fresh instance (field initializers run), then sets the serialized fields.
            if (!IsClosure(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                clone = Activator.CreateInstance(type, true);
                _map[value] = clone;
            }
            foreach (var f in AllFields(type))
            {
                if (type.Assembly == _stubs || IsClosure(type) || (!f.IsNotSerialized && IsSerialized(f)))
                {
                    f.SetValue(clone, CloneValue(f.GetValue(value)));
                }
            }
            return clone;
        }

        private object CloneDelegate(Delegate d)
        {
            Delegate result = null;
            foreach (var single in d.GetInvocationList())
            {
                object target = single.Target;
                object newTarget = target == null ? null : CloneValue(target);
                var rebound = ReferenceEquals(newTarget, target)
                    ? single
                    : Delegate.CreateDelegate(single.GetType(), newTarget, single.Method);
                result = Delegate.Combine(result, rebound);
            }
            _map[d] = result;
            return result;
        }

        private static bool IsClosure(Type type) => type.IsDefined(typeof(CompilerGeneratedAttribute), false);

        private static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return f;
                }
            }
        }

        private static readonly Dictionary<Type, bool> _deep = new Dictionary<Type, bool>();

        private static bool NeedsDeepCopy(Type type)
        {
            if (_deep.TryGetValue(type, out bool deep))
            {
                return deep;
            }
            _deep[type] = false;
            deep = AllFields(type).Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum &&
                (!f.FieldType.IsValueType || NeedsDeepCopy(f.FieldType)));
            _deep[type] = deep;
            return deep;
        }
    }
}
