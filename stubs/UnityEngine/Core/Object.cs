// Stand-in for UnityEngine.Object (Unity engine object model: names, ids, destruction, lookup, Instantiate).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastInstanceId;

        private int _instanceId;
        private string _name = "";

        // Set once the object is really destroyed; from then on it compares equal to null.
        internal bool _destroyed;

        public Object()
        {
            _instanceId = --_lastInstanceId;
        }

        public string name
        {
            // Here a destroyed object still gives its last name unless a subclass overrides
            // GetName, while Unity throws when the name of a destroyed object is read.
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        public int GetInstanceID() => _instanceId;

        public override string ToString() => (_destroyed ? "null" : name) + " (" + GetType().FullName + ")";

        public override int GetHashCode() => _instanceId;

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return Compare(this, other as Object);
        }

        private static bool Compare(Object x, Object y)
        {
            bool xNull = (object)x == null;
            bool yNull = (object)y == null;
            if (xNull && yNull)
            {
                return true;
            }
            if (yNull)
            {
                return x._destroyed;
            }
            if (xNull)
            {
                return y._destroyed;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y) => Compare(x, y);

        public static bool operator !=(Object x, Object y) => !Compare(x, y);

        public static implicit operator bool(Object exists) => !Compare(exists, null);

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Engine.DontDestroyOnLoad(target);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)Engine.FindObjects(typeof(T)).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Instantiate(original, parent, worldPositionStays);
    }
}
