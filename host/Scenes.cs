using UnityEngine.SceneManagement;

namespace Host {
	/// <summary>
	/// The scenes the Unity editor would hold, registered by name and built as code: the objects,
	/// components, field values and assets the scripts read, art as blank placeholders.
	/// </summary>
	public static class Scenes {
		public static void Register() {
			SceneManager.RegisterScene("Loading", MenuScenes.BuildLoading);
			SceneManager.RegisterScene("Home", MenuScenes.BuildHome);
			SceneManager.RegisterScene("LevelSelector", MenuScenes.BuildLevelSelector);
			SceneManager.RegisterScene("InGame", InGameScene.Build);
		}
	}
}
