/*
 * Common base type for the shop's tab contents, letting PopupAllShop keep every tab in one array
 * and switch them on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Const;
using TormeRix.Manager;
using TormeRix.Config;
using TormeRix.Item;
using TormeRix.Gameplay;

namespace TormeRix.UI
{
    public class PopupAllShop_BaseTab : MonoBehaviour
    {
        void Start()
        {
        }

        void Update()
        {
        }
    }
}
