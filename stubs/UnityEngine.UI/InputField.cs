// Stand-in for UnityEngine.UI.InputField (the Unity engine is not available here).
using System.Text;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		private string m_Text = string.Empty;

		public OnValidateInput onValidateInput { get; set; }

		// Never null, as in Unity. Set from code, no validation runs.
		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		// What the user types (the host sends it): replaces the text, each character going
		// through onValidateInput; a '\0' from it drops the character. Only a shown, enabled,
		// interactable field takes it. Returns whether it was taken.
		public bool Enter(string typed)
		{
			if (!IsInteractable())
			{
				return false;
			}
			StringBuilder sb = new StringBuilder();
			foreach (char c in typed ?? string.Empty)
			{
				char added = onValidateInput != null ? onValidateInput(sb.ToString(), sb.Length, c) : c;
				if (added != '\0')
				{
					sb.Append(added);
				}
			}
			m_Text = sb.ToString();
			return true;
		}
	}
}
