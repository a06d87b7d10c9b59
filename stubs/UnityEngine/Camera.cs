// Stand-in for the Unity engine's Camera: an orthographic camera that maps screen points to the
// world along its own axes (no rendering).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        float Half { get { return Screen.height / 2f; } }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            Transform t = transform;
            Vector3 offset = t.right * ((screen.x - Screen.width / 2f) / Half * orthographicSize)
                + t.up * ((screen.y - Half) / Half * orthographicSize);
            return new Ray(t.position + offset, t.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Transform t = transform;
            Vector3 d = world - t.position;
            return new Vector3(Screen.width / 2f + Vector3.Dot(d, t.right) / orthographicSize * Half,
                Half + Vector3.Dot(d, t.up) / orthographicSize * Half, Vector3.Dot(d, t.forward));
        }
    }
}
