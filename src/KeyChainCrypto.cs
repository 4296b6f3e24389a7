/*
 * Encrypts and decrypts strings with DES, using a key and IV both derived from one secret, UTF-16
 * text bytes and Base64 ciphertext; Decrypt reverses Crypt only with the same secret.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class KeyChainCrypto
{
	/// <summary>
	/// Key is the secret's first 8 UTF-8 bytes and the IV its last 8 reversed, each padded by
	/// repeating an end byte: "abc" gives key a,b,c,c,c,c,c,c and IV c,b,a,a,a,a,a,a. An empty
	/// secret throws IndexOutOfRangeException.
	/// </summary>
	private static void GetKeys(string secret, out byte[] key, out byte[] iv)
	{
		var orig = Encoding.UTF8.GetBytes(secret);
		key = new byte[8];
		iv = new byte[8];
		for(var i=0; i<key.Length; i++)
		{
			if(orig.Length <= i)
				key[i] = orig[orig.Length-1];
			else
				key[i] = orig[i];
		}
		for(var i=0; i<iv.Length; i++)
		{
			if(orig.Length - 1 - i < 0)
				iv[i] = orig[0];
			else
				iv[i] = orig[orig.Length - 1 - i];
		}
	}
	
	public static string Crypt(string text, string secret)
	{
		byte[] key, iv;
		GetKeys(secret, out key, out iv);
		
		SymmetricAlgorithm des = DES.Create();
		ICryptoTransform encryptor = des.CreateEncryptor(key, iv);

		var data = Encoding.Unicode.GetBytes(text);
		var enc = encryptor.TransformFinalBlock(data, 0, data.Length);

		return Convert.ToBase64String(enc);
	}
	
	public static string Decrypt(string text, string secret)
	{
		byte[] key, iv;
		GetKeys(secret, out key, out iv);
		
		SymmetricAlgorithm des = DES.Create();
		ICryptoTransform decryptor = des.CreateDecryptor(key, iv);

		byte[] data = Convert.FromBase64String(text);
		byte[] dec = decryptor.TransformFinalBlock(data, 0, data.Length);

		return Encoding.Unicode.GetString(dec);
	}
}
