// Stand-in for Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): plain value wrappers.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public partial struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
	{
		private int value;

		/// <summary>The values are kept plain here, so a new key changes nothing.</summary>
		public static void SetNewCryptoKey(int newKey) { }

		public ObscuredInt(int value) { this.value = value; }

		public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
		public static implicit operator int(ObscuredInt value) => value.value;
		public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.value + 1);
		public static ObscuredInt operator --(ObscuredInt v) => new ObscuredInt(v.value - 1);

		public bool Equals(ObscuredInt other) => value == other.value;
		public override bool Equals(object obj) => obj is ObscuredInt o && o.value == value;
		public override int GetHashCode() => value.GetHashCode();
		public int CompareTo(ObscuredInt other) => value.CompareTo(other.value);
		public override string ToString() => value.ToString();
		public string ToString(string format) => value.ToString(format);
	}

	[Serializable]
	public partial struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>
	{
		private float value;

		/// <summary>The values are kept plain here, so a new key changes nothing.</summary>
		public static void SetNewCryptoKey(int newKey) { }

		public ObscuredFloat(float value) { this.value = value; }

		public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
		public static implicit operator float(ObscuredFloat value) => value.value;
		public static ObscuredFloat operator ++(ObscuredFloat v) => new ObscuredFloat(v.value + 1f);
		public static ObscuredFloat operator --(ObscuredFloat v) => new ObscuredFloat(v.value - 1f);

		public bool Equals(ObscuredFloat other) => value.Equals(other.value);
		public override bool Equals(object obj) => obj is ObscuredFloat o && o.value.Equals(value);
		public override int GetHashCode() => value.GetHashCode();
		public int CompareTo(ObscuredFloat other) => value.CompareTo(other.value);
		public override string ToString() => value.ToString();
		public string ToString(string format) => value.ToString(format);
	}

	[Serializable]
	public partial struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private bool value;

		/// <summary>The values are kept plain here, so a new key changes nothing.</summary>
		public static void SetNewCryptoKey(byte newKey) { }

		public ObscuredBool(bool value) { this.value = value; }

		public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
		public static implicit operator bool(ObscuredBool value) => value.value;

		public bool Equals(ObscuredBool other) => value == other.value;
		public override bool Equals(object obj) => obj is ObscuredBool o && o.value == value;
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
	}
}
