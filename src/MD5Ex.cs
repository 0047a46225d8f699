using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class Md5Ex
{
	/// <summary>
	/// Hashes from the stream's current position to its end and leaves it there, so rewind before
	/// reading or hashing it again.
	/// </summary>
	public static string GetMd5Hash(MD5 md5Hash, FileStream stream)
	{
		// Compute the hash of the stream.
		byte[] data = md5Hash.ComputeHash(stream);

		// Create a new Stringbuilder to collect the bytes
		// and create a string.
		StringBuilder sBuilder = new StringBuilder();

		// Loop through each byte of the hashed data 
		// and format each one as a hexadecimal string.
		for (int i = 0; i < data.Length; i++)
		{
			// "x2" gives two lowercase hex digits per byte, 32 characters for the 16-byte digest.
			sBuilder.Append(data[i].ToString("x2"));
		}

		// Return the hexadecimal string.
		return sBuilder.ToString();
	}

	// Verify a hash against a stream.
	public static bool VerifyMd5Hash(MD5 md5Hash, FileStream stream, string hash)
	{
		// Hash the input.
		string hashOfInput = GetMd5Hash(md5Hash, stream);

		// Create a StringComparer an comare the hashes.
		StringComparer comparer = StringComparer.OrdinalIgnoreCase;

		// Ordinal ignore-case comparison lets an uppercase hex hash still match.
		if (0 == comparer.Compare(hashOfInput, hash))
		{
			return true;
		}
		else
		{
			return false;
		}
	}


	/// <summary>
	/// Hashes the UTF-8 bytes, so a hash made elsewhere must use the same encoding to match.
	/// </summary>
	public static string GetMd5Hash(MD5 md5Hash, string input)
	{
		// Convert the input string to a byte array and compute the hash.
		byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input) );

		// Create a new Stringbuilder to collect the bytes
		// and create a string.
		StringBuilder sBuilder = new StringBuilder();

		// Loop through each byte of the hashed data 
		// and format each one as a hexadecimal string.
		for (int i = 0; i < data.Length; i++)
		{
			sBuilder.Append(data[i].ToString("x2"));
		}

		// Return the hexadecimal string.
		return sBuilder.ToString();
	}

	// Verify a hash against a string.
	public static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
	{
		// Hash the input.
		string hashOfInput = GetMd5Hash(md5Hash, input);

		// Create a StringComparer an comare the hashes.
		StringComparer comparer = StringComparer.OrdinalIgnoreCase;

		if (0 == comparer.Compare(hashOfInput, hash))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
