// Stand-in for the Android side of the device (AndroidJavaClass / AndroidJavaObject): the activity shows dialogs
// and toasts by printing them; billing always answers unpaid.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string method, params object[] args) { Call<object>(method, args); }
        public T Call<T>(string method, params object[] args)
        {
            object result = null;
            switch (method)
            {
                case "showAlertDialog":
                    Runtime.Print("[dialog] " + args[0] + ": " + args[1] + "  [" + string.Join("|", args.Skip(2).Where(a => !string.IsNullOrEmpty(a as string))) + "]");
                    break;
                case "showToast":
                    Runtime.Print("[toast] " + args[0]);
                    break;
                case "BuyItem":
                    Runtime.Print("[billing] " + args[0] + ": not paid");
                    result = false;
                    break;
                default:
                    Runtime.Print("[android] " + method + "(" + string.Join(", ", args) + ")");
                    break;
            }
            return result == null ? default(T) : (T)result;
        }
        /// <summary>
        /// Unlike Unity, which reads the Java static field, this returns a new object named after
        /// the field, or the default for any other type.
        /// </summary>
        public T GetStatic<T>(string field)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(field);
            return default(T);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
