using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Text hashing for the tamper checks on the save, the download cache and the data sheets. A
/// hashed file is the lowercase hex SHA-1 of its text (with ms_applicationHash put before the text
/// when salted), a newline, then the text.
/// </summary>
public static class JALVANEXCrypt
{
	/// <summary>
	/// The salt of the salted file hashes; set once by the game at start.
	/// </summary>
	public static string ms_applicationHash = "";

	/// <summary>
	/// Lowercase hex SHA-1 of the UTF-8 text.
	/// </summary>
	public static string SHASum(string text)
	{
		return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(text)));
	}

	/// <summary>
	/// A small hash of the text that is the same in every process (string.GetHashCode is
	/// randomised per process here), for the keys and seeds the game names after a string.
	/// </summary>
	public static int StableHash(string text)
	{
		int hash = 0;
		foreach (char c in text)
		{
			hash = unchecked(hash * 31 + c);
		}
		return hash;
	}

	/// <summary>
	/// The text with its hash line put in front.
	/// </summary>
	public static string AddFileHash(string text, bool bAppSalt)
	{
		return SHASum((bAppSalt ? ms_applicationHash : "") + text) + "\n" + text;
	}

	/// <summary>
	/// True if the first line is the hash of the rest (salted the same way); the text is then
	/// replaced by the rest. Otherwise false, and the text is left as it was.
	/// </summary>
	public static bool ValidateFileHash(ref string text, bool bAppSalt = false)
	{
		int newline = text.IndexOf('\n');
		if (newline < 0)
		{
			return false;
		}

		string rest = text.Substring(newline + 1);
		if (text.Substring(0, newline) != SHASum((bAppSalt ? ms_applicationHash : "") + rest))
		{
			return false;
		}
		text = rest;
		return true;
	}
}
