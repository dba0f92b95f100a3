/*
 * Lets the player choose between the local and cloud save. Init shows stage, gold and diamonds for
 * both side by side and wires the two buttons to one callback, which receives true for cloud and
 * false for local.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Manager;

namespace TormeRix.UI
{
    public class PopupLoadCloudSave : MonoBehaviour
    {
        public Text LocalStageText;
        public Text LocalGoldText;
        public Text LocalDiamondText;

        public Text CloudStageText;
        public Text CloudGoldText;
        public Text CloudDiamondText;

        public Button LocalButton;
        public Button CloudButton;

        public void Init(int cloudStage, BigInteger cloudGold, BigInteger cloudDiamond, System.Action<bool> onConfirm)
        {
            // Listeners are cleared first so repeated Init calls do not stack callbacks.
            CloudButton.onClick.RemoveAllListeners();
            CloudButton.onClick.AddListener(() => { if (onConfirm != null) onConfirm(true); });

            LocalButton.onClick.RemoveAllListeners();
            LocalButton.onClick.AddListener(() =>
            {
                // Only the local choice hides this object itself, after invoking the callback.
                if (onConfirm != null) onConfirm(false); gameObject.SetActive(false);
            });

            // Local values are read from GameDataManager once, when Init runs.
            LocalStageText.text = string.Format("Stage: {0}", SingletonMono<GameDataManager>.instance.GetCurrentLevel());
            LocalGoldText.text = string.Format("Gold: {0}", SingletonMono<GameDataManager>.instance.GetCurrentGold().ToDisplayString());
            LocalDiamondText.text = string.Format("Diamond: {0}", SingletonMono<GameDataManager>.instance.GetCurrentGem().ToDisplayString());

            CloudStageText.text = string.Format("Stage: {0}", cloudStage);
            CloudGoldText.text = string.Format("Gold: {0}", cloudGold.ToDisplayString());
            CloudDiamondText.text = string.Format("Diamond: {0}", cloudDiamond.ToDisplayString());
        }
    }
}
