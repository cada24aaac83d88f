// Stand-in for UnityEngine.UI.Text (the Unity engine is not available here).
using System;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string m_Text = string.Empty;

		public Font font { get; set; }
		public int fontSize { get; set; } = 14;

		// Never null, as in Unity.
		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		// No font metrics here: a line is fontSize high and a character half as wide; lines wrap
		// at the width of the rect when it has one.
		public float preferredHeight
		{
			get
			{
				RectTransform rt = rectTransform;
				float width = rt != null ? rt.rect.width : 0f;
				int charsPerLine = Math.Max(1, (int)(width / (fontSize * 0.5f)));
				int lines = 0;
				foreach (string line in m_Text.Split('\n'))
				{
					lines += width > 0f ? Math.Max(1, (line.Length + charsPerLine - 1) / charsPerLine) : 1;
				}
				return lines * fontSize;
			}
		}
	}
}
