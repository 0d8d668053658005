// Stand-in for the Unity engine (UnityEngine): vectors, rays, Mathf and Random as the scripts use
// them, with Unity's tolerance on Vector3 equality.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(); }
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        /// <summary>As in Unity: equal when less than 1e-5 apart.</summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude < 1e-5f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 v && this == v;
        }

        public override int GetHashCode()
        {
            // Every vector hashes to 0 in this stub, unlike Unity, which hashes the components, so
            // all vectors share one bucket in a dictionary or set.
            return 0;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt((double)x * x + (double)y * y); }
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }
    }

    public struct Color
    {
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0f, 1f);
        }

        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>Seeds the generator, so a run can be repeated.</summary>
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>From min up to, not including, max; min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max itself never comes back here, unlike Unity, whose
            // float Range includes max.
            return min + (float)generator.NextDouble() * (max - min);
        }
    }

    /// <summary>An orthographic camera looking along +z: a screen point is the world x, y.</summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            // Takes the first camera on any active object without a tag check, unlike Unity, which
            // looks for a camera tagged MainCamera.
            get { return Object.FindObjectOfType<Camera>(); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent adds no required component, unlike Unity, which
        /// adds it too.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }

    /// <summary>Marks a method that a remote player may call.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }
}
