// Stand-in for the Unity engine's player loop (the Unity engine is not available here). The host and the
// tests drive the engine through this class: frames, simulated time, the frame thread's task scheduler
// and synchronization context, the scene's root objects and the settings that Unity would take from the device.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
		static readonly FrameScheduler s_Scheduler = new FrameScheduler();
		static readonly FrameContext s_Context = new FrameContext();
		[ThreadStatic]
		static bool t_InFrame;
		internal static double s_Time;
		internal static float s_DeltaTime;
		internal static int s_Frame;
		internal static bool s_InEndOfFrame;
		static string s_ResourcesRoot;
		static string s_PersistentDataPath;

		// Simulated seconds per frame.
		public static float FrameStep { get; set; } = 1f / 30f;

		// Folder read by Resources.Load: env GAME_RESOURCES, else the first src/Resources above the program.
		public static string ResourcesRoot
		{
			get
			{
				if (s_ResourcesRoot == null)
				{
					s_ResourcesRoot = Environment.GetEnvironmentVariable("GAME_RESOURCES");
					for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); s_ResourcesRoot == null && d != null; d = d.Parent)
					{
						string candidate = Path.Combine(d.FullName, "src", "Resources");
						if (Directory.Exists(candidate))
						{
							s_ResourcesRoot = candidate;
						}
					}
				}
				return s_ResourcesRoot;
			}
			set { s_ResourcesRoot = value; Resources.ClearCache(); }
		}

		// Application.persistentDataPath: env GAME_DATA_DIR, else ~/.local/share/game.
		public static string PersistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					s_PersistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					if (string.IsNullOrEmpty(s_PersistentDataPath))
					{
						string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
						s_PersistentDataPath = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "game");
					}
				}
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}

		// Application.dataPath: env GAME_DATA_PATH, else the folder "Data" inside PersistentDataPath.
		public static string DataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				return string.IsNullOrEmpty(env) ? Path.Combine(PersistentDataPath, "Data") : env;
			}
		}

		// Application.version.
		public static string Version { get; set; } = "1.0.0";

		// Urls given to Application.OpenURL, in order.
		public static readonly List<string> OpenedUrls = new List<string>();

		// Messages of Debug.LogError and Debug.LogException (including exceptions thrown by messages and coroutines).
		public static readonly List<string> Errors = new List<string>();

		// Where Debug writes its lines; null keeps them quiet.
		public static TextWriter LogWriter { get; set; } = Console.Error;

		// Placeholder objects this deep (or deeper) get no placeholders of their own (Placeholders.cs).
		public static int PlaceholderDepth { get; set; } = 3;

		// Actions posted here run on the frame thread during the next Tick (or the current one, when posted
		// while Tick runs queued work). Code run by Tick or Run sees the frame scheduler as
		// TaskScheduler.Current, so a ContinueWith without a scheduler also comes back to the frame thread.
		public static void Post(Action action)
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}, CancellationToken.None, TaskCreationOptions.None, s_Scheduler);
		}

		// Runs the action now as frame-thread work (TaskScheduler.Current is the frame scheduler while it runs).
		public static void Run(Action action)
		{
			if (t_InFrame)
			{
				action();
				return;
			}
			t_InFrame = true;
			SynchronizationContext outer = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(s_Context);
			try
			{
				Task task = new Task(action);
				task.RunSynchronously(s_Scheduler);
				if (task.IsFaulted)
				{
					ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
				}
			}
			finally
			{
				t_InFrame = false;
				SynchronizationContext.SetSynchronizationContext(outer);
			}
		}

		// The scene's root objects (prefabs loaded by Resources are not in the scene).
		public static IEnumerable<GameObject> Roots
		{
			get
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in s_Objects)
				{
					if (!go.m_Destroyed && go.m_InScene && (object)go.m_Transform.m_Parent == null)
					{
						roots.Add(go);
					}
				}
				return roots;
			}
		}

		// One frame: queued work, Start, Update, coroutines, animation ends, LateUpdate, end-of-frame
		// coroutines, then the Destroy calls that are due.
		public static void Tick()
		{
			Run(Frame);
		}

		// Frames of FrameStep until that many simulated seconds have passed.
		public static void Advance(float seconds)
		{
			double end = s_Time + seconds - 1e-6;
			while (s_Time < end)
			{
				Tick();
			}
		}

		// The app goes to the background (true) or comes back (false): OnApplicationPause(bool) to every
		// script on an active object.
		public static void Pause(bool paused)
		{
			Run(() =>
			{
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Destroyed || !mb.m_Awoken || !mb.m_GameObject.activeInHierarchy)
					{
						continue;
					}
					System.Reflection.MethodInfo m = Lifecycle.FindMethod(mb.GetType(), "OnApplicationPause", new Type[] { typeof(bool) });
					if (m != null)
					{
						Lifecycle.Invoke(m, mb, new object[] { paused });
					}
				}
			});
		}

		// The key (the Android back key is KeyCode.Escape) goes down during the next frame: Input.GetKeyDown.
		public static void PressKey(KeyCode key)
		{
			Input.Press(key);
		}

		// Forgets every object (no messages are sent), queued work, time and recorded state.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
				}
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_PendingDestroy.Clear();
			Coroutines.Clear();
			Animator.s_Playing.Clear();
			s_Scheduler.Clear();
			Resources.ClearCache();
			OpenedUrls.Clear();
			Errors.Clear();
			Lifecycle.s_Suspend = 0;
			s_Time = 0;
			s_DeltaTime = 0f;
			s_Frame = 0;
			s_InEndOfFrame = false;
			Input.Clear();
		}

		static void Frame()
		{
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Frame++;
			s_DeltaTime = FrameStep;
			s_Time += FrameStep;
			Input.NextFrame();
			for (int i = 0; i < 100000 && s_Scheduler.RunOne(); i++)
			{
			}
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Started && mb.m_OnEnableSent && !mb.m_Destroyed)
				{
					mb.m_Started = true;
					Lifecycle.Send(mb, "Start");
				}
			}
			SendToRunning("Update");
			Coroutines.Resume();
			Animator.EndClips();
			SendToRunning("LateUpdate");
			s_InEndOfFrame = true;
			Coroutines.Resume();
			s_InEndOfFrame = false;
			DestroyDue();
		}

		static void SendToRunning(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started && mb.m_OnEnableSent && !mb.m_Destroyed)
				{
					Lifecycle.Send(mb, message);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, s_Time + t));
		}

		static void DestroyDue()
		{
			while (true)
			{
				List<KeyValuePair<Object, double>> due = s_PendingDestroy.FindAll(p => p.Value <= s_Time + 1e-6);
				if (due.Count == 0)
				{
					return;
				}
				s_PendingDestroy.RemoveAll(p => p.Value <= s_Time + 1e-6);
				foreach (KeyValuePair<Object, double> p in due)
				{
					Lifecycle.DestroyNow(p.Key);
				}
			}
		}

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
		}

		// GameObject.Find: the first active object with that name (depth first from the roots), or a path
		// of names from a root.
		internal static GameObject FindActive(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject root in Roots)
			{
				GameObject found = parts.Length == 1 ? FindByName(root, name) : FindByPath(root, parts);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		static GameObject FindByName(GameObject go, string name)
		{
			if (!go.activeInHierarchy)
			{
				return null;
			}
			if (go.name == name)
			{
				return go;
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				GameObject found = FindByName(child.m_GameObject, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		static GameObject FindByPath(GameObject root, string[] parts)
		{
			if (root.name != parts[0] || !root.activeInHierarchy)
			{
				return null;
			}
			GameObject current = root;
			for (int i = 1; i < parts.Length && current != null; i++)
			{
				GameObject next = null;
				foreach (Transform child in current.m_Transform.m_Children)
				{
					if (child.m_GameObject.name == parts[i] && child.m_GameObject.activeInHierarchy)
					{
						next = child.m_GameObject;
						break;
					}
				}
				current = next;
			}
			return current;
		}

		// Unity's main-thread synchronization context: what is posted to it runs on the frame thread.
		sealed class FrameContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				Engine.Post(() => d(state));
			}
		}

		sealed class FrameScheduler : TaskScheduler
		{
			readonly ConcurrentQueue<Task> m_Queue = new ConcurrentQueue<Task>();

			public override int MaximumConcurrencyLevel { get { return 1; } }

			protected override void QueueTask(Task task)
			{
				m_Queue.Enqueue(task);
			}

			protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
			{
				return t_InFrame && TryExecuteTask(task);
			}

			protected override IEnumerable<Task> GetScheduledTasks()
			{
				return m_Queue.ToArray();
			}

			internal bool RunOne()
			{
				Task task;
				if (!m_Queue.TryDequeue(out task))
				{
					return false;
				}
				TryExecuteTask(task);
				return true;
			}

			internal void Clear()
			{
				Task task;
				while (m_Queue.TryDequeue(out task))
				{
				}
			}
		}
	}
}
