// Stand-in for the Unity player loop: sends the MonoBehaviour messages (Awake, Start, Update,
// OnDestroy) by reflection, runs coroutines and tweens, and copies hierarchies for Instantiate.
// The host calls Frame once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int building;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs every Start not yet run, then every Update, then coroutines and tweens.</summary>
        public static void Frame()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (Runs(mb) && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (Runs(mb) && mb.started) Send(mb, "Update");
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (!(co.waiting is WWW www) || www.isDone) Step(co);
            }
            DG.Tweening.DOTween.Update(Time.deltaTime);
        }

        /// <summary>Blocks until the requests that coroutines wait on are done (at most the timeout).</summary>
        public static void AwaitRequests(int timeoutMilliseconds = 10000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (DateTime.UtcNow < end && coroutines.Exists(co => co.waiting is WWW www && !www.isDone))
                System.Threading.Thread.Sleep(1);
        }

        /// <summary>Destroys every object, for a new scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (go.transform.parent == null) DestroyTree(go);
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.KillAll();
        }

        /// <summary>The objects without a parent, in the order they were made.</summary>
        public static List<GameObject> Roots()
        {
            return gameObjects.FindAll(go => go.transform.parent == null);
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void DoAwake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }

        /// <summary>Awakes the components of the active part of the tree that have not been awoken.</summary>
        internal static void AwakeTree(GameObject go)
        {
            if (building > 0 || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) DoAwake(mb);
            foreach (Transform child in go.transform.children.ToArray())
                AwakeTree(child.gameObject);
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            // An exception from a message stops Frame and reaches the host, where Unity logs it
            // and goes on with the other scripts.
            try
            {
                method?.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine to its next yield: null waits a frame, a WWW waits until done.</summary>
        private static void Step(Coroutine co)
        {
            co.waiting = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                // Any other yielded value waits one frame, so a yielded Coroutine does not wait
                // for its end as in Unity.
                co.waiting = top.Current;
                return;
            }
            coroutines.Remove(co);
        }

        internal static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken) Send(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
            }
            go.transform.SetParent(null, false);
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        /// <summary>Copies a hierarchy: new components with their public and [SerializeField] fields.</summary>
        internal static GameObject Copy(GameObject source)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }
            finally
            {
                building--;
            }
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            AwakeTree(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.localPosition = rf.localPosition;
                rt.localScale = rf.localScale;
                rt.sizeDelta = rf.sizeDelta;
                rt.anchorMin = rf.anchorMin;
                rt.anchorMax = rf.anchorMax;
                rt.pivot = rf.pivot;
                return;
            }
            // The enabled state is not a field here and is not copied, so a disabled component
            // clones enabled; Unity keeps the state.
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = f.GetValue(from);
                    if (value is Object o && o != null && map.TryGetValue(o, out Object mapped)) value = mapped;
                    // Lists, arrays and other references that are not a mapped Object are shared
                    // by original and clone; Unity's serialization gives the clone its own copies.
                    f.SetValue(to, value);
                }
            }
        }
    }
}
