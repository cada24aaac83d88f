// Stand-in for the Firebase core SDK for Unity (Firebase.FirebaseApp, DependencyStatus, InitializationException).
// Here every dependency is present: CheckDependencies answers Available and nothing throws InitializationException.
using System;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableOther
	}

	public enum InitResult
	{
		Success,
		FailedMissingDependency
	}

	public sealed class FirebaseApp
	{
		private FirebaseApp()
		{
		}

		public static DependencyStatus CheckDependencies()
		{
			return DependencyStatus.Available;
		}
	}

	public sealed class InitializationException : Exception
	{
		public InitResult InitResult { get; private set; }
	}
}
