/*
 * Drives the game without a player window. BuildScene puts the framework and game components on
 * one inactive object, sets the procedures, sound groups and UI groups, then activates it, and the
 * constructor runs three frames. Execute splits each command line and passes it to Click, Type,
 * Wait or Show. Each of these finds its object by a slash path from the UI root through Find.
 * Click and Type run one frame after acting, so a following show prints the result. Errors and
 * screens go to the one output writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace ThePinnacleOfLife.Host
{
    /// <summary>
    /// Defaults: no server URL, a data folder under the temp path, no seed and GM off.
    /// </summary>
    public sealed class HostOptions
    {
        public string Server = "";
        public string DataDir = Path.Combine(Path.GetTempPath(), "ThePinnacleOfLife");
        /// <summary>
        /// Only when this has a value is UnityEngine.Random seeded, so results that depend on it
        /// repeat from run to run.
        /// </summary>
        public int? Seed;
        public bool Gm;
    }

    /// <summary>
    /// Plays the Unity player's part: builds the scene, runs the frames, takes typed commands
    /// (click, type, wait, show) and prints the screen as text.
    /// </summary>
    public sealed class GameHost
    {
        /// <summary>
        /// Gets both the error lines and the text that Show builds.
        /// </summary>
        private readonly TextWriter output;

        public GameHost(HostOptions options, TextWriter output)
        {
            this.output = output;
            Scene = BuildScene(options);
            // Three frames pass before the constructor returns, so the first command acts on the
            // scene as it stands after them.
            for (int i = 0; i < 3; i++) RunFrame();
        }

        /// <summary>The scene object; its transform is the UI root.</summary>
        public GameObject Scene { get; }

        /// <summary>
        /// The scene that Unity would load: one object with the game entry, the framework
        /// components, the game's components and the ranking client, built inactive, then activated.
        /// </summary>
        public static GameObject BuildScene(HostOptions options)
        {
            // The data path and seed are set before any component is added or the object is
            // activated.
            Player.Reset();
            Application.persistentDataPath = options.DataDir;
            if (options.Seed.HasValue) UnityEngine.Random.InitState(options.Seed.Value);
            GameObject scene = new GameObject("UI");
            // The object stays inactive while every component is added and set up; it is activated
            // only at the end, once procedures, sound groups and UI groups are in place.
            scene.SetActive(false);
            scene.AddComponent<GameEntry>();
            foreach (Type type in new[]
            {
                typeof(BaseComponent), typeof(ConfigComponent), typeof(DataNodeComponent), typeof(DataTableComponent),
                typeof(DebuggerComponent), typeof(DownloadComponent), typeof(EntityComponent), typeof(EventComponent),
                typeof(FileSystemComponent), typeof(FsmComponent), typeof(LocalizationComponent), typeof(NetworkComponent),
                typeof(ObjectPoolComponent), typeof(ProcedureComponent), typeof(ResourceComponent), typeof(SceneComponent),
                typeof(SettingComponent), typeof(SoundComponent), typeof(UIComponent), typeof(WebRequestComponent),
                typeof(GameConfigComponent), typeof(TipsWindowComponent), typeof(GuidanceComponent),
            })
                scene.AddComponent(type);
            scene.AddComponent<PlayerAccountComponent>().ShowGM = options.Gm;
            scene.AddComponent<LFServerComponent>().ServerUrl = options.Server;
            ProcedureComponent procedure = scene.GetComponent<ProcedureComponent>();
            // Only these two procedures are registered, and the launch procedure is the entry.
            procedure.AvailableProcedureTypeNames = new[] { typeof(ProcedureLaunch).FullName, typeof(ProcedureMainGame).FullName };
            procedure.EntranceProcedureTypeName = typeof(ProcedureLaunch).FullName;
            SoundComponent sound = scene.GetComponent<SoundComponent>();
            sound.AddSoundGroup("Music");
            sound.AddSoundGroup("UISound");
            UIComponent ui = scene.GetComponent<UIComponent>();
            // Show treats each child of the root as a group and each child of a group as a form.
            foreach (string group in new[] { "MainGame", "Settlement", "Login", "Guide", "TipsWindow" })
                ui.AddUIGroup(group);
            scene.SetActive(true);
            return scene;
        }

        public void RunFrame()
        {
            Player.Frame();
            Player.AwaitRequests();
        }

        /// <summary>Runs one command line; an unknown command or a missing object prints an error.</summary>
        public void Execute(string line)
        {
            // The line splits once, at the first space. For example, "type Login/Name Bob Smith"
            // becomes "type" plus "Login/Name Bob Smith". Type then splits that at its first space
            // into the path "Login/Name" and the text "Bob Smith", so a path cannot hold a space
            // but the text can.
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                // A blank or all-space line does nothing.
                case "":
                    return;
                case "click":
                    Click(rest);
                    return;
                case "type":
                    int space = rest.IndexOf(' ');
                    Type(space < 0 ? rest : rest.Substring(0, space), space < 0 ? "" : rest.Substring(space + 1));
                    return;
                case "wait":
                    // The invariant culture means "0.5" is read with a dot in every locale.
                    Wait(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                    return;
                case "show":
                    output.Write(Show());
                    return;
                default:
                    output.WriteLine("error: unknown command " + words[0]);
                    return;
            }
        }

        /// <summary>
        /// Runs frames until the summed Time.deltaTime reaches the given seconds. With deltaTime
        /// 0.02, "wait 0.05" runs at t = 0, 0.02 and 0.04, so three frames. Zero or a negative
        /// value runs none.
        /// </summary>
        public void Wait(float seconds)
        {
            for (float t = 0; t < seconds; t += Time.deltaTime) RunFrame();
        }

        /// <summary>The object at a path from the UI root; a segment #N is the Nth child.</summary>
        public GameObject Find(string path)
        {
            // Each segment steps one level down. "#2" takes the child at index 2, or null if it is
            // out of range. Any other segment, including "#x", is looked up by child name.
            Transform current = Scene.transform;
            foreach (string part in path.Split('/'))
            {
                if (part.StartsWith("#") && int.TryParse(part.Substring(1), out int index))
                    current = index < current.childCount ? current.GetChild(index) : null;
                else
                    current = current.Find(part);
                if (current == null) return null;
            }
            return current.gameObject;
        }

        /// <summary>
        /// Both a missing object and an inactive one print an error and give null, so callers only
        /// need the null check.
        /// </summary>
        private GameObject FindActive(string path)
        {
            GameObject target = Find(path);
            if (target == null || !target.activeInHierarchy)
            {
                output.WriteLine("error: no active object " + path);
                return null;
            }
            return target;
        }

        /// <summary>
        /// A pointer click at the object, as the input module sends it: to the front-most hit that
        /// is the object (or its parent or child) or a panel covering it.
        /// </summary>
        public void Click(string path)
        {
            GameObject target = FindActive(path);
            if (target == null) return;
            // The pointer sits at the target's transform position.
            PointerEventData data = new PointerEventData(EventSystem.current) { position = target.transform.position };
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, results);
            GameObject hit = target;
            // The results are taken in order, and the first one that is the target, an ancestor or
            // descendant of it, or has a non-zero sizeDelta becomes the hit. If none qualifies,
            // the target itself is hit.
            foreach (RaycastResult result in results)
            {
                Transform t = result.gameObject.transform;
                Vector2 size = ((RectTransform)t).sizeDelta;
                if (target.transform.IsChildOf(t) || t.IsChildOf(target.transform) || size.x > 0 || size.y > 0)
                {
                    hit = result.gameObject;
                    break;
                }
            }
            data.pointerCurrentRaycast = new RaycastResult { gameObject = hit };
            // Down, up and click each go to the nearest handler found upward from the hit, or to
            // the hit itself when none handles that event.
            ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerDownHandler>(hit) ?? hit, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerUpHandler>(hit) ?? hit, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit) ?? hit, data, ExecuteEvents.pointerClickHandler);
            RunFrame();
        }

        /// <summary>Sets the InputField's text and ends the edit.</summary>
        public void Type(string path, string text)
        {
            GameObject target = FindActive(path);
            InputField field = target != null ? target.GetComponent<InputField>() : null;
            if (field == null)
            {
                if (target != null) output.WriteLine("error: no input field at " + path);
                return;
            }
            // Setting the text and then raising onEndEdit with the same text makes listeners see
            // the edit as finished.
            field.text = text;
            field.onEndEdit.Invoke(text);
            RunFrame();
        }

        /// <summary>Each open form's active Texts and InputFields, one `PATH: text` a line.</summary>
        public string Show()
        {
            // Only forms that are active in the hierarchy are printed, each path starting
            // "group/form".
            StringBuilder screen = new StringBuilder();
            foreach (Transform group in Scene.transform)
                foreach (Transform form in group)
                    if (form.gameObject.activeInHierarchy)
                        Print(form, group.name + "/" + form.name, screen);
            return screen.ToString();
        }

        /// <summary>
        /// Text content has its newlines escaped as \n, so each entry stays on one line. InputField
        /// text is written as it is.
        /// </summary>
        private static void Print(Transform node, string path, StringBuilder screen)
        {
            Text text = node.GetComponent<Text>();
            InputField field = node.GetComponent<InputField>();
            if (text != null) screen.Append(path).Append(": ").AppendLine(text.text.Replace("\n", "\\n"));
            if (field != null) screen.Append(path).Append(": ").AppendLine(field.text);
            foreach (Transform child in node)
            {
                // The node is already active in the hierarchy, so checking activeSelf is enough
                // for the child.
                if (!child.gameObject.activeSelf) continue;
                int same = 0;
                // Siblings that share a name are written as #index so that Find can reach them.
                // For example, two "Item" children at indices 3 and 4 print as .../#3 and .../#4.
                foreach (Transform sibling in node) if (sibling.name == child.name) same++;
                Print(child, path + "/" + (same > 1 ? "#" + child.GetSiblingIndex() : child.name), screen);
            }
        }
    }
}
