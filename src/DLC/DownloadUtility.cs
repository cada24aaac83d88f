using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DLC;

namespace DLC {
	/// <summary>
	/// Downloads or refreshes the listed packs on the owner's coroutine runner, then prunes entries
	/// not in the list and reports true.
	/// </summary>
	public class DownloadUtility {

		private DLCManager owner;
		private UnityEngine.Events.UnityAction<bool> fullDownloadDone;
		
		public DownloadUtility(DLCManager owner, List<CSVData> data, UnityEngine.Events.UnityAction<bool> fullDownloadDone) {
			this.owner = owner;
			this.fullDownloadDone = fullDownloadDone;

			// Supporting multiple packs, just pass a list of entries
			owner.StartCoroutine(Download(data));
		}
		
		/// <summary>
		/// Coroutine to download packs one by one.
		/// </summary>
		private IEnumerator Download(List<CSVData> data) {
			List<DLCEntry> newEntries = new List<DLCEntry>();
			
			// Check for updates, remove unavailable asset, etc
			// Add new dlc pack if it's unavailable
			for (int i=0; i<data.Count; i++) {
				DLCEntry newEntry = new DLCEntry(data[i]);
				// Packs are matched by packName only, so two rows with the same name resolve to
				// the same existing entry.
				DLCEntry oldEntry = owner.entries.Find(y => (y.packName == newEntry.packName));
				
				if (oldEntry == null) { // Newly added dlc pack
					yield return newEntry.Download(owner.dlcFolderRef, null);
					owner.OnPackLoaded(newEntry);
				}
				else if (oldEntry.ShouldUpdate(newEntry)) { // Sync with new update
					oldEntry.UpdateFrom(newEntry);
				}
				else if (!oldEntry.isAvailable) { // Re-download packs that no longer exists locally
					yield return oldEntry.Download(owner.dlcFolderRef, null);
				}
				// Every listed pack is added, including updated or existing ones, so the orphan
				// check keeps all of them.
				newEntries.Add(newEntry);
			}

			DoOrphanCheck(newEntries);
			
			// Reports true even if individual downloads failed; no error path is shown here.
			if (fullDownloadDone != null) fullDownloadDone(true);
		}

		/// <summary>
		/// Orphans are collected first and removed afterwards, since removing from owner.entries
		/// inside its ForEach would modify the list during iteration.
		/// </summary>
		private void DoOrphanCheck(List<DLCEntry> newEntries) {
			List<DLCEntry> orphans = new List<DLCEntry>();
			owner.entries.ForEach(x => {
				DLCEntry match = newEntries.Find(y => (x.packName == y.packName));
				if (match == null) {
					orphans.Add(x);
				}
			});
			// Remove entries that doesn't exist anymore. Only clean them from internal entry list.
			if (orphans.Count > 0) {
				Debug.Log("[DLCManager] Will clear " + orphans.Count + " orphan DLC packs.");
				orphans.ForEach(x => {
					Debug.Log("[DLCManager] Orphan pack: " + x.packName);
					owner.entries.Remove(x);
				});
			}
		}
	}
}
