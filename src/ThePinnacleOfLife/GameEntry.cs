/*
 * Static access point to the framework's built-in components and the game's own components, all
 * filled from UnityGameFramework.Runtime.GameEntry when this MonoBehaviour starts. Start looks up
 * the built-ins first, then the custom components. It then begins the SDK login without waiting
 * for it and keeps this object across scene loads. Every property stays null until Start has run,
 * so code that reads them earlier gets null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEngine.SceneManagement;
using UnityGameFramework.Runtime;
using CatsAndDogs;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// 游戏入口。
    /// </summary>
    public class GameEntry : MonoBehaviour
    {
        /// <summary>
        /// Set only in InitBuiltinComponents; null before Start runs.
        /// </summary>
        public static BaseComponent Base { get; private set; }

        public static ConfigComponent Config { get; private set; }

        public static DataNodeComponent DataNode { get; private set; }

        public static DataTableComponent DataTable { get; private set; }

        public static DebuggerComponent Debugger { get; private set; }

        public static DownloadComponent Download { get; private set; }

        public static EntityComponent Entity { get; private set; }

        public static EventComponent Event { get; private set; }

        public static FileSystemComponent FileSystem { get; private set; }

        public static FsmComponent Fsm { get; private set; }

        public static LocalizationComponent Localization { get; private set; }

        public static NetworkComponent Network { get; private set; }

        public static ObjectPoolComponent ObjectPool { get; private set; }

        public static ProcedureComponent Procedure { get; private set; }

        public static ResourceComponent Resource { get; private set; }

        public static SceneComponent Scene { get; private set; }

        public static SettingComponent Setting { get; private set; }

        public static SoundComponent Sound { get; private set; }

        public static UIComponent UI { get; private set; }

        public static WebRequestComponent WebRequest { get; private set; }

        /// <summary>
        /// Fills every built-in property through the framework's lookup; called once, from Start.
        /// </summary>
        private static void InitBuiltinComponents()
        {
            Base = UnityGameFramework.Runtime.GameEntry.GetComponent<BaseComponent>();
            Config = UnityGameFramework.Runtime.GameEntry.GetComponent<ConfigComponent>();
            DataNode = UnityGameFramework.Runtime.GameEntry.GetComponent<DataNodeComponent>();
            DataTable = UnityGameFramework.Runtime.GameEntry.GetComponent<DataTableComponent>();
            Debugger = UnityGameFramework.Runtime.GameEntry.GetComponent<DebuggerComponent>();
            Download = UnityGameFramework.Runtime.GameEntry.GetComponent<DownloadComponent>();
            Entity = UnityGameFramework.Runtime.GameEntry.GetComponent<EntityComponent>();
            Event = UnityGameFramework.Runtime.GameEntry.GetComponent<EventComponent>();
            FileSystem = UnityGameFramework.Runtime.GameEntry.GetComponent<FileSystemComponent>();
            Fsm = UnityGameFramework.Runtime.GameEntry.GetComponent<FsmComponent>();
            Localization = UnityGameFramework.Runtime.GameEntry.GetComponent<LocalizationComponent>();
            Network = UnityGameFramework.Runtime.GameEntry.GetComponent<NetworkComponent>();
            ObjectPool = UnityGameFramework.Runtime.GameEntry.GetComponent<ObjectPoolComponent>();
            Procedure = UnityGameFramework.Runtime.GameEntry.GetComponent<ProcedureComponent>();
            Resource = UnityGameFramework.Runtime.GameEntry.GetComponent<ResourceComponent>();
            Scene = UnityGameFramework.Runtime.GameEntry.GetComponent<SceneComponent>();
            Setting = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>();
            Sound = UnityGameFramework.Runtime.GameEntry.GetComponent<SoundComponent>();
            UI = UnityGameFramework.Runtime.GameEntry.GetComponent<UIComponent>();
            WebRequest = UnityGameFramework.Runtime.GameEntry.GetComponent<WebRequestComponent>();
        }
        private void Start()
        {
            // Built-in components are resolved before custom ones, and both before the login, so
            // anything the login starts can already read these properties.
            InitBuiltinComponents();
            InitCustomComponents();

            //游戏开始登陆TapTap账号
            TapTapLogin();

            // Runs as soon as the login method reaches its first await, because an async void call
            // returns control to Start at that point.
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// 游戏开始登陆TapTap账号
        /// </summary>
        private async void TapTapLogin()
        {
            //登陆TapTap账号
            SDKManager.Instance.TapTapInit();
            // Start does not wait for this await, and as an async void method it gives Start no
            // way to observe its exceptions.
            await SDKManager.Instance.TapTapLogin();
        }

        /// <summary>
        /// Game-specific components, filled by InitCustomComponents after the built-ins.
        /// </summary>
        public static PlayerAccountComponent PlayerAccount { get; private set; }

        public static GameConfigComponent GameConfig { get; private set; }

        public static TipsWindowComponent TipsWindow { get; private set; }

        public static GuidanceComponent Guidance { get; private set; }

        /// <summary>
        /// Same lookup as the built-ins, for the game's own components; also called only from
        /// Start.
        /// </summary>
        private static void InitCustomComponents()
        {
            PlayerAccount = UnityGameFramework.Runtime.GameEntry.GetComponent<PlayerAccountComponent>();
            GameConfig = UnityGameFramework.Runtime.GameEntry.GetComponent<GameConfigComponent>();
            TipsWindow = UnityGameFramework.Runtime.GameEntry.GetComponent<TipsWindowComponent>();
            Guidance = UnityGameFramework.Runtime.GameEntry.GetComponent<GuidanceComponent>();
                
        }

        private static void InitCustomDebuggers()
        {
        }
    }
}
