using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
	public sealed class TapjoyUnityInit : MonoBehaviour
	{
		private static bool initialized = false;

		private void Awake()
		{
			if (!initialized)
			{
				initialized = true;
#if !UNITY_EDITOR && UNITY_ANDROID
				ApiBindingAndroid.Install();
#endif
				// platform independent assignments
				SceneManager.sceneLoaded += (Scene scene, LoadSceneMode mode) =>
				{
					UnityDependency.OnSceneLoaded(scene, scene.buildIndex, scene.name, scene.path, (int)mode);
				};
				SceneManager.sceneUnloaded += (Scene scene) =>
				{
					UnityDependency.OnSceneUnloaded(scene, scene.buildIndex, scene.name, scene.path);
				};
				UnityDependency.sceneCount = () => { return SceneManager.sceneCount; };
				UnityDependency.GetSceneAt = (int index) => { return SceneManager.GetSceneAt(index); };
				UnityDependency.ToJson = JsonUtility.ToJson;
			}
		}
	}
}
