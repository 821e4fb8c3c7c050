/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns the digest as lowercase hexadecimal.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace BelbeRia
{
	public class Md5 : UnityEngine.Object
	{
		public static string Md5Sum(string strToEncrypt)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] bytes = encoding.GetBytes(strToEncrypt);
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(bytes);
			string strLower = "";
			foreach (byte b in hash) {
				// Each byte is padded to two digits, so 0x0A becomes "0a" and the 16 hash bytes
				// give 32 characters.
				strLower += Convert.ToString(b, 16).PadLeft(2, '0');
			}
			return strLower.PadLeft(32, '0');
		}
	}
}
