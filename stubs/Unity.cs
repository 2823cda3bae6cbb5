// Stand-in for UnityEngine: the vectors, colours, maths, random numbers, keyboard and component base that
// the plug-in and the other stand-ins call.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public struct Vector2
{
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => default;
	public float this[int axis] { get => axis == 0 ? x : y; set { if (axis == 0) x = value; else y = value; } }
	public float magnitude => Mathf.Sqrt(x * x + y * y);
	public Vector2 normalized => magnitude > 1E-05f ? this / magnitude : zero;
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
	public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
	public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
	public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
	public static Vector2 operator *(float d, Vector2 a) => a * d;
	public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
	public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
	public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
	public override string ToString() => $"({x:F1}, {y:F1})";
}

public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	// Turns a toward b through the angle between them, its length lerped on the way.
	public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
	{
		// Works only in the xy plane and always returns z as 0, unlike Unity, whose Slerp turns
		// through the full 3D angle between the vectors.
		double from = Math.Atan2(a.y, a.x), angle = from + Math.IEEERemainder(Math.Atan2(b.y, b.x) - from, 2 * Math.PI) * Mathf.Clamp01(t);
		float length = Mathf.Lerp(((Vector2)a).magnitude, ((Vector2)b).magnitude, t);
		return new((float)Math.Cos(angle) * length, (float)Math.Sin(angle) * length, 0f);
	}
}

public struct Color
{
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color Lerp(Color x, Color y, float t)
	{
		t = Mathf.Clamp01(t);
		return new(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
	}
	/// <summary>
	/// Compares the four channels exactly, unlike Unity, whose Color equality allows a tiny
	/// difference between the channels.
	/// </summary>
	public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
	public static bool operator !=(Color x, Color y) => !(x == y);
	public override bool Equals(object obj) => obj is Color c && c == this;
	public override int GetHashCode() => (r, g, b, a).GetHashCode();
}

public static class Mathf
{
	public const float PI = (float)Math.PI;
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float InverseLerp(float a, float b, float value) => a == b ? 0f : Clamp01((value - a) / (b - a));
	public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
	public static float Clamp01(float value) => Clamp(value, 0f, 1f);
	public static float Pow(float f, float p) => (float)Math.Pow(f, p);
	public static float Sqrt(float f) => (float)Math.Sqrt(f);
	public static float Sin(float f) => (float)Math.Sin(f);
	public static float Cos(float f) => (float)Math.Cos(f);
	public static float Abs(float f) => Math.Abs(f);
	public static float Sign(float f) => f >= 0f ? 1f : -1f;
	public static float Floor(float f) => (float)Math.Floor(f);
	public static int FloorToInt(float f) => (int)Math.Floor(f);
	public static int Max(int a, int b) => Math.Max(a, b);
}

// A xorshift128 generator; its State is a plain value, so saving and restoring it replays a sequence.
public static class Random
{
	public struct State { internal uint s0, s1, s2, s3; }
	public static State state = Seeded(Environment.TickCount);

	static State Seeded(int seed)
	{
		State s = default;
		s.s0 = (uint)seed;
		s.s1 = s.s0 * 1812433253u + 1u;
		s.s2 = s.s1 * 1812433253u + 1u;
		s.s3 = s.s2 * 1812433253u + 1u;
		return s;
	}
	public static void InitState(int seed) => state = Seeded(seed);
	static uint Next()
	{
		uint t = state.s0 ^ (state.s0 << 11);
		state.s0 = state.s1;
		state.s1 = state.s2;
		state.s2 = state.s3;
		return state.s3 = state.s3 ^ (state.s3 >> 19) ^ t ^ (t >> 8);
	}
	public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
	public static float Range(float min, float max) => min + (max - min) * value;
	public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() % (uint)(max - min));
}

// The keyboard: a key counts as held while its name is in keysHeld.
public static class Input
{
	public static readonly HashSet<string> keysHeld = new();
	/// <summary>
	/// Reads only the names put in keysHeld, unlike Unity, which reads the real keyboard.
	/// </summary>
	public static bool GetKey(string name) => keysHeld.Contains(name);
}

/// <summary>
/// An empty class here, unlike Unity, where a MonoBehaviour is an engine component with its own
/// lifecycle calls.
/// </summary>
public class MonoBehaviour { }
