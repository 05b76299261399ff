/*
 * Runs coroutines on one scene-level AnimationRunner and keeps a count per named group of the ones
 * still running. Parallel raises the group's count, starts a wrapper coroutine on that runner, and
 * the wrapper lowers the count after the inner coroutine finishes.
 */
using UnityEngine;
using BRIREVAN.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Collections;
using DG.Tweening;

namespace BRIREVAN.Animations {
	public class AnimationRunner: MonoBehaviour {
		// instance
		//--------------------
		static private AnimationRunner instance;

		/// <summary>
		/// Found lazily and cached; if none is in the scene this returns null and searches again on
		/// the next access.
		/// </summary>
		static public AnimationRunner Instance {
			get {
				if ( instance == null ) {
					Log.Debug( $"AnimationRunner.Instance.get looking for AnimationRunner" );
					instance = (AnimationRunner)FindObjectOfType( typeof( AnimationRunner ) );
				}

				return instance;
			}
		}
	}

	/// <summary>
	/// One instance per group name is kept in the static runners map, so every Parallel call with
	/// the same group string shares its count.
	/// </summary>
	public class RunnerInfo {
		//===========================================
		//	Static Functions
		//===========================================
		public static Dictionary<string, RunnerInfo> runners = new Dictionary<string, RunnerInfo>();

		//===========================================
		//	Methods
		//===========================================

		public int count;
	}

	public static class AnimationRunnerExtension {
		public static RunnerInfo Parallel( this IEnumerator coroutine, string group = "default" ) {
			if ( !RunnerInfo.runners.ContainsKey( group ) ) {
				RunnerInfo.runners[group] = new RunnerInfo();
			}
			RunnerInfo ri = RunnerInfo.runners[group];
			// Counted before the coroutine starts, so two calls on "default" give a count of 2
			// until both finish.
			ri.count++;
			AnimationRunner.Instance.StartCoroutine( DoParallel( coroutine, ri ) );
			return ri;
		}

		private static IEnumerator DoParallel( IEnumerator coroutine, RunnerInfo ri ) {
			// Waits for the nested coroutine to end, so the decrement happens only after it
			// completes.
			yield return AnimationRunner.Instance.StartCoroutine( coroutine );
			ri.count--;
		}
	}
}
