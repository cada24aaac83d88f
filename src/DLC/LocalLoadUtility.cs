/*
 * Loads the locally available DLC packs in parallel, one coroutine per pack started on the owner,
 * and tracks them by pack name. Each finished load is handed to the owner. If every tracked load
 * finishes, the timeout is cancelled and the callback gets true. If the timeout fires first, the
 * remaining loads are stopped and it gets false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DLC;

namespace DLC {
	public class LocalLoadUtility {

		private const float timeout = 3f;

		private DLCManager owner;
		private Coroutine timeoutTracker;
		private Dictionary<string, Coroutine> activeLoads;

		private UnityEngine.Events.UnityAction<bool> fullDownloadDone;

		public LocalLoadUtility(DLCManager owner, List<CSVData> data, UnityEngine.Events.UnityAction<bool> fullDownloadDone) {
			this.owner = owner;
			this.fullDownloadDone = fullDownloadDone;

			activeLoads = new Dictionary<string, Coroutine>();

			ParallelDownload(data);

			// With no available packs, OnPackDownloaded is never called, so this timeout ends the
			// run after three seconds with false.
			timeoutTracker = owner.StartCoroutine(CountTimeout());
		}

		private IEnumerator CountTimeout() {
			yield return new UnityEngine.WaitForSeconds(timeout);

			Debug.LogWarning("[DLCManager] ParallelDownloadUtility pruned operation because it exceed given timeout (" + timeout + ")");
			foreach (KeyValuePair<string, Coroutine> entry in activeLoads) { // foreach (key, value in dict) not supported in Unity, iterate by KeyValuePair
				owner.StopCoroutine(entry.Value);
			}

			if (fullDownloadDone != null) fullDownloadDone(false);
		}

		private void ParallelDownload(List<CSVData> csvData) {
			for (int i = 0; i < csvData.Count; i++) {
				DLCEntry entry = new DLCEntry(csvData[i]);

				if (entry.isAvailable) {
					IEnumerator job = entry.Load(OnPackDownloaded);
					// Two packs with the same name share one key, and only the later coroutine is
					// kept.
					activeLoads[entry.packName] = owner.StartCoroutine(job);
				}
			}
		}

		private void OnPackDownloaded(DLCEntry entry) {
			// A second load finishing under an already removed name only logs this warning.
			if (!activeLoads.ContainsKey(entry.packName)) {
				Debug.LogWarning("[DLCManager] Pack finished loading, but it doesn't exist in the tracker.");
				return;
			}
			activeLoads.Remove(entry.packName);
			owner.OnPackLoaded(entry);

			if (activeLoads.Count == 0) {
				owner.StopCoroutine(timeoutTracker);

				if (fullDownloadDone != null) fullDownloadDone(true);
			}
		}
	}
}
