// Stand-in for the Anti-Cheat Toolkit's obscured types: each value is kept XOR-ed with a random key
// picked on each set, beside a decoy copy in the clear; a read that finds the two apart reports the
// memory tampering to ObscuredCheatingDetector. An all-zero struct reads as the default value.
using System;
using System.Linq;
using CodeStage.AntiCheat.Detectors;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		int hiddenValue;
		int cryptoKey;
		int fakeValue;

		public static implicit operator ObscuredInt(int value)
		{
			int key = Random.Shared.Next(1, int.MaxValue);
			return new ObscuredInt { hiddenValue = value ^ key, cryptoKey = key, fakeValue = value };
		}

		public static implicit operator int(ObscuredInt obscured)
		{
			int value = obscured.hiddenValue ^ obscured.cryptoKey;
			if (value != obscured.fakeValue)
			{
				ObscuredCheatingDetector.report();
			}
			return value;
		}

		public override string ToString() { return ((int)this).ToString(); }
	}

	/// <summary>The float's bits, kept as an ObscuredInt.</summary>
	public struct ObscuredFloat
	{
		ObscuredInt bits;

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat { bits = BitConverter.SingleToInt32Bits(value) }; }

		public static implicit operator float(ObscuredFloat obscured) { return BitConverter.Int32BitsToSingle(obscured.bits); }

		public override string ToString() { return ((float)this).ToString(); }
	}

	/// <summary>1 or 0, kept as an ObscuredInt.</summary>
	public struct ObscuredBool
	{
		ObscuredInt value;

		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool { value = value ? 1 : 0 }; }

		public static implicit operator bool(ObscuredBool obscured) { return obscured.value != 0; }

		public override string ToString() { return ((bool)this).ToString(); }
	}

	public struct ObscuredString
	{
		string hiddenValue;
		char cryptoKey;
		string fakeValue;

		static string xor(string s, char key)
		{
			return s == null ? null : string.Concat(s.Select(c => (char)(c ^ key)));
		}

		public static implicit operator ObscuredString(string value)
		{
			char key = (char)Random.Shared.Next(1, char.MaxValue + 1);
			return new ObscuredString { hiddenValue = xor(value, key), cryptoKey = key, fakeValue = value };
		}

		public static implicit operator string(ObscuredString obscured)
		{
			string value = xor(obscured.hiddenValue, obscured.cryptoKey);
			if (value != obscured.fakeValue)
			{
				ObscuredCheatingDetector.report();
			}
			return value;
		}

		public override string ToString() { return this; }
	}
}
