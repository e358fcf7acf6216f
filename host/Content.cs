namespace Host {
	/// <summary>The game's assets: ships, weapons, enemies, levels, rewards, sprites; kept across scenes.</summary>
	public static class Content {
		public static void Ensure() { }
	}
}
