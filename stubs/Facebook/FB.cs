// Stand-in for the Facebook SDK for Unity (Facebook.Unity): no network; prints a line for each call
// and keeps the calls in FB.Calls.
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static readonly List<string> Calls = new List<string>();
        public static bool IsInitialized { get; private set; }

        static void Keep(string call)
        {
            Calls.Add(call);
            System.Console.WriteLine("FB." + call);
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Keep("Init");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { Keep("ActivateApp"); }

        /// <summary>
        /// valueToSum is ignored here, whereas the SDK logs it with the event.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Keep("LogAppEvent " + logEvent + (parameters == null ? "" : " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value))));
        }
    }

    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
    }

    public static class AppEventParameterName
    {
        public const string Level = "fb_level";
    }
}
