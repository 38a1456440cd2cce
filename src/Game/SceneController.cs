using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fruitomation.Global;
using PashaBibko.Pacore.Attributes;

namespace Fruitomation.Game
{
	/// <summary>
	/// Script to handle changing scenes
	/// </summary>
	[CreateInstanceOnStart]
	public class SceneController : MonoBehaviour
	{
		/// <summary>
		/// Script instance to attach a scene animation too
		/// </summary>
		private SceneControllerTransition Transition;
		
		private static SceneController Instance;
		private const float FadeMultiplier = 4f; // Rate at which the fade occurs
		
		/// <summary>
		/// Builds its own overlay canvas and wipe child at runtime.
		/// </summary>
		private void Awake()
		{
			// Failsafe to prevent multiple being initialized
			if (Instance != null)
			{
				Debug.LogError("Multiple instances of [SceneController] cannot exist.");
				// A duplicate returns before building an overlay, and is left in place.
				return;
			}
			
			Instance = this;
			
			Canvas baseCanvas = gameObject.AddComponent<Canvas>();
			// Screen space overlay draws the wipe above all scene content.
			baseCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
			
			GameObject overlay = new GameObject("Overlay");
			overlay.transform.SetParent(baseCanvas.transform);
			
			Transition = overlay.AddComponent<SceneControllerTransition>();
			Transition.OnCreation(baseCanvas);

			// The first scene starts fully covered and uncovers after 2.5 real seconds.
			StartCoroutine(EndLoadInternal(2.5f));
		}

		/// <summary>
		/// Follows the IEnumerator pattern to animate scene change
		/// </summary>
		/// <param name="scene">Scene being loaded</param>
		private IEnumerator StartLoadInternal(string scene)
		{
			AsyncOperation operation = SceneManager.LoadSceneAsync(scene);

			if (operation == null)
			{
				// LoadSceneAsync gives null when the scene cannot be found.
				throw new ArgumentException($"Unknown scene [{scene}]");
			}
			
			// The old scene stays visible until the wipe has fully covered it.
			operation.allowSceneActivation = false; // Prevent it from activating itself
			
			// Once it has loaded it will run this
			operation.completed += _ => StartCoroutine(EndLoadInternal());
			
			Transition.GoingUp = false;
			// Gameplay freezes during the wipe. The fade uses unscaled time, and timeScale returns
			// to 1 only when the reveal ends.
			Time.timeScale = 0;

			float lerp = 0;

			while (lerp < 1)
			{
				// With a multiplier of 4, each half of the wipe takes about 0.25 seconds.
				lerp += Time.unscaledDeltaTime * FadeMultiplier;

				Transition.LerpValue = Mathf.Clamp01(lerp);
				yield return new WaitForEndOfFrame();
			}
			
			// Now the new scene is ready to activate
			operation.allowSceneActivation = true;
		}

		/// <summary>
		/// Follows the IEnumerator pattern to animate the end of a scene change
		/// </summary>
		/// <param name="waitTime">Time to wait before ending the scene</param>
		private IEnumerator EndLoadInternal(float waitTime = 0.2f)
		{
			Transition.LerpValue = 1;
			// Realtime wait is needed because timeScale is 0 here.
			yield return new WaitForSecondsRealtime(waitTime);
			
			Transition.GoingUp = true;

			float lerp = 0;

			while (lerp < 1)
			{
				lerp += Time.unscaledDeltaTime * FadeMultiplier;
				Transition.LerpValue = Mathf.Clamp01(1 - lerp);
				
				yield return new WaitForEndOfFrame();
			}

			Time.timeScale = 1;
		}

		/// <summary>
		/// Beings this animation
		/// </summary>
		/// <param name="scene">Scene being loaded</param>
		public static void StartLoadOf(string scene)
		{
			Instance.StartCoroutine(Instance.StartLoadInternal(scene));
		}
	}
}
