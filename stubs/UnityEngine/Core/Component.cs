// Stand-in for UnityEngine's Component and Behaviour (Unity engine object model).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        // Lifecycle state kept by the engine stand-in.
        internal bool _awoken;
        internal bool _enabledCalled;
        internal bool _started;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        internal override string GetName() => _gameObject != null ? _gameObject.name : base.GetName();

        internal override void SetName(string value)
        {
            if (_gameObject != null)
            {
                _gameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>(false);

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>(false);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        // The renderer's stand-in: this component's part of its object's line in Host.Describe(), or null.
        protected internal virtual string Describe() => null;
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                Engine.RefreshComponent(this);
            }
        }

        // Scripts: between OnEnable and OnDisable; engine components: enabled on a live active object.
        public bool isActiveAndEnabled =>
            !_destroyed && (this is MonoBehaviour ? _enabledCalled : _enabled && Engine.IsLive(_gameObject));
    }
}
