// Stand-in for the Unity engine (a host, not rebuilt): objects and components without a scene, the
// vector and rotation math, and a seeded random source.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Object {
    public string name { get; set; }

    /// <summary>False for null, as Unity's check for a missing object.</summary>
    public static implicit operator bool(Object obj) => obj is not null;
  }

  public sealed class GameObject : Object {
    private readonly List<Component> _components = new();

    public GameObject(string name) {
      this.name = name;
    }

    public T AddComponent<T>() where T : Component, new() {
      var component = new T { gameObject = this, name = name };
      _components.Add(component);
      return component;
    }

    public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
  }

  public class MonoBehaviour : Component {
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 up => new(0f, 1f, 0f);
    public static Vector3 forward => new(0f, 0f, 1f);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
  }

  public struct Quaternion {
    public float x, y, z, w;

    /// <summary>Rotation by angle degrees around axis.</summary>
    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      var half = angle * (float)Math.PI / 360f;
      var scale = (float)Math.Sin(half) / axis.magnitude;
      return new Quaternion { x = axis.x * scale, y = axis.y * scale, z = axis.z * scale, w = (float)Math.Cos(half) };
    }

    /// <summary>Rotates point: p + 2w(u × p) + 2u × (u × p), with u the vector part.</summary>
    public static Vector3 operator *(Quaternion rotation, Vector3 point) {
      var u = new Vector3(rotation.x, rotation.y, rotation.z);
      var t = Cross(u, point) * 2f;
      return point + t * rotation.w + Cross(u, t);
    }

    private static Vector3 Cross(Vector3 a, Vector3 b) =>
      new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
  }

  public static class Mathf {
    public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
    public static float Min(float a, float b) => Math.Min(a, b);
  }

  public static class Random {
    private static readonly System.Random _random = new();

    /// <summary>A float from min up to max.</summary>
    public static float Range(float minInclusive, float maxInclusive) {
      return minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);
    }
  }
}

namespace UnityEngine.Networking {
  public static class NetworkServer {
    /// <summary>True on the host, which the game sets when it starts a server.</summary>
    public static bool active { get; set; }
  }
}
