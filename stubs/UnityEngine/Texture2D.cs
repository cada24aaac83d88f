// Stand-in for UnityEngine.Texture2D and UnityEngine.TextureFormat (the Unity engine is not available here).
// Pixels are not decoded: LoadImage keeps the encoded bytes and takes the size from a PNG or JPEG header.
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
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
		{
		}

		// The encoded image given to LoadImage.
		public byte[] imageBytes { get; private set; }

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			imageBytes = data;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
			}
			else if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				// JPEG: walk the segments up to a start-of-frame marker, which holds height then width.
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					byte marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = BigEndian(data, i + 5, 2);
						width = BigEndian(data, i + 7, 2);
						break;
					}
					i += 2 + BigEndian(data, i + 2, 2);
				}
			}
			return true;
		}

		static int BigEndian(byte[] data, int offset, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++)
			{
				value = (value << 8) | data[offset + i];
			}
			return value;
		}
	}
}
