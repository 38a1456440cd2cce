/*
 * Holds the player's money as a double in a static instance and exposes static members to read it,
 * add to it, and spend it. The instance is set in Awake, so the static members need that to have
 * run first.
 */
using PashaBibko.Pacore.Attributes;
using UnityEngine;

namespace Fruitomation.Global
{
    [CreateInstanceOnStart]
    public class MoneyController : MonoBehaviour
    {
        private static MoneyController Instance;

        [SerializeField, InspectorReadOnly("Current Money")]
        private double InternalCurrentMoney;

        public static double Current => Instance.InternalCurrentMoney;

        public static void Add(double amount)
        {
            // There is no floor here, so a negative amount can lower money below zero. Only CanBuy
            // keeps money at zero or above.
            Instance.InternalCurrentMoney += amount;
        }

        /// <summary>
        /// Checks and deducts in one step. Money may come down to zero, so 10 can buy a cost of 10.
        /// </summary>
        public static bool CanBuy(double amount)
        {
            var result = Instance.InternalCurrentMoney - amount;
            if (result >= 0.0)
            {
                Instance.InternalCurrentMoney = result;
                return true;
            }
            return false;
        }

        private void Awake()
        {
            // The first instance to wake wins. A later one only logs an error.
            if (Instance != null)
            {
                Debug.LogError($"Cannot have multiple instances of [{nameof(MoneyController)}]");
                return;
            }

            Instance = this;
        }
    }
}
