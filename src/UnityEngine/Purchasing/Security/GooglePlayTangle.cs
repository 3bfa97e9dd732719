/*
 * Same arrangement as AppleTangle, with its own fields: Data hands the decoded Base64 bytes, the
 * order array and the key to the same helper and returns what it produces, recomputing on every
 * call.
 */
using System;
using System.Security.Cryptography;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing.Security
{
	public class GooglePlayTangle
	{
		public static byte[] Data ()
		{
			return Obfuscator.DeObfuscate(GooglePlayTangle.data, GooglePlayTangle.order, GooglePlayTangle.key);
		}

		private static byte[] data = System.Convert.FromBase64String("BiuKxckvyEiYLXk++RFtYlcKOFDAjAYTH0EdTe7eo5l91VThiVTfLErJx8j4SsnCykrJychRU5dzfw4VjrxGbuX0HJ4j0enQ0Wgsf9ZBBO++yz5gUvW9Uin1APMPEsvo+aHxoYnXzp7P+HpVENW5nz9YKwGcpuntvw512YXlnPOA4AXuB3TpUKrNdtR8p8ktwSUvY4jcc6VipRW+O4Y4yzvi9uKIXXWnvJ2dcj6oYfwASoh/Gs3W6PipNmYB5+f69Ijl+Y3KUyfMs9AnwY9dhmjcZ6YiKXJQi5XzM9Ld51ujyauoYvKAIfHU8YAT1Gp00pDjnbgUFsVCvXMai4Nfc0SrtmH4Ssnq+MXOweJOgE4/xcnJyc3Iy8F3CGOv+6u4QcrLycjJ");
		private static int[] order = new int[]{ 7,8,8,10,10,9,8,8,11,13,12,13,12,13,14 };
		private static int key = 200;
	}
}
