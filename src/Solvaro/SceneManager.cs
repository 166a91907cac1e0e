using System;
using System.Collections;
using UniRx;
using UnityEngine;

namespace Solvaro
{
	/// <summary>
	/// Marks the root of a loaded scene (the menu or the game scene) and tells when that scene's first
	/// frame is behind it. Scene roots that need it carry this component next to their own manager.
	/// </summary>
	public class SceneManager : MonoBehaviour
	{
		#region static

		/// <summary>
		/// The scene manager awoken last; cleared again when it is destroyed.
		/// </summary>
		static ReactiveProperty<SceneManager> msCurrent = new ReactiveProperty<SceneManager>();

		/// <summary>
		/// Emits the manager of the next scene to start and completes. The manager that is current when
		/// this is read is left out, so it must be read before the old scene is torn down and the new one
		/// loaded. A subscriber that arrives after the new scene has awoken still gets its manager.
		/// </summary>
		public static IObservable<SceneManager> NextScene
		{
			get
			{
				SceneManager current = msCurrent.Value;
				return msCurrent.Where(scene => scene != null && scene != current).First();
			}
		}

		#endregion

		ReactiveProperty<bool> mFirstFramePassed = new ReactiveProperty<bool>(false);
		bool mFirstFrameRendered;
		bool mDelayFirstFrame;

		/// <summary>
		/// Emits this manager once the scene's first frame has been rendered and no delay holds it back,
		/// then completes. Late subscribers get it at once.
		/// </summary>
		public IObservable<SceneManager> AfterFirstFrame
		{
			get { return mFirstFramePassed.Where(passed => passed).Select(_ => this).First(); }
		}

		/// <summary>
		/// While delayed, the end of the first frame is not announced; lifting the delay after that frame
		/// announces it at once. Callable before this component's Awake.
		/// </summary>
		public void DelayFirstFrame(bool delay)
		{
			mDelayFirstFrame = delay;
			UpdateFirstFrame();
		}

		void Awake()
		{
			msCurrent.Value = this;
		}

		IEnumerator Start()
		{
			yield return new WaitForEndOfFrame();

			mFirstFrameRendered = true;
			UpdateFirstFrame();
		}

		void OnDestroy()
		{
			if (msCurrent.Value == this)
				msCurrent.Value = null;
		}

		void UpdateFirstFrame()
		{
			if (mFirstFrameRendered && !mDelayFirstFrame)
				mFirstFramePassed.Value = true;
		}
	}
}
