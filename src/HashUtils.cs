/*
 * Returns the SHA-256 of a string's UTF-8 bytes as 64 uppercase hex characters, using one hasher
 * that all calls share.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class HashUtils
{
	private static HashAlgorithm s_hasher = SHA256.Create();
	
	public static string GetHashString(string input)
	{
		var hash = s_hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
		return BitConverter.ToString(hash).Replace("-", String.Empty);
	}
}
