// Stand-in for the game's helpers: RWCustom's maths and logging, tile rectangles and terrain collision.
using RWCustom;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RWCustom
{
	public struct IntVector2
	{
		public int x, y;
		public IntVector2(int x, int y) { this.x = x; this.y = y; }
	}

	public static class Custom
	{
		// Moves val away from 0.5 toward 0 or 1; the lower pushExponent, the further.
		public static float PushFromHalf(float val, float pushExponent) =>
			0.5f + Mathf.Sign(val - 0.5f) * Mathf.Pow(Mathf.Abs(val - 0.5f) * 2f, pushExponent) * 0.5f;

		public static Color HSL2RGB(float h, float s, float l)
		{
			float q = l < 0.5f ? l * (1f + s) : l + s - l * s, p = 2f * l - q;
			return new Color(HueChannel(p, q, h + 1f / 3f), HueChannel(p, q, h), HueChannel(p, q, h - 1f / 3f));
		}
		static float HueChannel(float p, float q, float t)
		{
			t -= Mathf.Floor(t);
			return t < 1f / 6f ? p + (q - p) * 6f * t : t < 0.5f ? q : t < 2f / 3f ? p + (q - p) * (2f / 3f - t) * 6f : p;
		}

		// Degrees turn clockwise from straight up.
		public static Vector2 DegToVec(float ang) => new(Mathf.Sin(ang * Mathf.PI / 180f), Mathf.Cos(ang * Mathf.PI / 180f));
		public static float VecToDeg(Vector2 v) => (float)(System.Math.Atan2(v.x, v.y) * 180.0 / System.Math.PI);
		public static Vector2 RNV() => DegToVec(Random.value * 360f);
		public static Vector2 PerpendicularVector(Vector2 v)
		{
			v = v.normalized;
			return new Vector2(-v.y, v.x);
		}
		public static float LerpMap(float val, float fromA, float fromB, float toA, float toB) => Mathf.Lerp(toA, toB, Mathf.InverseLerp(fromA, fromB, val));
		public static Vector2 DirVec(Vector2 from, Vector2 to) => (to - from).normalized;
		public static float AimFromOneVectorToAnother(Vector2 p1, Vector2 p2) => VecToDeg(DirVec(p1, p2));
		public static int IntClamp(int val, int inclMin, int inclMax) => System.Math.Max(inclMin, System.Math.Min(inclMax, val));
		public static bool DistLess(Vector2 a, Vector2 b, float dist) => (a - b).magnitude < dist;

		// Where the move from lastPos to pos enters rect: the point as corner D, the direction into the face
		// it crossed as corner B.
		public static FloatRect RectCollision(Vector2 pos, Vector2 lastPos, FloatRect rect)
		{
			Vector2 move = pos - lastPos;
			float tx = move.x > 0f ? (rect.left - lastPos.x) / move.x : move.x < 0f ? (rect.right - lastPos.x) / move.x : float.MinValue;
			float ty = move.y > 0f ? (rect.bottom - lastPos.y) / move.y : move.y < 0f ? (rect.top - lastPos.y) / move.y : float.MinValue;
			Vector2 hit = lastPos + move * Mathf.Clamp01(System.Math.Max(tx, ty));
			return tx > ty ? new FloatRect(hit.x, hit.y, Mathf.Sign(move.x), 0f) : new FloatRect(hit.x, hit.y, 0f, Mathf.Sign(move.y));
		}

		public static void LogWarning(params string[] values) => System.Console.Error.WriteLine(string.Join(" ", values));
	}
}

public struct FloatRect
{
	public enum CornerLabel { A, B, C, D }
	public float left, bottom, right, top;
	public FloatRect(float left, float bottom, float right, float top) { this.left = left; this.bottom = bottom; this.right = right; this.top = top; }
	public FloatRect Grow(float by) => new(left - by, bottom - by, right + by, top + by);

	// A is the top left corner, then clockwise: B top right, C bottom right, D bottom left.
	public Vector2 GetCorner(CornerLabel corner) => corner switch
	{
		CornerLabel.A => new Vector2(left, top),
		CornerLabel.B => new Vector2(right, top),
		CornerLabel.C => new Vector2(right, bottom),
		_ => new Vector2(left, bottom),
	};
}

public static class SharedPhysics
{
	public struct TerrainCollisionData
	{
		public Vector2 pos, lastPos, vel;
		public float rad;
		public IntVector2 contactPoint;
		public bool goThroughFloors;
		public TerrainCollisionData Set(Vector2 pos, Vector2 lastPos, Vector2 vel, float rad, IntVector2 contactPoint, bool goThroughFloors)
		{
			this.pos = pos;
			this.lastPos = lastPos;
			this.vel = vel;
			this.rad = rad;
			this.contactPoint = contactPoint;
			this.goThroughFloors = goThroughFloors;
			return this;
		}
	}

	public static TerrainCollisionData VerticalCollision(Room room, TerrainCollisionData cd) => Collide(room, cd, 1);
	public static TerrainCollisionData HorizontalCollision(Room room, TerrainCollisionData cd) => Collide(room, cd, 0);

	// A circle whose edge reaches into a solid tile along this axis, or rests on its face, is put back against
	// the face and loses its speed toward it.
	static TerrainCollisionData Collide(Room room, TerrainCollisionData cd, int axis)
	{
		for (int dir = -1; dir <= 1; dir += 2)
		{
			Vector2 edge = cd.pos;
			edge[axis] += dir * (cd.rad + 0.5f);
			if (room.GetTile(edge).Solid)
			{
				cd.pos[axis] = (Mathf.Floor(edge[axis] / 20f) + (dir < 0 ? 1 : 0)) * 20f - dir * cd.rad;
				if (cd.vel[axis] * dir > 0f)
				{
					cd.vel[axis] = 0f;
				}
				if (axis == 0) cd.contactPoint.x = dir; else cd.contactPoint.y = dir;
				return cd;
			}
		}
		return cd;
	}

	public static IntVector2? RayTraceTilesForTerrainReturnFirstSolid(Room room, IntVector2 from, IntVector2 to)
	{
		int steps = System.Math.Max(System.Math.Abs(to.x - from.x), System.Math.Abs(to.y - from.y));
		for (int i = 0; i <= steps; i++)
		{
			float t = steps == 0 ? 0f : (float)i / steps;
			IntVector2 tile = new((int)System.Math.Round(from.x + (to.x - from.x) * t), (int)System.Math.Round(from.y + (to.y - from.y) * t));
			if (room.GetTile(tile).Solid)
			{
				return tile;
			}
		}
		return null;
	}
}
