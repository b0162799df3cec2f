using System.Text;

/// <summary>
/// Turns downloaded bytes into what MyLoader keeps. The data is plain: nothing is decrypted.
/// </summary>
public class DecodeDAE
{
	public static string DecodeOpenBytes(byte[] bytes)
	{
		return Encoding.UTF8.GetString(bytes);
	}

	public static byte[] DecodeOnlyBytes(byte[] bytes)
	{
		return bytes;
	}

	public static byte[] DecodeImagesBytes(byte[] bytes, out int width, out int height, out bool isCrypted)
	{
		width = 2;
		height = 2;
		isCrypted = false;
		return bytes;
	}
}
