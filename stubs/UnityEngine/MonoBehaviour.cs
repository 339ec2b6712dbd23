// A stand-in for the Unity engine: the behaviour base class and the small engine services the
// scripts call. A renderer, physics and asset unloading are not rebuilt.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        /// <summary>
        /// Calls the named method of this object, private ones too, after that many seconds.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Task.Delay(TimeSpan.FromSeconds(time)).ContinueWith(_ => method.Invoke(this, null));
        }
    }

    public class GameObject
    {
        public void SetActive(bool value) { }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Mathf
    {
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }

    public static class Physics
    {
        public static bool autoSimulation = true;
    }

    public static class Physics2D
    {
        public static bool autoSimulation = true;
    }

    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public class TextAsset { }
}
