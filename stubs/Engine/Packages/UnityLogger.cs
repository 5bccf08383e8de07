// Stand-in for Nakama's Unity SDK logger (Nakama.UnityLogger): the client's ILogger over UnityEngine.Debug.
using UnityEngine;

namespace Nakama
{
    public class UnityLogger : ILogger
    {
        static string F(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);
        public void DebugFormat(string format, params object[] args) => Debug.Log(F(format, args));
        public void InfoFormat(string format, params object[] args) => Debug.Log(F(format, args));
        public void WarnFormat(string format, params object[] args) => Debug.LogWarning(F(format, args));
        public void ErrorFormat(string format, params object[] args) => Debug.LogError(F(format, args));
    }
}
