// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
namespace UnityEngine.UI
{
    /// <summary>A label. The text keeps its rich-text tags (e.g. size=32, color=#40a0ff) as written.</summary>
    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
