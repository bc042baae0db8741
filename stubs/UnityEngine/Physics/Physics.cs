// Part of the plain stand-in for the Unity engine (Unity is not on these machines).
namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }
}
