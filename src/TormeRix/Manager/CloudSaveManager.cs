/*
 * Synchronises the local save with a Google Play saved game through a state machine stepped in
 * Update, which pauses without internet or before game data exists. It starts by authenticating,
 * then loads the cloud file and compares its CloudSaveRandom with the local value. An empty cloud
 * file triggers an upload, a readable copy with a different value opens the conflict dialog, and a
 * match goes idle. Each asynchronous request parks the machine in Busy, which no case handles,
 * until its callback picks the next state. Uploads regenerate the local random first, so a
 * matching value marks the device that wrote the cloud copy.
 */
using UnityEngine;
using RalraLia;
using GooglePlayGames.BasicApi.SavedGame;
using TormeRix.UI;

namespace TormeRix.Manager
{
    public class CloudSaveManager : SingletonMono<CloudSaveManager>
    {
        enum CloudSaveState
        {
            Idle,
            Busy,
            Auth,
            CheckCloud,
            CloudConflict,
            SaveToCloud,

            NUM
        }

        /// <summary>
        /// Starts in Auth so the first eligible frame signs in before touching the cloud.
        /// </summary>
        private CloudSaveState mState = CloudSaveState.Auth;

        /// <summary>
        /// Raw bytes of the last cloud file loaded or uploaded; ResolveConflict writes them locally
        /// when the cloud copy is chosen.
        /// </summary>
        byte[] mCloudData;

        bool mLoadCloudSaveSucces;

        void Update()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return;

            if (GameDataManager.instance.GetData() == null)
                return;

            Debug.LogWarning(mState.ToString());

            switch (mState)
            {
                case CloudSaveState.Idle:
                    break;
                case CloudSaveState.Auth:
                    if (GooglePlayServiceManager.instance.IsAuthenticated())
                    {
                        mState = CloudSaveState.CheckCloud;
                    }
                    else
                    {
                        GooglePlayServiceManager.instance.SignIn((bool succes) =>
                        {
                            if(succes)
                            {
                                mState = CloudSaveState.CheckCloud;
                            }
                            else
                            {
                                // A failed sign-in returns to Auth, so the next eligible frame
                                // tries again.
                                mState = CloudSaveState.Auth;
                            }                            
                        });
                        // Set after issuing the request so later frames wait for the callback
                        // instead of signing in again.
                        mState = CloudSaveState.Busy;
                    }
                    break;
                case CloudSaveState.CheckCloud:
                    GooglePlayServiceManager.instance.LoadFromCloud(GameDataManager.GG_SaveGame_FileName, 
                        (SavedGameRequestStatus status, byte[] cloud_data) =>
                        {
                            if (status == SavedGameRequestStatus.Success)
                            {
                                mLoadCloudSaveSucces = true;
                                int cloudRnd = 0;
                                GameData cloudData = null;
                                SaveGameManager.LoadGameDictionary loadedData = SaveGameManager.instance.ParseData(cloud_data);
                                Debug.LogError(loadedData == null ? "loadedData is null" : "loadedData not null");
                                if(loadedData != null && loadedData.ContainsKey("gamedata"))
                                {
                                    cloudData = JsonUtility.FromJson<GameData>(loadedData["gamedata"]);

                                    if(cloudData != null)
                                    {
                                        mCloudData = cloud_data;
                                        cloudRnd = cloudData.CloudSaveRandom;
                                        Debug.LogError(string.Format("rnd {0} setting {1}", cloudRnd, GameDataManager.instance.GetCloudRandom()));
                                    }
                                    
                                }
                                Debug.LogError(string.Format("2 rnd {0} setting {1}", cloudRnd, GameDataManager.instance.GetCloudRandom()));
                                // No cloud file yet, so the local save is uploaded as the first
                                // copy.
                                if (cloud_data == null || cloud_data.Length == 0)
                                {
                                    mState = CloudSaveState.SaveToCloud;
                                }
                                else if (cloudData != null && cloudRnd != GameDataManager.instance.GetCloudRandom())
                                {
                                    mState = CloudSaveState.CloudConflict;
                                    UIManager.instance.ConfictDataDialog.SetActive(true);
                                    // The dialog shows the cloud copy's classic-mode main hero
                                    // level, gold and gems, and reports the choice to
                                    // ResolveConflict.
                                    UIManager.instance.ConfictDataDialog.GetComponent<PopupLoadCloudSave>().Init(cloudData.ModeProgress[GameMode.CLASSIC][HeroType.Main].Level,cloudData.Gold, cloudData.Gem, ResolveConflict);
                                }
                                else
                                {
                                    mState = CloudSaveState.Idle;
                                }
                            }
                            else
                            {
                                // A failed load is retried on the next eligible frame.
                                mState = CloudSaveState.CheckCloud;
                            }                          
                        });
                    mState = CloudSaveState.Busy;
                    break;
                case CloudSaveState.SaveToCloud:
                    int oldRandom = GameDataManager.instance.GetCloudRandom();
                    // A new random is stored before saving, so the uploaded bytes carry the value
                    // this device now holds.
                    GameDataManager.instance.RenerateCloudRandom();
                    byte[] data = null;
                    SaveGameManager.instance.Save(true, true);
                    // Fills data with the mandatory save just written by Save.
                    SaveGameManager.instance.LoadMandatoryFile(ref data);
                    GooglePlayServiceManager.instance.SaveToCloud(GameDataManager.GG_SaveGame_FileName, data, (SavedGameRequestStatus status, ISavedGameMetadata metadata) =>
                    {
                        GooglePlayServiceManager.instance.OnSaveToCloud = false;
                        if (status == SavedGameRequestStatus.Success)
                        {
                            mCloudData = data;
                            mState = CloudSaveState.Idle;
                        }
                        else if (status == SavedGameRequestStatus.AuthenticationError)
                        {
                            mState = CloudSaveState.Auth;
                            // On failure the old random is restored and saved again, so the local
                            // value still matches what the cloud holds and the next check does not
                            // report a conflict.
                            GameDataManager.instance.SetCloudRandom(oldRandom);
                            SaveGameManager.instance.Save(true, true);
                        }
                        else
                        {
                            mState = CloudSaveState.Idle;
                            // Same restore as above; the machine goes idle instead of
                            // re-authenticating.
                            GameDataManager.instance.SetCloudRandom(oldRandom);
                            SaveGameManager.instance.Save(true, true);
                        }
                        Debug.LogError("SaveToCloud " + status.ToString());
                    });
                    mState = CloudSaveState.Busy;
                    break;
                default:
                    break;
            }

        }

        public void ResolveConflict(bool useCloud)
        {
            if (useCloud)
            {
                // Choosing the cloud copy overwrites the local mandatory file with the cached
                // bytes and quits, so it takes effect on the next launch.
                GooglePlayServiceManager.instance.OnLoadFromCloud = true;
                SaveGameManager.instance.SaveToMandatoryFile(mCloudData);
                Application.Quit();
            }
            else
            {
                // Keeping local data uploads it, replacing the cloud copy and its random.
                mState = CloudSaveState.SaveToCloud;
            }
        }

        public bool CanSaveToCloud()
        {
            Debug.LogError("CanSaveToCloud " + mState.ToString());
            // Only Idle counts; Busy, Auth and an unanswered conflict all block saving.
            return mState == CloudSaveState.Idle;
        }

        public void SaveToCloud()
        {
            // Forces an upload on the next eligible frame, whatever the current state.
            mState = CloudSaveState.SaveToCloud;
        }
    }
}
