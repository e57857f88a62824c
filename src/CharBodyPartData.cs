/*
 * Holds the serializable description of one character body part: its scene object, name, type,
 * feature flags, weight, variant and progress index, plus six status booleans. Every property is a
 * plain pass-through to its backing field, with no validation or side effects.
 */
using System;
using UnityEngine;

[Serializable]
public class CharBodyPartData
{
	public GameObject Handle
	{
		get
		{
			return this._handle;
		}
		set
		{
			this._handle = value;
		}
	}

	public string BodyPartName
	{
		get
		{
			return this._bodyPartName;
		}
		set
		{
			this._bodyPartName = value;
		}
	}

	public CharBodyPartData.EBodyPartType BodyPartType
	{
		get
		{
			return this._bodyPartType;
		}
		set
		{
			this._bodyPartType = value;
		}
	}

	public ECharFeatureFlags Flags
	{
		get
		{
			return this._flags;
		}
		set
		{
			this._flags = value;
		}
	}

	public int Weight
	{
		get
		{
			return this._weight;
		}
		set
		{
			this._weight = value;
		}
	}

	public int Variant
	{
		get
		{
			return this._variant;
		}
		set
		{
			this._variant = value;
		}
	}

	public int ProgressIndex
	{
		get
		{
			return this._progressIndex;
		}
		set
		{
			this._progressIndex = value;
		}
	}

	public bool Sick
	{
		get
		{
			return this._sick;
		}
		set
		{
			this._sick = value;
		}
	}

	public bool Tired
	{
		get
		{
			return this._tired;
		}
		set
		{
			this._tired = value;
		}
	}

	public bool Fatigued
	{
		get
		{
			return this._fatigued;
		}
		set
		{
			this._fatigued = value;
		}
	}

	public bool Hurt
	{
		get
		{
			return this._hurt;
		}
		set
		{
			this._hurt = value;
		}
	}

	public bool Crazy
	{
		get
		{
			return this._crazy;
		}
		set
		{
			this._crazy = value;
		}
	}

	public bool Dead
	{
		get
		{
			return this._dead;
		}
		set
		{
			this._dead = value;
		}
	}

	/// <summary>
	/// These four private fields lack SerializeField, so Unity does not save them; their values
	/// exist only once set at runtime through the properties.
	/// </summary>
	private GameObject _handle;

	/// <summary>
	/// Starts as an empty string rather than null, though the setter still accepts null.
	/// </summary>
	private string _bodyPartName = string.Empty;

	[SerializeField]
	private CharBodyPartData.EBodyPartType _bodyPartType;

	private ECharFeatureFlags _flags;

	private int _weight;

	/// <summary>
	/// Range only limits the inspector slider to 0 to 3; the setter does not clamp, so code can
	/// store 5.
	/// </summary>
	[Range(0f, 3f)]
	[SerializeField]
	private int _variant;

	[Range(0f, 3f)]
	[SerializeField]
	private int _progressIndex;

	[SerializeField]
	private bool _sick;

	[SerializeField]
	private bool _tired;

	[SerializeField]
	private bool _fatigued;

	[SerializeField]
	private bool _hurt;

	[SerializeField]
	private bool _crazy;

	[SerializeField]
	private bool _dead;

	/// <summary>
	/// NONE has value 0, so an unset _bodyPartType reads as NONE.
	/// </summary>
	public enum EBodyPartType
	{
		NONE,
		HEAD,
		BODY,
		LAYER,
		SPECIAL,
		EYELIDS
	}
}
