/// <summary>
/// Statistics of the current run. NewGame clears them; FinishGame adds the run to the quest
/// counters in Data.
/// </summary>
public static class PlayerStats {

    public class Stats {
        public int countEnnemySpawned;
        public int killed;
        public int death;
        /// <summary>Power level reached (the ship's bonus level).</summary>
        public int powerup;
        public int collected_gift;
        public int activeWeaponsUsed;
        public int[] activeWeaponsUsedKind = new int[Data.nbActifs];
    }

    public static Stats stats = new Stats();

    public static void NewGame() {
        stats = new Stats();
    }

    /// <summary>
    /// Deaths, kills, power-ups and active-weapon uses always count. A won level also counts as
    /// done (per difficulty and level), as no-death and kill-them-all when it was, and for the
    /// equipped ships and the active weapons used.
    /// </summary>
    public static void FinishGame(bool won) {
        Data d = Data.I;
        d.pref_quests_death.val += stats.death;
        d.pref_quests_total_killed.val += stats.killed;
        d.pref_quests_count_powerup.val += stats.powerup;
        d.pref_quests_activeWeapons.val += stats.activeWeaponsUsed;
        if (!won)
            return;

        int diff = d.pref_lastDifficulty.val;
        int level = d.pref_lastLevel.val + d.pref_lastWorld.val * Data.levelsPerWorld;
        bool noDeath = stats.death == 0;
        bool killThemAll = stats.killed >= stats.countEnnemySpawned;

        d.pref_quests_total_level_done.val++;
        d.pref_quests_level_done_by_difficulty[diff]++;
        d.pref_quests_ntimes_level_done_per_difficulty[diff, level]++;
        if (noDeath) {
            d.pref_quests_nodeath.val++;
            d.pref_quests_nodeath_by_level[level]++;
            d.pref_quests_nodeath_by_levelDifficulty[level, diff]++;
        }
        if (killThemAll) {
            d.pref_quests_KillThemAll.val++;
            d.pref_quests_KillThemAll_by_Difficulty[diff]++;
            d.pref_quests_KillThemAll_by_levelDifficulty[level, diff]++;
        }

        int config = d.pref_currentConfig.val;
        int[] ships = { d.pref_configMain1[config], d.pref_configMain2[config], d.pref_configMain3[config] };
        foreach (int ship in ships) {
            d.pref_quests_usedMainWeapons[ship]++;
            d.pref_quests_usedMainWeaponsPerDifficulty[ship, diff]++;
        }
        d.pref_quests_activeWeaponsKindDifficulty_LevelEnded[d.pref_configActif[config], diff]++;
        for (int k = 0; k < Data.nbActifs; k++) {
            if (stats.activeWeaponsUsedKind[k] > 0)
                d.pref_quests_activeWeaponsKindDifficulty_LevelEndedOnce[k, diff]++;
        }
    }
}
