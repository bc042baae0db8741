// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
namespace UnityEngine.UI
{
    /// <summary>Base of the UI pieces that are drawn.</summary>
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
