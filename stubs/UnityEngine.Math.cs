// Stand-in for Unity's math types (UnityEngine: Vector2/3/4, Quaternion, Mathf, Random).
using System;

namespace UnityEngine;

public struct Vector2(float x, float y) {
	public float x = x, y = y;
	public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Vector3(float x, float y, float z) {
	public float x = x, y = y, z = z;
	public static Vector3 zero => new(0, 0, 0);
	public static Vector3 one => new(1, 1, 1);
	public static Vector3 up => new(0, 1, 0);
	public static Vector3 forward => new(0, 0, 1);
	public static Vector3 right => new(1, 0, 0);
	public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
	public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	/// <summary>
	/// Equals uses the same 1e-5 tolerance as ==, while Unity's Vector3.Equals compares the
	/// components exactly.
	/// </summary>
	public override bool Equals(object o) => o is Vector3 v && this == v;
	public override int GetHashCode() => HashCode.Combine(x, y, z);
	public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Vector4(float x, float y, float z, float w) {
	public float x = x, y = y, z = z, w = w;
	public override string ToString() => $"({x:F2}, {y:F2}, {z:F2}, {w:F2})";
}

public struct Quaternion(float x, float y, float z, float w) {
	public float x = x, y = y, z = z, w = w;
	public static Quaternion identity => new(0, 0, 0, 1);
	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		axis = axis.normalized;
		float h = angle * Mathf.Deg2Rad / 2, s = MathF.Sin(h);
		return new(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h));
	}
	// Unity's order: around z, then x, then y.
	public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
	public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);
	/// <summary>
	/// A zero direction silently gives identity here, while Unity also logs that the viewing vector
	/// is zero.
	/// </summary>
	public static Quaternion LookRotation(Vector3 forward) {
		forward = forward.normalized;
		return Euler(-MathF.Asin(Mathf.Clamp(forward.y, -1, 1)) * Mathf.Rad2Deg, MathF.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0);
	}
	public Vector3 eulerAngles {
		get {
			Vector3 f = this * Vector3.forward, u = this * Vector3.up, r = this * Vector3.right;
			return new(Degrees(MathF.Asin(Mathf.Clamp(-f.y, -1, 1))), Degrees(MathF.Atan2(f.x, f.z)), Degrees(MathF.Atan2(r.y, u.y)));
		}
	}
	static float Degrees(float radians) {
		// Angles are rounded to three decimals here before wrapping into [0, 360), while Unity's
		// eulerAngles are not rounded.
		float a = MathF.Round(radians * Mathf.Rad2Deg, 3) % 360;
		return a < 0 ? a + 360 : a;
	}
	public static Quaternion operator *(Quaternion a, Quaternion b) => new(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
		a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		Vector3 u = new(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2;
		return v + t * q.w + Vector3.Cross(u, t);
	}
	public override string ToString() => eulerAngles.ToString();
}

public static class Mathf {
	public const float Deg2Rad = MathF.PI / 180f, Rad2Deg = 180f / MathF.PI;
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
	public static float Sqrt(float f) => MathF.Sqrt(f);
	public static float Repeat(float t, float length) => Clamp(t - MathF.Floor(t / length) * length, 0, length);
	public static float PingPong(float t, float length) => length - MathF.Abs(Repeat(t, length * 2) - length);
}

public static class Random {
	static readonly System.Random random = new();
	public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
}
