/*
 * Shows short-lived notifications by instantiating one of two prefabs under this object; Init,
 * called from Start, loads them. Both kinds share mLastNotify, so each new notification forces the
 * previous one, of either kind, to disappear.
 */
using UnityEngine;
using RalraLia;
using TormeRix.UI;
using TormeRix.Gameplay;

namespace TormeRix.Manager
{
    public class UserNotifyManager : SingletonMono<UserNotifyManager>
    {
        UIUserNotify mUINotifyPrefab;
        /// <summary>
        /// Holds either kind of notify, so UnlockPassiveSkillNotify must stay assignable to
        /// UIUserNotify.
        /// </summary>
        UIUserNotify mLastNotify;

        UnlockPassiveSkillNotify mUnlockPassiveSkillNotifyPrefab;

        void Start()
        {
            Init();
        }

        public void Init()
        {
            // Both prefab fields are set only here, so the Add methods rely on Init having run
            // first.
            mUINotifyPrefab = ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/UI/UserNotify.prefab").GetComponent<UIUserNotify>();
            mUnlockPassiveSkillNotifyPrefab = ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/UI/UnlockPassiveSkillNotify.prefab").GetComponent<UnlockPassiveSkillNotify>();
        }

        public void AddNotify(string content)
        {
            // The new notify is created before the old one is dismissed, and it is recorded as the
            // last one only after its own Init.
            UIUserNotify notify = GameObject.Instantiate(mUINotifyPrefab, transform);
            if (mLastNotify != null)
                mLastNotify.ForceDisappear();
            notify.Init(content, 1.0f);
            mLastNotify = notify;
        }

        public void AddPassiveSkillNotify(HeroLogic hero)
        {
            UnlockPassiveSkillNotify notify = GameObject.Instantiate(mUnlockPassiveSkillNotifyPrefab, transform);
            if (mLastNotify != null)
                mLastNotify.ForceDisappear();
            notify.Init(hero);
            mLastNotify = notify;
        }
    }
}
