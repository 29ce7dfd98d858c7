/*
 * Extension helpers that build new Vector3 or Vector2 values by dropping, replacing or randomly
 * offsetting components. The input struct is never modified.
 */
using UnityEngine;

internal static class Vector3Extension
{
	public enum Axis{
		X,
		Y,
		Z,
	}

	/// <summary>Vector3から3軸のいずれかの値を除いた2次元Vectorを作る </summary>
	public static Vector2 DownDimension(this Vector3 vec, Axis subAxis = Axis.Y)
	{
		// Drops the chosen axis and keeps the other two in order, so the default Y gives (x, z).
		switch (subAxis) {
			case Axis.X:
				return new Vector2(vec.y, vec.z);
			case Axis.Y:
				return new Vector2(vec.x, vec.z);
			case Axis.Z:
				return new Vector2(vec.x, vec.y);
			default:
				return Vector2.zero;
		}
	}
	
	/// <summary>与えられたVector3の中でランダムな点を与えられたＶｅｃｔｏｒ３に加算 </summary>
	public static Vector3 AddRandomPos(this Vector3 vec, Vector3 min, Vector3 max)
	{
		return vec + new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
	}

	/// <summary>targetの高さを無視してVector3のY座標を与える </summary>
	public static Vector3 CopyIgnoreY(this Vector3 vec, Vector3 target)
	{
		// Keeps vec's height and takes target's x and z: (1, 2, 3) with target (4, 5, 6) gives (4,
		// 2, 6).
		return new Vector3(target.x, vec.y, target.z);
	}

	/// <summary>Vector3の３つの軸のいずれかの値を上書きする</summary>
	public static Vector3 SetPos(this Vector3 vec, float pos, Vector3Extension.Axis axis = Vector3Extension.Axis.X)
	{
		switch (axis) {
			case Axis.X:
				return new Vector3(pos, vec.y, vec.z);
			case Axis.Y:
				return new Vector3(vec.x, pos, vec.z);
			case Axis.Z:
				return new Vector3(vec.x, vec.y, pos);
			default:
				return Vector3.zero;
		}
	}
}
