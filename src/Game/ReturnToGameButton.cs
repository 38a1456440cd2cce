/*
 * Makes the attached Button load GameScene through SceneController's fade transition.
 */
using Fruitomation.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Fruitomation.Game
{
	public class ReturnToGameButton : MonoBehaviour
	{
		private void Awake()
		{
			GetComponent<Button>().onClick.AddListener(() => SceneController.StartLoadOf("GameScene"));
		}
	}
}
