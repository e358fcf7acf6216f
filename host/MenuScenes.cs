namespace Host {
	/// <summary>The Loading, Home and LevelSelector scenes.</summary>
	public static class MenuScenes {
		public static void BuildLoading() { Content.Ensure(); }
		public static void BuildHome() { Content.Ensure(); }
		public static void BuildLevelSelector() { Content.Ensure(); }
	}
}
