/*
 * Tracks asset operations in progress in static state and raises events when an operation starts,
 * each frame while any are running, and when one finishes. AddOperation appends to the shared list
 * and fires the start event. Each frame, Update on a scene instance polls every operation, removes
 * those whose Update returns false, and fires the finished event of every registered type the
 * operation is assignable to. Finished listeners are grouped by type: m_OperationFinishedEvents
 * holds the events and m_OperationTypes holds the types that Update checks. The scene helpers wrap
 * SceneManager's async calls in NamedAsyncOperation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace EvdeMex.App.ReversiD.Assets
{
	public class AssetOperationManager : MonoBehaviour
	{
		#region MonoBehaviour Methods

		private void Update ()
		{
			// The progress event fires before this frame's removals, so listeners still see
			// operations that finish in this pass.
			if (inProgress)
				m_OperationProgressEvent.Invoke(m_InProgressOperations);

			var pos = 0;

			// pos only advances when an operation is kept. After RemoveAt, the next item shifts
			// into pos. For example, with [A, B], if A finishes then B moves to index 0 and is
			// still checked in the same pass.
			while(pos < m_InProgressOperations.Count)
			{
				var operation = m_InProgressOperations[pos];

				if(operation.Update())
					++pos;
				else
				{
					m_InProgressOperations.RemoveAt(pos);

					for(int i = 0, c = m_OperationTypes.Count; i < c; ++i)
					{
						var type = m_OperationTypes[i];

						// Matching uses IsAssignableFrom, so a listener registered for a base type
						// also hears derived operations. A listener on AssetAsyncOperation itself
						// hears every finished operation.
						if(type.IsAssignableFrom(operation.GetType()))
							m_OperationFinishedEvents[type].Invoke(operation);
					}
				}
			}
		}

		#endregion

		#region public Methods

		public static bool inProgress
		{
			get
			{
				return m_InProgressOperations.Count > 0;
			}
		}

		public static bool inVisibleProgress
		{
			get
			{
				// An operation counts as visible only when its name is not null.
				return m_InProgressOperations.Exists
				(
					operation => operation.name != null
				);
			}
		}

		public static void AddFinishedEventListener <T> (UnityAction<AssetAsyncOperation> listener) where T : AssetAsyncOperation
		{
			// The first registration for T creates its event and records T in m_OperationTypes.
			// Types not in that list are never checked in Update.
			var typeExists = m_OperationFinishedEvents.TryGetValue(typeof(T), out AssetOperationEvent events);

			if(!typeExists)
			{
				events = new AssetOperationEvent();

				m_OperationFinishedEvents.Add(typeof(T), events);
				m_OperationTypes.Add(typeof(T));
			}

			events.AddListener(listener);
		}

		public static void RemoveFinishedEventListener <T> (UnityAction<AssetAsyncOperation> listener) where T : AssetAsyncOperation
		{
			var typeExists = m_OperationFinishedEvents.TryGetValue(typeof(T), out AssetOperationEvent events);

			// For an unregistered type this does nothing. A type stays registered even after its
			// last listener is removed.
			if(typeExists)
				events.RemoveListener(listener);
		}

		internal static void AddOperation (AssetAsyncOperation operation)
		{
			m_InProgressOperations.Add(operation);
			m_OperationStartEvent.Invoke(operation);
		}

		public static void AddStartEventListener (UnityAction<AssetAsyncOperation> listener)
		{
			m_OperationStartEvent.AddListener(listener);
		}

		public static void RemoveStartEventListener (UnityAction<AssetAsyncOperation> listener)
		{
			m_OperationStartEvent.RemoveListener(listener);
		}

		public static void AddProgressEventListener (UnityAction<List<AssetAsyncOperation>> listener)
		{
			m_OperationProgressEvent.AddListener(listener);
		}

		public static void RemoveProgressEventListener (UnityAction<List<AssetAsyncOperation>> listener)
		{
			m_OperationProgressEvent.RemoveListener(listener);
		}

		public static NamedAsyncOperation LoadSceneAsync (string sceneName, LoadSceneMode mode)
		{
			var operation = new NamedAsyncOperation(string.Format("シーン「{0}」をロード中", sceneName), SceneManager.LoadSceneAsync(sceneName, mode));

			return operation;
		}

		public static NamedAsyncOperation UnloadSceneAsync (string sceneName)
		{
			var currentScene = SceneManager.GetSceneByName(sceneName);

			// Returns null when no loaded scene has this name, so callers must check for null.
			if(!currentScene.IsValid())
				return null;

			var operation = new NamedAsyncOperation(string.Format("シーン「{0}」をアンロード中", sceneName), SceneManager.UnloadSceneAsync(sceneName));

			return operation;
		}

		/// <summary>
		/// As an iterator, this calls createOperation only on the first MoveNext, not when the
		/// method is called. It then polls keepWaiting once per frame.
		/// </summary>
		public static IEnumerator CreateOperationAndWait (Func<CustomYieldInstruction> createOperation)
		{
			var operation = createOperation();

			while(operation.keepWaiting)
				yield return null;
		}

		/// <summary>
		/// Same as the overload above, but polls isDone of a Unity AsyncOperation.
		/// </summary>
		public static IEnumerator CreateOperationAndWait (Func<AsyncOperation> createOperation)
		{
			var operation = createOperation();

			while(!operation.isDone)
				yield return null;
		}

		#endregion

		#region Internal Fields

		/// <summary>
		/// Shared by every manager instance, in the order operations were added.
		/// </summary>
		internal static List<AssetAsyncOperation> m_InProgressOperations = new List<AssetAsyncOperation>();

		#endregion

		#region Private Fields

		private static AssetOperationEvent m_OperationStartEvent = new AssetOperationEvent();

		private static AssetOperationsEvent m_OperationProgressEvent = new AssetOperationsEvent();

		/// <summary>
		/// One finished event per registered operation type.
		/// </summary>
		private static Dictionary<Type, AssetOperationEvent> m_OperationFinishedEvents = new Dictionary<Type, AssetOperationEvent>();

		private static List<Type> m_OperationTypes = new List<Type>();

		#endregion
	}
}
