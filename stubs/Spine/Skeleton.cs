// Stand-in for the Spine runtime's Skeleton, Attachment and RegionAttachment (spine-csharp is not available here).
// Plain data: a skeleton holds, per slot name, the attachments it can show, by attachment name.
// Whoever builds a skeleton (the game's own graphics code) fills it with AddAttachment.
using System.Collections.Generic;

namespace Spine
{
	public abstract class Attachment
	{
		protected Attachment(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>A textured rectangle (the region's size in pixels, taken from its atlas).</summary>
	public class RegionAttachment : Attachment
	{
		public RegionAttachment(string name) : base(name)
		{
		}

		public float Width { get; set; }

		public float Height { get; set; }
	}

	public class Skeleton
	{
		private readonly Dictionary<string, Dictionary<string, Attachment>> slots = new Dictionary<string, Dictionary<string, Attachment>>();

		public void AddAttachment(string slotName, Attachment attachment)
		{
			Dictionary<string, Attachment> slot;
			if (!slots.TryGetValue(slotName, out slot))
			{
				slot = new Dictionary<string, Attachment>();
				slots[slotName] = slot;
			}
			slot[attachment.Name] = attachment;
		}

		/// <summary>The named attachment of the named slot, or null when there is none.</summary>
		public Attachment GetAttachment(string slotName, string attachmentName)
		{
			Dictionary<string, Attachment> slot;
			Attachment attachment;
			if (slotName != null && attachmentName != null && slots.TryGetValue(slotName, out slot) && slot.TryGetValue(attachmentName, out attachment))
			{
				return attachment;
			}
			return null;
		}
	}
}
