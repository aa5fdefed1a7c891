// Stand-in for UnityGameFramework and GameFramework: the component registry, the component base,
// the components that ThePinnacleOfLife.GameEntry only looks up, and Utility.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework
{
    public static class Utility
    {
        public static class Text
        {
            public static string Format(string format, object arg0) => string.Format(format, arg0);

            public static string Format(string format, object arg0, object arg1) => string.Format(format, arg0, arg1);

            public static string Format(string format, object arg0, object arg1, object arg2) => string.Format(format, arg0, arg1, arg2);
        }

        public static class Json
        {
            public static string ToJson(object obj) => LitJson.JsonMapper.ToJson(obj);
        }
    }
}

namespace GameFramework.Event
{
    public abstract class GameEventArgs : EventArgs
    {
        public abstract int Id { get; }
    }
}

namespace UnityGameFramework.Runtime
{
    /// <summary>The registry of the framework's components; each registers itself in Awake.</summary>
    public static class GameEntry
    {
        private static readonly List<GameFrameworkComponent> components = new List<GameFrameworkComponent>();

        public static T GetComponent<T>() where T : GameFrameworkComponent
        {
            for (int i = components.Count - 1; i >= 0; i--)
                if (components[i] is T t && !t.destroyed) return t;
            return null;
        }

        internal static void RegisterComponent(GameFrameworkComponent component)
        {
            // A later component of the same type replaces the earlier one here, and destroyed ones
            // are dropped; the framework keeps the first one and logs the second as an error.
            components.RemoveAll(c => c.GetType() == component.GetType() || !c);
            components.Add(component);
        }
    }

    public abstract class GameFrameworkComponent : MonoBehaviour
    {
        protected virtual void Awake()
        {
            GameEntry.RegisterComponent(this);
        }
    }

    /// <summary>
    /// These components have empty bodies here and only register themselves in Awake; in the
    /// framework each one runs its own manager.
    /// </summary>
    public sealed class BaseComponent : GameFrameworkComponent { }
    public sealed class DataNodeComponent : GameFrameworkComponent { }
    public sealed class DataTableComponent : GameFrameworkComponent { }
    public sealed class DebuggerComponent : GameFrameworkComponent { }
    public sealed class DownloadComponent : GameFrameworkComponent { }
    public sealed class EntityComponent : GameFrameworkComponent { }
    public sealed class FileSystemComponent : GameFrameworkComponent { }
    public sealed class FsmComponent : GameFrameworkComponent { }
    public sealed class NetworkComponent : GameFrameworkComponent { }
    public sealed class ObjectPoolComponent : GameFrameworkComponent { }
    public sealed class SceneComponent : GameFrameworkComponent { }
    public sealed class WebRequestComponent : GameFrameworkComponent { }
}

namespace UnityEngine
{
    public static class UnityExtension
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
        }
    }
}
