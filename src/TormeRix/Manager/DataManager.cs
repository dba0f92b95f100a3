/*
 * Caches sprites loaded through ResourceManager by name, so each name loads once and later calls
 * return the stored result, even a null one.
 */
using System.Collections.Generic;
using UnityEngine;
using RalraLia;
using TormeRix.Config;

namespace TormeRix.Manager
{
    public class DataManager : Singleton<DataManager>
    {
        Dictionary<string, Sprite> mSpriteCache = new Dictionary<string, Sprite>();

        public Sprite GetSprite(string name)
        {
            if(!mSpriteCache.ContainsKey(name))
            {
                mSpriteCache[name] = ResourceManager.Load<Sprite>(name);
            }

            return mSpriteCache[name];
        }
    }
}
