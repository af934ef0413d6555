// Stand-in for the Unity engine's platform services, host side (UnityEngine.EngineHost): what
// Handheld.Vibrate and the social sign-in record, and the switch a test turns for sign-in.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Handheld.Vibrate calls since the last Reset.</summary>
        public static int VibrateCount { get; internal set; }

        /// <summary>What Social.localUser.Authenticate answers (false until a test says so).</summary>
        public static bool SocialSignInSucceeds { get; set; }

        /// <summary>Achievement ids passed to Social.ReportProgress, in order.</summary>
        public static List<string> ReportedAchievements { get; } = new List<string>();

        private static readonly bool platformResetHooked = HookPlatformReset();

        private static bool HookPlatformReset()
        {
            ResetHooks += () =>
            {
                VibrateCount = 0;
                SocialSignInSucceeds = false;
                ReportedAchievements.Clear();
                Social.ResetLocalUser();
                AppStore.ClearPayments();
            };
            return true;
        }
    }
}
