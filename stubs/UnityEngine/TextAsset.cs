// Stand-in for UnityEngine.TextAsset (the Unity engine is not available here): the content of a file under Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this(new byte[0])
		{
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }

		public override string ToString()
		{
			return text;
		}
	}
}
