using UnityEngine;
using RalraLia;

namespace TormeRix.UI
{
    /// <summary>
    /// The warning shown in the last seconds of a boss fight.
    /// </summary>
    public class UIBossWarning : ManualSingletonMono<UIBossWarning>
    {
        public GameObject WarningObject;

        public void ShowWarning(bool isShow, object[] args = null)
        {
            WarningObject.SetActive(isShow);
        }
    }
}
