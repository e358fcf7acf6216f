using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host {
	/// <summary>
	/// The scenes the Unity editor would hold, built as code: the objects, components, field values
	/// and assets the scripts read, art as blank placeholders, content in its plainest working form.
	/// </summary>
	public static partial class Scenes {
		public static void Register() {
			SceneManager.RegisterScene("Loading", BuildLoading);
			SceneManager.RegisterScene("Home", BuildHome);
			SceneManager.RegisterScene("LevelSelector", BuildLevelSelector);
			SceneManager.RegisterScene("InGame", BuildInGame);
		}

		static void BuildLoading() { }
		static void BuildHome() { }
		static void BuildLevelSelector() { }
		static void BuildInGame() { }
	}
}
