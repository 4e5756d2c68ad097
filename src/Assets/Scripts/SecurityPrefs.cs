/*
 * Turns ints, floats, strings and string lists into tagged, XOR-masked, checksummed Base64 text,
 * and reads such text back. Each writer passes Encode a one-letter type tag. Each reader passes
 * Decode the tag it expects and falls back to its default, or to an empty list, when the text is
 * empty, corrupted or was written for another type. Decode must apply the same KEY and Checksum as
 * Encode, so changing either makes all previously saved text unreadable.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

public static class SecurityPrefs
{
	private static readonly byte[] KEY = Encoding.UTF8.GetBytes("R0arCar$ecur1ty");

	public static string GetString(int value)
	{
		return Encode('i', value.ToString(CultureInfo.InvariantCulture));
	}

	public static string GetString(float value)
	{
		// The "R" round-trip format lets GetFloat parse back exactly the same float.
		return Encode('f', value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static string GetString(string value)
	{
		return Encode('s', value ?? "");
	}

	public static string GetString(List<string> value)  // Each element Base64'd and followed by ','
	{
		List<string> items = new List<string>();
		if (null != value)
		{
			foreach (string item in value)
			{
				items.Add(Convert.ToBase64String(Encoding.UTF8.GetBytes(item ?? "")) + ",");
			}
		}
		return Encode('l', String.Concat(items.ToArray()));
	}

	public static int GetInt(string s, int defaultValue)
	{
		int value;
		string text = Decode(s, 'i');
		return null != text && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static float GetFloat(string s, float defaultValue)
	{
		float value;
		string text = Decode(s, 'f');
		return null != text && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static string GetString(string s, string defaultValue)
	{
		return Decode(s, 's') ?? defaultValue;
	}

	public static List<string> GetList(string s)
	{
		List<string> list = new List<string>();
		string text = Decode(s, 'l');
		// An empty list encodes to empty text and lands here; text that does not end with ','
		// cannot be a list.
		if (String.IsNullOrEmpty(text) || !text.EndsWith(","))
		{
			return list;
		}
		try
		{
			// The final comma is dropped before splitting, so "YQ==,Yg==," splits into "YQ==" and
			// "Yg==". A list holding only "" is stored as "," and comes back as one "".
			foreach (string item in text.Substring(0, text.Length - 1).Split(','))
			{
				list.Add(Encoding.UTF8.GetString(Convert.FromBase64String(item)));
			}
		}
		catch (FormatException)
		{
			// One bad element discards the whole list rather than returning part of it.
			return new List<string>();
		}
		return list;
	}

	// Saved text: Base64 of (tag + value as UTF-8, XORed with KEY) followed by a 2-byte checksum
	private static string Encode(char tag, string value)
	{
		byte[] plain = Encoding.UTF8.GetBytes(tag + value);
		byte[] data = new byte[plain.Length + 2];
		for (int i = 0; i < plain.Length; ++i)
		{
			data[i] = (byte)(plain[i] ^ KEY[i % KEY.Length]);
		}
		// The checksum covers the unmasked bytes, tag included, so Decode has to unmask before it
		// can check them.
		ushort sum = Checksum(plain);
		data[plain.Length] = (byte)(sum >> 8);
		data[plain.Length + 1] = (byte)sum;
		return Convert.ToBase64String(data);
	}

	// The value's text, or null when s is empty, broken or of another type
	private static string Decode(string s, char tag)
	{
		if (String.IsNullOrEmpty(s))
		{
			return null;
		}
		byte[] data;
		try
		{
			data = Convert.FromBase64String(s);
		}
		catch (FormatException)
		{
			return null;
		}
		// Valid text needs at least the tag byte plus the two checksum bytes.
		if (data.Length < 3)
		{
			return null;
		}
		byte[] plain = new byte[data.Length - 2];
		for (int i = 0; i < plain.Length; ++i)
		{
			plain[i] = (byte)(data[i] ^ KEY[i % KEY.Length]);
		}
		ushort sum = Checksum(plain);
		if (data[plain.Length] != (byte)(sum >> 8) || data[plain.Length + 1] != (byte)sum || plain[0] != (byte)tag)
		{
			return null;
		}
		try
		{
			// The strict decoder throws on invalid UTF-8 instead of substituting characters, and
			// that is turned into null; byte 0, the tag, is skipped.
			return new UTF8Encoding(false, true).GetString(plain, 1, plain.Length - 1);
		}
		catch (ArgumentException)
		{
			return null;
		}
	}

	private static ushort Checksum(byte[] data)
	{
		uint hash = 2166136261;
		foreach (byte b in data)
		{
			// 32-bit FNV-1a: the offset basis and prime are the standard ones, and the uint
			// multiplication wraps.
			hash = (hash ^ b) * 16777619;
		}
		// The result is folded to 16 bits by XORing the high half into the low half.
		return (ushort)(hash ^ (hash >> 16));
	}
}
