// Stand-in for the Unity engine's platform services (UnityEngine.Social, UnityEngine.SocialPlatforms,
// UnityEngine.SocialPlatforms.GameCenter, Handheld, the Android host's AndroidJavaClass /
// AndroidJavaObject / AndroidJavaProxy) and for the iPhone app store (UnityEngine.AppStore).
// No device, no store: sign-in answers what the host says, nothing is ever paid unless a test pays.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>The Game Center platform; nothing in it is called, there is no Game Center here.</summary>
    public class GameCenterPlatform
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            /// <summary>The platform's player id once signed in; "0" before.</summary>
            public string id { get { return authenticated ? "local_player" : "0"; } }

            /// <summary>Answers at once with EngineHost.SocialSignInSucceeds.</summary>
            public void Authenticate(Action<bool> callback)
            {
                authenticated = EngineHost.SocialSignInSucceeds;
                if (callback != null) callback(authenticated);
            }
        }

        private static LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>Records the achievement id in EngineHost.ReportedAchievements and answers true.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            EngineHost.ReportedAchievements.Add(achievementID);
            if (callback != null) callback(true);
        }

        internal static void ResetLocalUser()
        {
            user = new LocalUser();
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            EngineHost.VibrateCount++;
        }
    }

    /// <summary>
    /// The iPhone app store: a purchase is refused ("unpaid") unless a test paid the next one
    /// with PayNext.
    /// </summary>
    public static class AppStore
    {
        private static readonly Queue<string> paidReceipts = new Queue<string>();

        public static void PayNext(string receipt)
        {
            paidReceipts.Enqueue(receipt);
        }

        public static void Purchase(string productId, Action<string> onPaid, Action<string> onFailed)
        {
            if (paidReceipts.Count > 0)
            {
                string receipt = paidReceipts.Dequeue();
                if (onPaid != null) onPaid(receipt);
            }
            else
            {
                if (onFailed != null) onFailed("unpaid");
            }
        }

        internal static void ClearPayments()
        {
            paidReceipts.Clear();
        }
    }

    /// <summary>
    /// A Java object of the Android host. No function does anything and every answer is empty
    /// (false, 0, null; an object-typed answer is another such object), except two: the
    /// UnityPlayer class's static "currentActivity" is the game's activity, and the activity's
    /// "PurchaseItem" is billing, which answers unpaid by sending "PurchaseFailed" to the object
    /// of the SDK manager (the component named OneSDKManager) as the host sends its callbacks.
    /// </summary>
    public class AndroidJavaObject
    {
        private const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
        private const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";
        private const string SdkManagerComponent = "OneSDKManager";

        private readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            if (className == ActivityClass && methodName == "PurchaseItem")
            {
                SendToSdkManager("PurchaseFailed", "unpaid");
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>();
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == UnityPlayerClass && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(ActivityClass);
            }
            return Answer<T>();
        }

        private static T Answer<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject("java.lang.Object");
            }
            return default(T);
        }

        private static void SendToSdkManager(string methodName, string message)
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.GetType().Name == SdkManagerComponent)
                {
                    behaviour.gameObject.SendMessage(methodName, message);
                    return;
                }
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>A C# object the Java side could call back; nothing on this host calls it.</summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }
}
