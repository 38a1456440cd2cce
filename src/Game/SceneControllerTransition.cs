using UnityEngine;
using UnityEngine.UI;

namespace Fruitomation.Game
{
	/// <summary>
	/// Black wipe panel. OnCreation must run before the first Update, or Rect is null.
	/// </summary>
	public class SceneControllerTransition : MonoBehaviour
	{
		private RectTransform CanvasRect;
		private Canvas AttachedCanvas;
		private RectTransform Rect;

		// ReSharper disable once InconsistentNaming
		public float LerpValue = 0;
		
		public bool GoingUp = false;

		/// <summary>
		/// Must be called once to prepare the class
		/// </summary>
		/// <param name="canvas">Canvas to attach to</param>
		public void OnCreation(Canvas canvas)
		{
			Image image = gameObject.AddComponent<Image>();
			
			image.color = Color.black;
			// Blocks clicks on UI behind the covered area.
			image.raycastTarget = true;
			
			CanvasRect = canvas.GetComponent<RectTransform>();
			Rect = transform.GetComponent<RectTransform>();

			AttachedCanvas = canvas;
		}
		
		private void Update()
		{
			// Anchored at the canvas bottom or top edge. At LerpValue 0.5 it covers half the
			// screen, and at 1 all of it.
			Rect.anchoredPosition = GoingUp ? new Vector2(0, CanvasRect.sizeDelta.y / 2) : new Vector2(0, -(CanvasRect.sizeDelta.y / 2));
			Rect.sizeDelta = new Vector2(CanvasRect.sizeDelta.x, CanvasRect.sizeDelta.y * LerpValue * 2);
		}
	}
}
