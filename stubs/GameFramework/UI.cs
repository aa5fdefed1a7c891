// Stand-in for UnityGameFramework's UI: OpenUIForm loads a form layout, puts it under
// <UI root>/<group>/<asset name>, calls OnInit once per instance and OnOpen on every open, then
// raises OpenUIFormSuccessEventArgs at once; CloseUIForm calls OnClose, hides the form and keeps
// it for the next open of the same asset.
using System.Collections.Generic;
using System.IO;
using GameFramework.Event;
using UnityEngine;

namespace GameFramework.UI
{
    public interface IUIGroup
    {
        string Name { get; }
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract class UIFormLogic : MonoBehaviour
    {
        public UIForm UIForm => GetComponent<UIForm>();

        protected internal virtual void OnInit(object userData)
        {
        }

        protected internal virtual void OnOpen(object userData)
        {
        }

        protected internal virtual void OnClose(bool isShutdown, object userData)
        {
        }
    }

    public sealed class UIForm : MonoBehaviour
    {
        public int SerialId { get; internal set; }

        public string UIFormAssetName { get; internal set; }

        public UIFormLogic Logic => GetComponent<UIFormLogic>();

        internal bool IsOpen { get; set; }
    }

    public sealed class OpenUIFormSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormSuccessEventArgs).GetHashCode();

        public override int Id => EventId;

        public UIForm UIForm { get; internal set; }

        public object UserData { get; internal set; }
    }

    public sealed class OpenUIFormFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormFailureEventArgs).GetHashCode();

        public override int Id => EventId;

        public int SerialId { get; internal set; }

        public string UIFormAssetName { get; internal set; }

        public string ErrorMessage { get; internal set; }
    }

    public sealed class UIComponent : GameFrameworkComponent
    {
        private sealed class UIGroup : GameFramework.UI.IUIGroup
        {
            public string Name { get; set; }
            public Transform Root { get; set; }
        }

        private readonly List<UIGroup> groups = new List<UIGroup>();
        private readonly List<UIForm> forms = new List<UIForm>();
        private int serial;

        public Camera UICamera { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            UICamera = gameObject.GetOrAddComponent<Camera>();
        }

        /// <summary>Adds a group; groups added later are drawn in front of earlier ones.</summary>
        public bool AddUIGroup(string uiGroupName)
        {
            if (groups.Exists(g => g.Name == uiGroupName)) return false;
            GameObject root = new GameObject(uiGroupName);
            root.transform.SetParent(transform, false);
            groups.Add(new UIGroup { Name = uiGroupName, Root = root.transform });
            return true;
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, null);
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, object userData)
        {
            int serialId = ++serial;
            // A group that does not exist yet is created here; the framework's OpenUIForm throws
            // when the group is unknown.
            AddUIGroup(uiGroupName);
            UIForm form = forms.Find(f => f && !f.IsOpen && f.UIFormAssetName == uiFormAssetName);
            bool isNew = form == null;
            if (isNew)
            {
                string path = Path.Combine(Application.ProjectRoot, uiFormAssetName);
                if (!File.Exists(path))
                {
                    GameEntry.GetComponent<EventComponent>().FireNow(this, new OpenUIFormFailureEventArgs
                    {
                        SerialId = serialId, UIFormAssetName = uiFormAssetName, ErrorMessage = "no layout " + uiFormAssetName
                    });
                    return serialId;
                }
                GameObject root = Layout.Load(path);
                root.name = Path.GetFileNameWithoutExtension(uiFormAssetName);
                form = root.AddComponent<UIForm>();
                form.UIFormAssetName = uiFormAssetName;
                forms.Add(form);
            }
            form.SerialId = serialId;
            form.transform.SetParent(groups.Find(g => g.Name == uiGroupName).Root, false);
            form.transform.SetAsLastSibling();
            form.gameObject.SetActive(true);
            form.IsOpen = true;
            if (isNew) form.Logic.OnInit(userData);
            form.Logic.OnOpen(userData);
            // Handlers run before OpenUIForm returns; the framework's component raises this event
            // with Fire, so its handlers run on a later frame.
            GameEntry.GetComponent<EventComponent>().FireNow(this, new OpenUIFormSuccessEventArgs { UIForm = form, UserData = userData });
            return serialId;
        }

        public void CloseUIForm(UIFormLogic uiFormLogic)
        {
            CloseUIForm(uiFormLogic.UIForm);
        }

        public void CloseUIForm(UIForm uiForm)
        {
            if (uiForm == null || !uiForm.IsOpen) return;
            uiForm.IsOpen = false;
            uiForm.Logic.OnClose(false, null);
            uiForm.gameObject.SetActive(false);
        }
    }
}
