using System;
using System.Globalization;
using UnityEngine;
using RalraLia;
using TormeRix.Config;

namespace TormeRix.Manager
{
    /// <summary>
    /// Pays the gold earned while the game was closed. The last time played is kept in the
    /// settings save; the gold waits for the player to press the offline-gold button.
    /// </summary>
    public class OfflineGold : SingletonMono<OfflineGold>
    {
        /// <summary>
        /// Multiplies the offline gold; rewards add to it (0.5 is +50 %).
        /// </summary>
        public float OfflineGoldModifier = 1;

        public event CustomDelegate.void_None OnHasOfflineGold;

        private BigInteger mOfflineGold = 0;
        private bool mChecked = false;

        /// <summary>
        /// Gold for the given minutes away: the current stage's OFFLINE_GOLD per minute (the -1
        /// entry when the stage has none), times the modifier.
        /// </summary>
        public static BigInteger GetOfflineGoldNumber(int minutes)
        {
            var levelConfig = Singleton<ConfigManager>.instance.mConfigLevelNormalMode;
            var data = levelConfig.GetConfig(Singleton<StagesManager>.instance.GetCurrentLevel());
            if (data == null)
                data = levelConfig.GetConfig(-1);

            BigInteger perMinute = data.OFFLINE_GOLD;
            return perMinute * minutes * (BigInteger)SingletonMono<OfflineGold>.instance.OfflineGoldModifier;
        }

        public void CheckOfflineGold()
        {
            string lastDate = SingletonMono<SettingManager>.instance.OfflineGoldDate;
            if (!string.IsNullOrEmpty(lastDate))
            {
                DateTime last = DateTime.Parse(lastDate, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                int minutes = (int)(DateTime.UtcNow - last).TotalMinutes;
                if (minutes > 0)
                {
                    mOfflineGold += GetOfflineGoldNumber(minutes);
                    if (mOfflineGold > 0 && OnHasOfflineGold != null)
                        OnHasOfflineGold();
                }
            }

            mChecked = true;
            StampTime();
        }

        public void OnOfflineBtnClick(object[] args)
        {
            SingletonMono<GameDataManager>.instance.AddGold(mOfflineGold);
            mOfflineGold = 0;
        }

        void Update()
        {
            // The time is kept current while playing, so the next start counts only the time away.
            if (mChecked)
                StampTime();
        }

        void StampTime()
        {
            SingletonMono<SettingManager>.instance.OfflineGoldDate = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        }
    }
}
