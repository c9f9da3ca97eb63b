// Stand-in for the Unity engine: Camera (a plain pinhole projection on a 1080 x 1920 screen) and
// RectTransformUtility.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        // The first enabled Camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.objects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (Component c in go.components)
                    {
                        Camera cam = c as Camera;
                        if (cam != null && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }

        private float Focal { get { return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

        // Pixels from the bottom left; z is the depth along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Math.Abs(l.z) < 1E-06f ? 1E-06f : l.z;
            float f = Focal;
            return new Vector3(Screen.width * 0.5f + l.x * f / z, Screen.height * 0.5f + l.y * f / z, l.z);
        }

        internal void ScreenRay(Vector2 point, out Vector3 origin, out Vector3 direction)
        {
            float f = Focal;
            origin = transform.position;
            direction = transform.rotation * new Vector3((point.x - Screen.width * 0.5f) / f, (point.y - Screen.height * 0.5f) / f, 1f);
        }
    }

    public static class RectTransformUtility
    {
        // Where the ray through the screen point meets the rect's plane. Without a camera the ray starts at
        // (x, y, -100) going forward, so a rect at z 0 gets the screen point itself.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
            Vector3 direction = Vector3.forward;
            if (cam != null) cam.ScreenRay(screenPoint, out origin, out direction);
            worldPoint = Vector3.zero;
            Vector3 normal = rect.rotation * Vector3.back;
            float denominator = Vector3.Dot(direction, normal);
            if (Math.Abs(denominator) < 1E-06f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / denominator;
            if (t < 0f) return false;
            worldPoint = origin + direction * t;
            return true;
        }
    }
}
