/*
 * Runs a cloud-save state machine from Update, sending web requests for authentication and profile
 * fetch and using mBusy so only one is started at a time. Awake derives the profile id and
 * password from the device UDID and loads a stored cloud hash from the save folder.
 * ResolveConflict either adopts cloud data into GameDataManager and HeroesManager and quits the
 * app, or switches to uploading.
 */
using UnityEngine;
using System;
using System.IO;
using RalraLia;

namespace TormeRix.Manager
{
    /// <summary>
    /// Cloud profile payload: game data plus the hero stat list that HeroesManager takes on
    /// conflict resolution.
    /// </summary>
    public class CloudSaveData
    {
        public GameData GameData;
        public System.Collections.Generic.List<Gameplay.HeroStat> HeroData;
    }

    public class OnlineManager : SingletonMono<OnlineManager>
    {
        enum OnlineState
        {
            Idle,
            Auth,
            CheckCloud,
            CloudConflict,
            SaveToCloud,
            NUM,
        }

        /// <summary>
        /// Default server; GetHost lets the GAME_SERVER_HOST environment variable override it.
        /// </summary>
        const string HOST = "http://cloudsave.example:8080/";
        const float RETRY_TIME = 10; //seconds
        const string CLOUD_HASH_FILE = "cloud.hash";

        string mProfileId;
        string mPwd;
        string mCloudHash;
        bool mBusy;
        OnlineState mState = OnlineState.Auth;
        /// <summary>
        /// While positive, Update only counts it down by frame time and skips the state machine.
        /// </summary>
        float mRetryTimer = -1;
        string mToken = string.Empty;

        CloudSaveData mCloudProfile = new CloudSaveData();

        public static string GetHost()
        {
            return Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? HOST;
        }

        void Awake()
        {
            // Profile id is a fixed prefix plus the Base64 of the UTF-8 UDID.
            mProfileId = "and:";
            mProfileId += Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(Utility.GetUDID()));

            // Password is the sum of the id's character codes; the prefix alone adds 97 + 110 +
            // 100 + 58 = 365.
            int p = 0;
            for (int i = 0, length = mProfileId.Length; i < length; ++i)
                p += mProfileId[i];
            mPwd = p.ToString();

            //load local hash
            if (File.Exists(Utility.GetSavePath() + CLOUD_HASH_FILE))
            {
                try
                {
                    mCloudHash = File.ReadAllText(Utility.GetSavePath() + CLOUD_HASH_FILE);
                }
                catch (Exception e)
                {

                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Retry wait takes priority over every state.
            if (mRetryTimer > 0)
            {
                mRetryTimer -= Time.deltaTime;
                return;
            }

            switch (mState)
            {
                case OnlineState.Auth:
                    // Starts a request only when none is in flight and a connection is reported;
                    // otherwise it tries again next frame.
                    if(!mBusy && Utility.HasInternet())
                    {
                        WebRequest web = new WebRequest();
                        web.SetUrl(HOST + "api/user/auth?userId=" + mProfileId + "&pwd=" + mPwd);
                        web.SetCallback(RequestCallback);
                        StartCoroutine(web.StartRequest());

                        mBusy = true;
                    }
                    break;
                case OnlineState.CheckCloud:
                    if (!mBusy && Utility.HasInternet())
                    {
                        WebRequest web = new WebRequest();
                        web.SetUrl(HOST + "api/profile/get");
                        web.Addheader("x-access-token", mToken);

                        web.SetCallback(RequestCallback);
                        StartCoroutine(web.StartRequest());
                        mBusy = true;
                    }
                    break;
                case OnlineState.CloudConflict:
                    break;
                case OnlineState.SaveToCloud:
                    if (!mBusy && Utility.HasInternet())
                    {
                        mBusy = true;
                    }
                    break;
            }
        }

        void RequestCallback(string result)
        {
        }

        public CloudSaveData GetCloudData()
        {
            return mCloudProfile;
        }

        /// <summary>
        /// Using the cloud overwrites local game and hero data, stores the hash, saves and quits;
        /// declining moves to SaveToCloud so local data is uploaded.
        /// </summary>
        public void ResolveConflict(bool useCloud)
        {
            if(useCloud)
            {
                SingletonMono<GameDataManager>.instance.ForceUseCloudData(mCloudProfile.GameData);
                Singleton<HeroesManager>.instance.ForceUseCloudData(mCloudProfile.HeroData);
                SaveHash();
                mState = OnlineState.Idle;

                SingletonMono<GameDataManager>.instance.TriggerSave();

                Application.Quit();
            }
            else
            {
                mState = OnlineState.SaveToCloud;
            }
        }

        /// <summary>
        /// Write failures are swallowed, leaving the hash unsaved.
        /// </summary>
        void SaveHash()
        {
            try
            {
                File.WriteAllText(Utility.GetSavePath() + CLOUD_HASH_FILE, mCloudHash);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Accepted only from Idle; returns false while another state is active.
        /// </summary>
        public bool RequestSaveToCloud()
        {
            if(mState == OnlineState.Idle)
            {
                mState = OnlineState.SaveToCloud;
                return true;
            }

            return false;
        }
    }


}
