/*
 * Holds the single current game state in a static instance and exposes it through static members.
 * UI and gameplay code read it each frame and write it from button handlers. The instance is set
 * in Awake, so State must not be used before that.
 */
using PashaBibko.Pacore.Attributes;
using UnityEngine;

namespace Fruitomation.Global
{
    [CreateInstanceOnStart]
    public class GameStateController : MonoBehaviour
    {
        private static GameStateController Instance;

        [SerializeField, InspectorReadOnly("Game State")]
        private GameState InternalState;

        public static GameState State 
        {
            get => Instance.InternalState;
            // Only a real change is logged and stored. Setting the same state again does nothing.
            set
            {
                if (Instance.InternalState != value)
                {
                    Debug.Log($"Changing state from [{Instance.InternalState}] to [{value}]");
                    Instance.InternalState = value;
                }
            }
        }

        public static bool Is(GameState state)
            => State == state;

        private void Awake()
        {
            // The first instance to wake wins. A later one logs an error and leaves the stored
            // instance and state alone.
            if (Instance != null)
            {
                Debug.LogError($"Cannot have multiple instances of [{nameof(GameStateController)}]");
                return;
            }

            InternalState = GameState.Default;
            Instance = this;
        }
    }
}
