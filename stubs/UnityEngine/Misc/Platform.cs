// Stand-in for Unity's platform bridges and small services (not Unity's code): the Android Java
// bridge (no Java here: calls return default values), Android permissions (not granted),
// Profiler (the process's figures), Assert (throws AssertionException on failure), Network.player
// and Font.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		protected AndroidJavaObject() { }
		protected string className;
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { this.className = className; }
	}

	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
		public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }
	}

	public struct NetworkPlayer
	{
		/// <summary>
		/// Always the loopback address in this stub, unlike Unity, which reports this machine's
		/// address.
		/// </summary>
		public string ipAddress { get { return "127.0.0.1"; } }
	}

	public class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; }
		/// <summary>
		/// These sizes, like lineHeight below, are fixed here rather than read from the font as
		/// Unity does.
		/// </summary>
		public int fontSize { get { return 16; } }
		public bool dynamic { get { return true; } }
		public int lineHeight { get { return 18; } }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}
	public class UnassignedReferenceException : Exception { public UnassignedReferenceException() { } public UnassignedReferenceException(string message) : base(message) { } }
}

namespace UnityEngine.Android
{
	public struct Permission
	{
		public const string Camera = "android.permission.CAMERA";
		public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";
	}
}

namespace UnityEngine.Profiling
{
	public sealed class Profiler
	{
		public static bool enabled { get; set; }
		public static long GetMonoUsedSizeLong() { return GC.GetTotalMemory(false); }
		/// <summary>
		/// Samples are not recorded in this stub and enabled has no effect, unlike Unity's
		/// profiler.
		/// </summary>
		public static void BeginSample(string name) { }
		public static void BeginSample(string name, Object targetObject) { }
		public static void EndSample() { }
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage != null ? message + "\n" + userMessage : message) { }
	}

	/// <summary>
	/// These checks always run here, whereas Unity's Assert methods are conditional on
	/// UNITY_ASSERTIONS and drop out of builds without it.
	/// </summary>
	public static class Assert
	{
		public static bool raiseExceptions = true;
		static void Fail(string message, string userMessage)
		{
			if (raiseExceptions) throw new AssertionException(message, userMessage);
			Debug.LogAssertion(message + (userMessage != null ? "\n" + userMessage : ""));
		}
		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition) { IsFalse(condition, null); }
		public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
		public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
		public static void IsNull<T>(T value, string message) where T : class
		{
			var o = value as Object;
			bool isNull = o is Object ? o == null : value == null;
			if (!isNull) Fail("Value was not Null", message);
		}
		public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }
		public static void IsNotNull<T>(T value, string message) where T : class
		{
			var o = value as Object;
			bool isNull = o is Object ? o == null : value == null;
			if (isNull) Fail("Value was Null", message);
		}
		public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
		public static void AreEqual<T>(T expected, T actual, string message)
		{
			if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
		}
		public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
		public static void AreNotEqual<T>(T expected, T actual, string message)
		{
			if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
		}
		public static void AreApproximatelyEqual(float expected, float actual) { AreApproximatelyEqual(expected, actual, null); }
		public static void AreApproximatelyEqual(float expected, float actual, string message) { if (!Mathf.Approximately(expected, actual)) Fail("Values are not close enough.", message); }
	}
}
