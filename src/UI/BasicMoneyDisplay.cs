/*
 * Shows the current money total in a UI text field, rewritten each frame from
 * MoneyController.Current.
 */
using UnityEngine;
using UnityEngine.UI;
using Fruitomation.Global;

namespace Fruitomation.UI
{
    public class BasicMoneyDisplay : MonoBehaviour
    {
        [SerializeField]
        private Text MoneyText;

        // Update is called once per frame
        void Update()
        {
            // F1 gives one decimal place, so 12.345 displays as "Current Money: 12.3".
            MoneyText.text = ("Current Money: " + string.Format("{0:F1}", MoneyController.Current));
        }
    }
}
