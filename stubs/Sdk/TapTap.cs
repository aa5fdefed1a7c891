// Stand-in for the TapTap sign-in: Init takes no credentials, Login completes with a user made on
// this machine. No TapTap service is reached.
using System;
using System.Threading.Tasks;

namespace TapTap.Login
{
    public sealed class TapUser
    {
        public string ObjectId { get; internal set; }

        public string Nickname { get; internal set; }
    }

    public static class TapLogin
    {
        public static bool Initialized { get; private set; }

        public static void Init()
        {
            Initialized = true;
        }

        public static Task<TapUser> Login()
        {
            if (!Initialized) throw new InvalidOperationException("TapLogin.Init was not called");
            return Task.FromResult(new TapUser { ObjectId = Environment.MachineName + "-" + Environment.UserName, Nickname = Environment.UserName });
        }
    }
}
