// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (plain engine replacement; no Unity code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.transform;

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);

        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);

        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInChildren(includeInactive, results);

        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            m_GameObject.SendMessage(methodName, value, options);

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform) { m_GameObject.DestroyNow(); return; }
            Host.OnComponentDestroyed(this, m_GameObject.activeInHierarchy);
            m_GameObject.RemoveComponent(this);
            m_Destroyed = true;
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!ReferenceEquals(m_GameObject, null)) Host.Refresh(m_GameObject);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !ReferenceEquals(m_GameObject, null) && m_GameObject.activeInHierarchy;
    }

    /// <summary>A scripted behaviour: lifecycle messages, coroutines and Invoke, run by the host.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        /// <summary>
        /// Unity records the method name so StopCoroutine(string) can find this coroutine; this
        /// overload passes on only the iterator, and Coroutines.Start sets m_Owner and m_Root but
        /// not m_MethodName.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Host.CallMessage(this, methodName, value);
            return result is IEnumerator e ? StartCoroutine(e) : null;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Coroutines.Stop(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_Root == routine) Coroutines.Stop(c);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_MethodName == methodName) Coroutines.Stop(c);
        }

        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Host.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => Host.CancelInvoke(this, methodName);

        public bool IsInvoking() => Host.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Host.IsInvoking(this, methodName);

    }
}
