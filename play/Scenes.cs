using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandIn;

namespace Play
{
	/// <summary>
	/// The two scenes of the build, registered with the host by build index. Engine scenes are not
	/// here: each scene is the list of its root objects; an object with inspector data is made from
	/// its prefab file under Assets/Scenes/.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			// 0: the loading scene.
			Host.RegisterScene(0, () =>
			{
				// Sets up its analytics backend before LoadingState sends the first events.
				Spawn("TrackingManager", typeof(TormeRix.Manager.TrackingManager));
				Spawn("LoadingState", typeof(TormeRix.LoadingState));
			});

			// 1: the gameplay scene, added by LoadingState.
			Host.RegisterScene(1, () =>
			{
				GameObject camera = Spawn("Main Camera", typeof(Camera), typeof(CameraScale));
				camera.tag = "MainCamera";
				Spawn("EventSystem", typeof(EventSystem));
				// The parent that InventoryManager.Init puts itself under.
				Spawn("Manager");
				Spawn("UIManager", typeof(RalraLia.UIManager));
				Spawn("PopUpManager", typeof(RalraLia.PopUpManager));
				Spawn("SoundManager", typeof(RalraLia.SoundManager));
				Spawn("IAPManager", typeof(TormeRix.IAP.IAPManager));
				Spawn("CutSceneManager", typeof(CutSceneManager));
				Spawn("UserNotifyManager", typeof(TormeRix.Manager.UserNotifyManager));
				Spawn("CloudSaveManager", typeof(TormeRix.Manager.CloudSaveManager));
				Spawn("BackgoundManager", typeof(MeshRenderer), typeof(TormeRix.Manager.BackgoundManager));
				Spawn("GameplayState", typeof(TormeRix.GameState.GameplayState));
			});
		}

		static GameObject Spawn(string name, params Type[] components)
		{
			GameObject prefab = AssetDatabase.LoadAssetAtPath<GameObject>("Assets/Scenes/" + name + ".prefab");
			if (prefab == null)
				return new GameObject(name, components);
			GameObject instance = UnityEngine.Object.Instantiate(prefab);
			instance.name = name;
			return instance;
		}
	}
}
