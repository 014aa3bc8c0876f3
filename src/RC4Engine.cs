/*
 * Encrypts and decrypts strings with RC4, both through the same Crypt, which rebuilds the key
 * schedule on every call, so Decrypt undoes Encrypt. Each character is XORed with a value from 0
 * to 255, so only its low 8 bits change.
 */
using System.Text;

/// <summary>
/// RC4 over the characters of a string: each character is XORed with the key stream.
/// </summary>
public class RC4Engine
{
	public string	InClearText;
	public string	CryptedText;
	
	private string	key;
	
	public RC4Engine(string _key)
	{
		key = _key;
	}
	
	public void Encrypt()
	{
		CryptedText = Crypt(InClearText);
	}
	
	public void Decrypt()
	{
		InClearText = Crypt(CryptedText);
	}
	
	private string Crypt(string _in)
	{
		int[] s = new int[256];
		for (int i = 0; i < 256; i++)
			s[i] = i;
		
		for (int i = 0, j = 0; i < 256; i++)
		{
			// Key characters enter by their numeric code, and the key repeats across the 256
			// steps.
			j = (j + s[i] + key[i % key.Length]) & 255;
			Swap(s, i, j);
		}
		
		StringBuilder result = new StringBuilder(_in.Length);
		for (int n = 0, i = 0, j = 0; n < _in.Length; n++)
		{
			i = (i + 1) & 255;
			j = (j + s[i]) & 255;
			Swap(s, i, j);
			result.Append((char)(_in[n] ^ s[(s[i] + s[j]) & 255]));
		}
		
		return result.ToString();
	}
	
	private static void Swap(int[] _s, int _i, int _j)
	{
		int temp = _s[_i];
		_s[_i] = _s[_j];
		_s[_j] = temp;
	}
}
