/*
 * Extension methods turn a value into XML text and back with XmlSerializer, and a second pair
 * encrypts and decrypts strings with TripleDES, carrying the bytes as Base64. Both directions
 * derive the same key from the hash field. Decrypt therefore reverses Encrypt only for text
 * produced with that same field value.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public static class Helper
{

	// Convert any type to a string.
	public static string Serialize<T>(this T toSerialize)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
		StringWriter textWriter = new StringWriter();

		xmlSerializer.Serialize(textWriter, toSerialize);
		return textWriter.ToString();
	}

	// Convert a string to any type.
	public static T Deserialize<T>(this string toDeserialize)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
		StringReader textReader =  new StringReader(toDeserialize);

		return (T)xmlSerializer.Deserialize(textReader);
	}

	private static string hash = "SAVE_ENCRYPTION_KEY_PLACEHOLDER";


	public static string Encrypt(string input)
	{
		byte[] data = UTF8Encoding.UTF8.GetBytes(input);

		using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
		{
			// The key is the 16-byte MD5 digest of the field's UTF-8 bytes, and TripleDES accepts
			// 16 bytes as a two-part key.
			byte[] keys = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(hash));

			using (TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider() { Key = keys, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
			{
				ICryptoTransform transform = tripleDES.CreateEncryptor();
				byte[] results = transform.TransformFinalBlock(data, 0, data.Length);
				return Convert.ToBase64String(results, 0, results.Length);
			}
		}
	}


	public static string Decrypt(string input)
	{
		// Input that is not Base64 throws FormatException here. Data not made by Encrypt can throw
		// CryptographicException on padding in TransformFinalBlock.
		byte[] data = Convert.FromBase64String(input);

		using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
		{
			byte[] keys = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(hash));

			using (TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider() { Key = keys, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
			{
				ICryptoTransform transform = tripleDES.CreateDecryptor();
				byte[] results = transform.TransformFinalBlock(data, 0, data.Length);
				return UTF8Encoding.UTF8.GetString(results);
			}
		}
	}

}
