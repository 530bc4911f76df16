using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace CymeTor.Common.Util
{
	public class Encryption
	{
		public enum Provider
		{
			DES,
			DES3,
			RC2,
			RIJNDAEL
		}

		private SymmetricAlgorithm algo;

		public Encryption  (Provider EncriptionProvider)
		{

			switch (EncriptionProvider)
			{
				case Provider.DES :
					algo = new DESCryptoServiceProvider();
					break;

				case Provider.DES3 :
					algo = new TripleDESCryptoServiceProvider();
					break;

				case Provider.RC2 :
					algo = new RC2CryptoServiceProvider();
					break;

				case Provider.RIJNDAEL :
					algo = new RijndaelManaged();
					break;
			}
		}

		public string Encrypt (string StringIn, string Key)
		{
			ICryptoTransform encryptor = algo.CreateEncryptor(GetLegalKey(Key), GetLegalIV(Key));
            UTF8Encoding textConverter = new UTF8Encoding();
            byte[] bytesIn = textConverter.GetBytes(StringIn);
            byte[] bytesOut = PerformCryptoOperation(encryptor, bytesIn);

			return Convert.ToBase64String(bytesOut);
		}

		public string Decrypt (string StringIn, string Key)
		{
			ICryptoTransform decryptor = algo.CreateDecryptor(GetLegalKey(Key), GetLegalIV(Key));
            byte[] bytesIn = Convert.FromBase64String(StringIn);
			byte[] bytesOut = PerformCryptoOperation(decryptor, bytesIn);
            UTF8Encoding textConverter = new UTF8Encoding();
			return textConverter.GetString(bytesOut);
		}

		private byte[]  GetLegalKey  (string Key)
		{
			string sTemp;
			if (algo.LegalKeySizes.Length > 0 )
			{
				int moveSize = algo.LegalKeySizes[0].MinSize;
				int keySize = Key.Length * 8;
                if (algo.LegalKeySizes[0].SkipSize > 0 )
                {
	                while (keySize > moveSize && moveSize + algo.LegalKeySizes[0].SkipSize <= algo.LegalKeySizes[0].MaxSize)
					{ 
						moveSize += algo.LegalKeySizes[0].SkipSize;
					}
				}
				if (keySize > moveSize)
				{
					sTemp = Key.Substring (0, moveSize / 8);
				}
				else if (keySize > algo.LegalKeySizes[0].MinSize)
				{
					sTemp = Key.PadRight(moveSize / 8, ' ');
				}
				else
				{
					sTemp = Key.PadRight(algo.LegalKeySizes[0].MinSize / 8, ' ');
				}
			}
			else
			{
				sTemp = Key;
			}
            return Encoding.ASCII.GetBytes (sTemp);
		}

        private byte[] GetLegalIV (string block)
        {
            string sTemp;
            int blocksize = 0;
            if (algo.GetType() == typeof(System.Security.Cryptography.RijndaelManaged))
            {
                blocksize = 16;
            }
            else
            {
                blocksize = algo.LegalBlockSizes[0].MinSize / 8;
            }
            if (block.Length >= blocksize)
            {
                sTemp = block.Substring(0, blocksize);
            }
            else
            {
                sTemp = block.PadRight(blocksize, ' ');
            }
            return Encoding.ASCII.GetBytes(sTemp);
        }
#region utility functions
        private byte[] PerformCryptoOperation (ICryptoTransform op, byte[] input)
        {
            MemoryStream memInput = new MemoryStream ();
            CryptoStream algoStream = new CryptoStream (memInput, op, CryptoStreamMode.Write);
            algoStream.Write (input, 0, input.Length);
            algoStream.Close();
            return memInput.ToArray ();
        }

        /// <summary>
        /// Generates the key for a given password and byte-array salt
        /// Note that the salt has to be shared at both ends.
        /// </summary>
        /// <param name="Password">The password to generate the key for</param>
        /// <param name="Salt">The salt to use</param>
        /// <param name="NumBytes">Required number of bytes</param>
        /// <returns>A key with the required number of bytes</returns>
        public static byte[] GetBytesBasedOnPassword (string Password, string Salt, int NumBytes)
        {
            // Create the Salt as a byte[]
            ASCIIEncoding asciiEncoder = new ASCIIEncoding();
            byte[] bytesSalt = asciiEncoder.GetBytes(Salt);	
            // Create a PasswordDeriveBytes class for given password
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, bytesSalt);
        
            // Returns the bytes from the Salt and Password
            return pdb.GetBytes(NumBytes);
        }

        /// <summary>
        /// Generates a string key for a given password and Salt
        /// Salt needs to be known at both ends
        /// </summary>
        /// <param name="Password">Password to generate key for</param>
        /// <param name="Salt">Salt to apply</param>
        /// <param name="NumBytes">Num bytes</param>
        /// <returns>A string based key</returns>
        public static string GetBase64StringBasedOnPassword (string Password, string Salt, int NumBytes)
        {	
            byte[] b = GetBytesBasedOnPassword (Password, Salt, NumBytes);
            return Convert.ToBase64String (b);
        }
#endregion utility functions
    }
}
