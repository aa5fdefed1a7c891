using System.Threading.Tasks;
using TapTap.Login;

namespace CatsAndDogs
{
    /// <summary>
    /// The TapTap sign-in: init once, then log in; the user is kept.
    /// </summary>
    public class SDKManager
    {
        public static SDKManager Instance { get; } = new SDKManager();

        public TapUser CurrentUser { get; private set; }

        public void TapTapInit()
        {
            TapLogin.Init();
        }

        public async Task TapTapLogin()
        {
            CurrentUser = await TapLogin.Login();
        }
    }
}
