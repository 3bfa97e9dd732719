using System;
using System.Security.Cryptography;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing.Security
{
	public class AppleTangle
	{
		/// <summary>
		/// Each call runs the helper again on the stored fields. No result is cached here, so
		/// callers that need the bytes repeatedly should keep the returned array.
		/// </summary>
		public static byte[] Data ()
		{
			return Obfuscator.DeObfuscate(AppleTangle.data, AppleTangle.order, AppleTangle.key);
		}

		/// <summary>
		/// Decoded from Base64 once, during static initialization. A malformed string would make
		/// that initialization throw on first use of the class.
		/// </summary>
		private static byte[] data = System.Convert.FromBase64String("TG9CRUFBQ0ZFUlosMDA0N35razM9ZCU3NzEpITdkJScnITQwJSonIQ2cMtt3UCHlM9CNaUZHRURF58ZFMC0iLSclMCFkJj1kJSo9ZDQlNjBJQk1uwgzCs0lFRUFBREfGRUVEGIQndzOzfkNoEq+eS2VKnv43XQvxFiEoLSUqJyFkKypkMCwtN2QnITYoIWQNKidqdWJ0YEJHEUBPV1kFNMs3xSSCXx9Na9b2vAAMtCR82lGxATpbCC8U0gXNgDAmT1THBcN3zsXR2j5I4APPH5BSc3ePgEsJilAtlUJHEVlKQFJAUG+ULQPQMk26sC/JxkVEQk1uwgzCsycgQUV0xbZ0bkJrdMWHQkxvQkVBQUNGRnTF8l7F93dyHnQmdU90TUJHEUBCV0YRF3VXLSItJyUwLSsqZAUxMCwrNi0wPXUwLCs2LTA9dVJ0UEJHEUBHV0kFNEBCV0YRF3VXdFVCRxFATldOBTQ0KiBkJysqIC0wLSsqN2QrImQxNyH6sDffqpYgS489C3Cc5nq9PLsvjHTGQP90xkfn5EdGRUZGRUZ0SUJNYnRgQkcRQE9XWQU0NCghZAchNjBxdnVwdHdyHlNJd3F0dnR9dnVwdEJ0S0JHEVlXRUW7QEF0R0VFu3RZ81/51wZgVm6DS1nyCdgaJ4wPxFNkBwV0xkVmdElCTW7CDMKzSUVFRWCmr5XzNJtLAaVjjrUpPKmj8VNTQ6g5fcfPF2SXfID1+94LTi+7b7jEUG+ULQPQMk26sC/JagTiswMJOzMzaiU0NCghaicrKWslNDQoIScl7+c11gMXEYXrawX3vL+nNImi5wjPXc2avQ8osUPvZnRGrFx6vBRNlzQoIWQHITYwLSItJyUwLSsqZAUxaGQnITYwLSItJyUwIWQ0KygtJz1bwcfBX915A3O27d8EymiQ9dRWnI1dNrEZSpE7G9+2YUf+EcsJGUm19XQcqB5Adsgs98tZmiE3uyMaIfg2JScwLSchZDcwJTAhKSEqMDdqdB3jQU04UwQSVVowl/PPZ38D55ErZCUqIGQnITYwLSItJyUwLSsqZDRy3QhpPPOpyN+YtzPftjKWM3QLhSBxZ1EPUR1Z99CzstjaixT+hRwUeWIjZM53LrNJxouar+drvRcuHyDsmDpmcY5hkZ1Lki+Q5mBnVbPl6PF+6bBLSkTWT/VlUmowkXhJnyZSNCghZBYrKzBkBwV0WlNJdHJ0cHadcjuFwxGd4939dga/nJE12jrlFiYoIWQ3MCUqICU2IGQwITYpN2QlW9WfWgMUr0GpGj3Aaa9y5hMIEahBREfGRUtEdMZFTkbGRUVEoNXtTUvZebdvDWxejLqK8f1KnRpYko95TBp0xkVVQkcRWWRAxkVMdMZFQHQjy0zwZLOP6GhkKzTye0V0yPMHizsF7Ny9lY4i2GAvVZTn/6BfbodbUnRQQkcRQEdXSQU0NCghZBYrKzB0VUJHEUBOV04FNDQoIWQNKidqdT50xkUydEpCRxFZS0VFu0BAR0ZFagTiswMJO0wadFtCRxFZZ0BcdFJkKyJkMCwhZDAsISpkJTQ0KC0nJW7CDMKzSUVFQUFEdCZ1T3RNQkcRFO7OkZ6guJRNQ3P0MTFl");
		private static int[] order = new int[]{ 35,40,27,39,47,57,38,39,55,25,18,30,34,37,55,30,57,27,43,50,35,43,39,29,59,37,53,51,32,36,59,57,47,44,49,50,53,46,52,45,48,50,56,54,53,52,58,56,59,55,52,53,54,53,55,58,56,57,58,59,60 };
		private static int key = 68;
	}
}
