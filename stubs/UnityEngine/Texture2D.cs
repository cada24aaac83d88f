// Stand-in for UnityEngine.Texture2D and UnityEngine.TextureFormat (the Unity engine is not available here).
// Pixels are not decoded: LoadImage only takes the bytes.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
		{
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			return true;
		}
	}
}
