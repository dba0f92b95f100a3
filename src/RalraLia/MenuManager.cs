using UnityEngine;

namespace RalraLia
{
    /// <summary>
    /// Creates menus from their prefabs by name, under this object.
    /// </summary>
    public class MenuManager : SingletonMono<MenuManager>
    {
        public static string MenuPrefabPath = "Assets/Resources_Asset/Common/Prefabs/UI/Menus/";

        public BaseMenu InstantiateMenu(string name)
        {
            GameObject prefab = ResourceManager.Load<GameObject>(MenuPrefabPath + name + ".prefab");
            return Instantiate(prefab, transform).GetComponent<BaseMenu>();
        }
    }
}
