// A stand-in for the Unity engine: the UI widgets as plain holders of their values.
namespace UnityEngine.UI
{
    public class Text
    {
        public string text;
    }

    public class InputField
    {
        public string text;
        public bool interactable;
    }
}
