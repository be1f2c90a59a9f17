/*
 * Stores one replay point in a form that suits JSON. doubleV3 and doubleV4 keep vector and
 * quaternion components as doubles rounded to two decimals. SimpleReplayDataPoint wraps them,
 * together with a rounded time and a vehicle state, behind Vector3, Quaternion and float
 * properties. Rounding happens in the setters, so every stored value has already lost any
 * precision beyond two places.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct doubleV4
{
	/// <summary>
	/// Scratch value rebuilt from the doubles on each get; JsonUtility does not save it, as it is
	/// private without SerializeField.
	/// </summary>
	private Quaternion quaternion;
	public double x;
	public double y;
	public double z;
	public double w;


	public Quaternion Value
	{
		get
		{
			quaternion.x = (float)x;
			quaternion.y = (float)y;
			quaternion.z = (float)z;
			quaternion.w = (float)w;
			return quaternion;
		}
		set
		{
			quaternion = value;
			// Rounding can leave the quaternion slightly off unit length; for example, 0.7071 in
			// two components becomes 0.71.
			x = System.Math.Round(quaternion.x, 2);
			y = System.Math.Round(quaternion.y, 2);
			z = System.Math.Round(quaternion.z, 2);
			w = System.Math.Round(quaternion.w, 2);
		}
	}

}
[System.Serializable]
public struct doubleV3
{
	private Vector3 vector;
	public double x;
	public double y;
	public double z;


	public Vector3 Value
	{
		get
		{
			vector.x = (float)x;
			vector.y = (float)y;
			vector.z = (float)z;
			return vector;
		}
		set
		{
			vector = value;
			x = System.Math.Round(vector.x, 2);
			y = System.Math.Round(vector.y, 2);
			z = System.Math.Round(vector.z, 2);
		}
	}

}


[System.Serializable]
public class SimpleReplayDataPoint
{
	[SerializeField]
	private double tp;

	[SerializeField]
	private VehicleState state;

	[SerializeField]
	private doubleV3 pos;

	[SerializeField]
	private doubleV4 rot;

	public Vector3 pointPos
	{
		get
		{
			return pos.Value;
		}
		set { pos.Value = value; }
	}

	public VehicleState changedVehicleState
	{
		get
		{
			return state;
		}
		set { state = value; }
	}

	public Quaternion pointRotation
	{
		get
		{
			return rot.Value;
		}
		set { rot.Value = value; }
	}

	public float timePoint
	{
		get
		{
			return (float)tp;
		}
		// The float is widened and rounded to two places, so 3.14159 is stored as 3.14.
		set { tp = System.Math.Round(value, 2); }
	}

	public SimpleReplayDataPoint DeepCopy()
	{
		return new SimpleReplayDataPoint
		{
			tp = this.tp,
			state = this.state,
			// Structs are value by default
			pos = this.pos,
			rot = this.rot,

		};
	}

}
