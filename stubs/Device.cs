/*
 * Stand-ins for the Android device and the ad service. AndroidJavaClass/AndroidJavaObject keep
 * what they are given (static fields answer with their own names); the activity's startActivity
 * hands the intent to the host. Advertisement counts the videos shown.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;
        readonly List<string> calls = new List<string>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T Call<T>(string method, params object[] args)
        {
            Call(method, args);
            return (T)(object)this;
        }

        public void Call(string method, params object[] args)
        {
            calls.Add(method + "(" + string.Join(", ", args) + ")");
            if (method == "startActivity") Engine.Events.Add("startActivity " + args[0]);
        }

        public T GetStatic<T>(string field) =>
            (T)(typeof(T) == typeof(string) ? field : (object)new AndroidJavaObject(className + "." + field));

        public T CallStatic<T>(string method, params object[] args) =>
            (T)(object)new AndroidJavaObject(className + "." + method + "(" + string.Join(", ", args) + ")");

        public override string ToString() => className + (calls.Count > 0 ? " { " + string.Join("; ", calls) + " }" : "");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static int shown;

        public static void Show()
        {
            shown++;
            Engine.Events.Add("ad shown (" + shown + " in all)");
        }
    }
}
