/*
 * Turns a string into Base64 AES ciphertext and back. Both directions derive the same key and IV
 * from fixed inputs, so text encrypted in one run decrypts in any later run.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JalviVio.BEL
{
	/// <summary>
	/// Reversible encryption of the strings the program stores or sends: connection strings,
	/// licence and trial values, serial parts and add-in message values.
	/// </summary>
	public sealed class Encryption
	{
		private static readonly byte[] Salt = Encoding.ASCII.GetBytes( "JalviVio.BEL.Encryption" );

		private Encryption()
		{
		}

		public static string EncryptString( string text )
		{
			byte[] plainBytes = Encoding.UTF8.GetBytes( text );
			using ( SymmetricAlgorithm algorithm = CreateAlgorithm() )
			{
				// The default CBC mode with PKCS7 padding rounds up to whole 16-byte blocks: 5
				// UTF-8 bytes give 16 cipher bytes and 24 Base64 characters, while 16 bytes give
				// 32 and 44.
				byte[] cipherBytes = algorithm.CreateEncryptor().TransformFinalBlock( plainBytes, 0, plainBytes.Length );
				return Convert.ToBase64String( cipherBytes );
			}
		}

		public static string DecryptString( string encryptedText )
		{
			byte[] cipherBytes = Convert.FromBase64String( encryptedText );
			using ( SymmetricAlgorithm algorithm = CreateAlgorithm() )
			{
				byte[] plainBytes = algorithm.CreateDecryptor().TransformFinalBlock( cipherBytes, 0, cipherBytes.Length );
				return Encoding.UTF8.GetString( plainBytes );
			}
		}

		private static SymmetricAlgorithm CreateAlgorithm()
		{
			// The key and then the IV are read in turn from one derived byte stream, so swapping
			// the two calls would change both and stop stored values from decrypting.
			Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes( "JalviVio", Salt, 1000 );
			SymmetricAlgorithm algorithm = Aes.Create();
			algorithm.Key = keyBytes.GetBytes( 32 );
			algorithm.IV = keyBytes.GetBytes( 16 );
			return algorithm;
		}
	}
}
