/*
 * Checks the engine loop against Unity behaviour: WaitForSeconds in simulated time, the order of
 * MonoBehaviour messages, and Destroy taking effect at the end of the frame. Each test calls
 * Engine.Reset first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in is one global state: these tests share a collection so they do not run in parallel.
[Collection("Engine")]
public class EngineTests
{
	/// <summary>
	/// Logs each message it receives and the time at which its coroutine resumes; -1 means it has
	/// not resumed yet.
	/// </summary>
	class Recorder : MonoBehaviour
	{
		public readonly List<string> calls = new List<string>();
		public float resumedAt = -1f;

		void Awake() { calls.Add("Awake"); }
		void OnEnable() { calls.Add("OnEnable"); }
		void Start() { calls.Add("Start"); }
		void Update() { calls.Add("Update"); }

		public IEnumerator WaitOneSecond()
		{
			yield return new WaitForSeconds(1f);
			resumedAt = Time.time;
		}
	}

	[Fact]
	public void WaitForSecondsResumesAfterThatMuchSimulatedTime()
	{
		Engine.Reset();
		Recorder r = new GameObject("R").AddComponent<Recorder>();
		r.StartCoroutine(r.WaitOneSecond());

		Engine.Advance(0.9f);
		Assert.Equal(-1f, r.resumedAt);

		Engine.Advance(0.2f);
		// The resume falls on a frame boundary, so it may land up to one FrameStep after 1 second.
		Assert.InRange(r.resumedAt, 1f - 1e-4f, 1f + Engine.FrameStep);
	}

	[Fact]
	public void MessagesComeInUnityOrder()
	{
		Engine.Reset();
		Recorder r = new GameObject("R").AddComponent<Recorder>();
		Assert.Equal(new[] { "Awake", "OnEnable" }, r.calls);

		Engine.Tick();
		Engine.Tick();
		Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "Update" }, r.calls);
	}

	[Fact]
	public void DestroyedObjectEqualsNullAfterTheFrame()
	{
		Engine.Reset();
		GameObject go = new GameObject("Doomed");
		Object.Destroy(go);
		// Destroy is deferred, so the object still compares non-null until the next Tick.
		Assert.True(go != null);

		Engine.Tick();
		Assert.True(go == null);
		Assert.False(go);
	}
}
