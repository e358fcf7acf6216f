/*
 * Plays the InGame scene through GamePlayer as a player would. Each test starts a fresh level with
 * Play, usually holds the start area with Go, then presses, drags, taps and waits in game time
 * before checking the scene's singletons (ConfigIngame, Score, PlayerStats, Data, the music clock)
 * and the UI under Canvas/Menu. Helpers put objects straight into the bullet pools: ShotOnShip and
 * Enemy add to the enemy spawn sets, Pick drops a bonus onto the ship, and Shots and Life read the
 * pools back. Play must come first, because those pool helpers read ConfigIngame.I and
 * Player.Current from the loaded scene. A few tests reach private fields through Field to force
 * states the UI cannot reach.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The InGame scene's jobs, played through GamePlayer as a player would.</summary>
public class InGameTests {
	/// <summary>
	/// The trailing slash lets the constants below be joined to child names without adding a
	/// separator.
	/// </summary>
	const string Menu_ = "Canvas/Menu/";
	const string Hold = Menu_ + "StartPlaying";
	/// <summary>
	/// Hud ends in '/', so tests that need the Game object itself call TrimEnd('/') on it.
	/// </summary>
	const string Hud = Menu_ + "Game/";

	/// <summary>
	/// A level started straight in InGame (world 0, level 0, Normal). setup runs on the saved data
	/// first; levelInfo is set as LevelSelector.FIGHT sets it.
	/// </summary>
	static GamePlayer Play(Action<Data> setup = null) {
		// Every call gets its own temp save, so tests never share preferences; without setup this
		// empty file is what the level loads.
		string prefs = Path.GetTempFileName();
		// With setup, the engine is reset and PlayerPrefs is pointed at the temp file first, so
		// setup's writes to Data.I land in that file and Save persists them before GamePlayer
		// reads it.
		if (setup != null) {
			Engine.Reset();
			PlayerPrefs.FilePath = prefs;
			setup(Data.I);
			PlayerPrefs.Save();
		}
		var g = new GamePlayer(prefs, "InGame");
		// Runs after the scene exists and the save is loaded; tests pick the level by setting
		// pref_lastWorld and pref_lastLevel in setup.
		LevelSelector.SetLevelTrack();
		return g;
	}

	/// <summary>Holds the start area through "READY?" and "GO".</summary>
	static void Go(GamePlayer g) {
		// Pressing only after one second means the arrival never overlaps the countdown.
		g.Wait(1f); // the ship arrives
		// The press is never released: two seconds of holding covers both "READY?" and "GO", while
		// the first test needs 0.3 s plus 1.1 s plus 1 s of holding to get from "READY?" to play.
		g.Press(Hold);
		g.Wait(2f);
	}

	static string Text(GamePlayer g, string path) { return g.Get<Text>(path).text; }
	/// <summary>
	/// activeInHierarchy, so an object under a hidden parent counts as hidden.
	/// </summary>
	static bool Shown(GamePlayer g, string path) { return g.Find(path).activeInHierarchy; }

	/// <summary>An enemy shot lands on the current ship.</summary>
	static void ShotOnShip(GamePlayer g) {
		// One enemy shot is placed at the ship's own center, moving down at 0.3; the remaining
		// AddBullet arguments are left at zero or null.
		ConfigIngame.I.ennemyBulletSpawnConfig[Content.EnnemyShots].bm.AddBullet(0, new Vector2(0, -0.3f), Player.Current.center01, 0, 0, 0, 0, null, 0);
		// Two frames give the hit check time to run before the caller looks at the result.
		g.Step(2);
	}

	/// <summary>Shot down: after the explosion the next ship arrives and waits for a touch.</summary>
	static void LoseShip(GamePlayer g) {
		// After three seconds the explosion is over and either the next ship is waiting or a
		// game-over screen is up.
		ShotOnShip(g);
		g.Wait(3f);
		// With a game-over screen up there is no next ship to call in, so the touch steps are
		// skipped.
		if (Shown(g, Menu_ + "GameOver/PreGameOver") || Shown(g, Menu_ + "GameOver/GameOverPanel")) return;
		// Lifts any touch still on the board, so the drag below starts a new one.
		g.Release("Canvas/Board");
		g.Drag(540, 700); // the touch that brings the new ship in
		g.Wait(0.5f);
	}

	/// <summary>An enemy standing still at a board point (the bullet-shaped enemy set), with that much life.</summary>
	static int Enemy(Vector2 at, float life) {
		// Enemies in this set are pooled like bullets; a slot in the mover (bm) and a slot in the
		// life list (bl) share one index.
		ConfigIngame.BulletSpawnerConfig set = ConfigIngame.I.ennemyBulletSpawnConfig[Content.EnnemiesAsBullets];
		// Zero velocity keeps the enemy where it is put; the returned slot index is what Life
		// reads later.
		int i = set.bm.AddBullet(0, Vector2.zero, at, 0, 0, 0, 0, null, 0);
		set.bl.AddBullet(i, null);
		// Life is set after bl.AddBullet registers the slot, so it replaces whatever value that
		// call stored.
		set.bl.life[i] = life;
		return i;
	}

	/// <summary>
	/// Reads by slot index, so the value is only that enemy's while the slot has not been reused.
	/// </summary>
	static float Life(int enemy) { return ConfigIngame.I.ennemyBulletSpawnConfig[Content.EnnemiesAsBullets].bl.life[enemy]; }

	/// <summary>How many of the ships' shots on the board use that sprite (each weapon has its own).</summary>
	static int Shots(int sprite) {
		// Mover 0 holds the ships' ordinary shots; tests tell the weapons apart by sprite index.
		Bullets b = ConfigIngame.I.playersBulletMover[0].bullets;
		int n = 0;
		// Only the first count entries are live, so the loop stops there and not at the array
		// length.
		for (int i = 0; i < b.count; i++) if (b.bullets[i].sprite == sprite) n++;
		return n;
	}

	/// <summary>A bonus of that kind falls onto the ship, which collects it.</summary>
	static void Pick(GamePlayer g, BonusItem.BonusType type) {
		// Content.Bonuses is indexed by the BonusType value, and the bonus is dropped right on the
		// ship's center so that two frames are enough to collect it.
		ConfigIngame.I.bonusMover.bullets.GetComponent<BonusSpawner>().Drop(Content.Bonuses[(int)type], Player.Current.center01);
		g.Step(2);
	}

	[Fact]
	public void LevelLoadsAndHoldToStartCountsDown() {
		// A new level shows the start area and keeps the HUD hidden.
		var g = Play();
		Assert.True(Shown(g, Hold));
		Assert.False(Shown(g, Hud.TrimEnd('/')));

		// A short press shows "READY?", and releasing it hides the text and does not start the
		// game.
		g.Press(Hold);
		g.Wait(0.3f);
		Assert.Equal("READY?", Text(g, Hold + "/TextEvent/txt_textEvent"));
		g.Release(Hold);
		Assert.False(Shown(g, Hold + "/TextEvent"));
		Assert.False(Menu.I.timerBeforeStart.canPlay);
		// The music clock stays still while the game has not started; one second later its time is
		// unchanged.
		float stopped = PapierAMusique.I(PapierAMusique.Mode.Normal).time;
		g.Wait(1f);
		Assert.Equal(stopped, PapierAMusique.I(PapierAMusique.Mode.Normal).time);

		// Holding again for 1.1 s reaches "GOOOOO!", and one more second starts play, shows the
		// pause button and lets the music advance by more than 0.5 s.
		g.Press(Hold);
		g.Wait(1.1f);
		Assert.Equal("GOOOOO!", Text(g, Hold + "/TextEvent/txt_textEvent"));
		g.Wait(1f);
		Assert.True(Menu.I.timerBeforeStart.canPlay);
		Assert.False(Shown(g, Hold));
		Assert.True(Shown(g, Hud + "TopBar/UIPause/btn_Pause"));
		Assert.True(PapierAMusique.I(PapierAMusique.Mode.Normal).time > stopped + 0.5f);
	}

	[Fact]
	public void ShipFollowsTheFingerAndFiresOnTheBeat() {
		var g = Play();
		Go(g);
		Vector2 before = Player.Current.center01;
		// The drag moves the finger by (+216, -192) pixels, and the ship's board position moves by
		// (+0.2, -0.1); on a 1080 by 1920 screen that is 216 / 1080 and 192 / 1920.
		g.Drag(540 + 216, 960 - 192);
		g.Wait(0.2f);
		Vector2 after = Player.Current.center01;
		Assert.Equal(before.x + 0.2f, after.x, 2);
		Assert.Equal(before.y - 0.1f, after.y, 2);

		// Shots already exist and the first one is above the ship, so they fly upward.
		Bullets shots = ConfigIngame.I.playersBulletMover[0].bullets;
		Assert.True(shots.count > 0);
		Assert.True(shots.bullets[0].center.y > after.y);
		Assert.True(ConfigIngame.I.particules_shoot.count > 0); // the muzzle flash
		Assert.True(ConfigIngame.I.particules_hitbox.count > 0); // the hitbox glow
		// Pausing the music clock stops the beat that drives firing; after one second for pending
		// shots, the count holds for the next half second.
		var clock = PapierAMusique.I(PapierAMusique.Mode.Normal);
		clock.paused = true;
		g.Wait(1f);
		int held = shots.count;
		g.Wait(0.5f);
		Assert.Equal(held, shots.count);
	}

	[Fact]
	public void WavesSpawnShootDieAndDropBonusesTheShipCollects() {
		// Absolute mode puts the ship where the finger is, which the drag under a bonus below
		// depends on.
		var g = Play(d => d.pref_movingMode.val = PlayerMoverDigit.Mode.Absolute);
		Go(g);
		int ammo = GlobalWeapons.I.MolotovItem.ammo;
		bool shotAt = false, collected = false;
		// Runs until both an enemy shot and a pickup have been seen, for at most 600 steps.
		for (int t = 0; t < 600 && !(collected && shotAt); t++) {
			g.Step();
			shotAt |= ConfigIngame.I.ennemyBulletSpawnConfig[Content.EnnemyShots].bm.bullets.count > 0;
			Bullets bonus = ConfigIngame.I.bonusMover.bullets;
			if (bonus.count > 0 && !collected) {
				// the finger takes the ship under the falling bonus
				Vector2 b = bonus.bullets[0].center;
				// Bonus centers are in board units from 0 to 1, so they are scaled by the screen
				// size; the finger goes 0.02 below the bonus so that it falls onto the ship.
				g.Drag(b.x * Screen.width, (b.y - 0.02f) * Screen.height);
				g.Step(2);
				// Any of the three effects counts as a pickup: power level, a gift, or Molotov
				// ammo above its starting count.
				collected = PlayerStats.stats.powerup > 0 || PlayerStats.stats.collected_gift > 0 || GlobalWeapons.I.MolotovItem.ammo > ammo;
				if (collected) g.Drag(Screen.width / 2, Screen.height * 0.2f); // back out of the enemies' way
			}
		}
		// By the end, enemies have spawned, been killed and scored, and the HUD score text matches
		// Score.score.
		Assert.True(PlayerStats.stats.countEnnemySpawned > 0);
		Assert.True(PlayerStats.stats.killed > 0);
		Assert.True(shotAt);
		Assert.True(collected);
		Assert.True(Score.score > 0);
		Assert.Equal(Score.score.ToString(), Text(g, Hud + "TopBar/UIScore/txt_score"));
	}

	[Fact]
	public void ScoreCombosRaiseTheMultiplier() {
		var g = Play();
		Go(g);
		// Resetting first keeps earlier kills out of the sum: three hits of 10 total 40 and the
		// display reads 3.
		Score.I.ResetScore();
		Score.I.AddScore(10);
		Score.I.AddScore(10);
		Score.I.AddScore(10);
		Assert.Equal(10 + 10 + 20, Score.score); // the multiplier rises after each quick hit
		Assert.Equal("3", Text(g, Hud + "TopBar/UIScore/txt_multiplicator"));
		ShotOnShip(g); // a lost ship drops the combo
		Assert.Equal("1", Text(g, Hud + "TopBar/UIScore/txt_multiplicator"));
	}

	[Fact]
	public void TheSecondLevelAnnouncesItsRockStormWhoseKillsPassTheFirstComboMilestone() {
		// pref_lastLevel = 1 starts the second level of world 0.
		var g = Play(d => d.pref_lastLevel.val = 1);
		Go(g);
		string ev = Hud + "TextEvents/TextEvent";
		bool announced = false;
		// Stops as soon as the "x25" event shows, for at most 20 * 30 steps; announced records
		// whether "ROCK STORM" appeared at any step before that.
		for (int t = 0; t < 20 * 30 && !(Shown(g, ev) && Text(g, ev + "/txt_txtEvent") == "x25"); t++) {
			g.Step();
			announced |= Shown(g, ev) && Text(g, ev + "/txt_txtEvent") == "ROCK STORM";
		}
		Assert.True(announced);
		Assert.Equal("x25", Text(g, ev + "/txt_txtEvent"));
		// The milestone text goes with a multiplier of at least 25 on the HUD.
		Assert.True(int.Parse(Text(g, Hud + "TopBar/UIScore/txt_multiplicator")) >= 25);
	}

	[Fact]
	public void ActiveItemIsUsedFromItsButton() {
		// The Molotov button starts at 3 ammo; each use takes one, counts in the stats and the
		// quest tally, and starts a reload fill.
		var g = Play(); // Molotov, owned at start
		Go(g);
		string button = Hud + "WeaponsBar/btn_Molotov";
		Assert.True(Shown(g, button));
		Assert.Equal("3", Text(g, button + "/txt_ammo"));
		g.Tap(button);
		Assert.Equal("2", Text(g, button + "/txt_ammo"));
		Assert.Equal(1, PlayerStats.stats.activeWeaponsUsed);
		Assert.Equal(1, Data.I.pref_quests_activeWeaponsKind[0]);
		Assert.True(g.Get<Image>(button + "/Reload").fillAmount > 0);
		g.Tap(button); // reloading: refused
		Assert.Equal("2", Text(g, button + "/txt_ammo"));
		// One second lets the reload finish, so the next tap takes ammo again.
		g.Wait(1f);
		g.Tap(button);
		Assert.Equal("1", Text(g, button + "/txt_ammo"));
	}

	[Fact]
	public void SwitchShipHandsControlToTheNextShip() {
		var g = Play();
		Go(g);
		// Ships are named Ship0, Ship1 and so on, and the switch button hands control from one to
		// the next.
		Assert.Equal("Ship0", Player.Current.name);
		g.Tap(Hud + "WeaponsBar/btn_SwitchShip");
		Assert.Equal("Ship1", Player.Current.name);
		Assert.False(Shown(g, "Canvas/Board/Players/Ship0"));
		Assert.True(Shown(g, "Canvas/Board/Players/Ship1"));
		Bullets shots = ConfigIngame.I.playersBulletMover[0].bullets;
		// The pool is cleared so that the shots counted after the wait can only come from the new
		// ship.
		shots.CleanBullets();
		g.Wait(0.5f);
		Assert.True(shots.count > 0); // the new ship fires
	}

	[Fact]
	public void DeathBringsTheNextShipThenGameOverWithContinueByVideo() {
		var g = Play();
		Go(g);
		// The first loss calls in Ship1, counts one death, tints the first life icon and leaves
		// the music running.
		LoseShip(g);
		Assert.Equal("Ship1", Player.Current.name);
		Assert.Equal(1, PlayerStats.stats.death);
		Assert.NotEqual(Color.white, g.Get<Image>(Hud + "UILifes/Life0").color);
		Assert.False(PapierAMusique.I(PapierAMusique.Mode.Normal).paused);
		LoseShip(g);
		LoseShip(g);
		// After the third loss the continue offer (PreGameOver) shows instead of a new ship.
		Assert.True(Shown(g, Menu_ + "GameOver/PreGameOver"));

		// Continuing uses the extra life, revives the ship, restores the life icon and brings back
		// the start area.
		g.Tap(Menu_ + "GameOver/PreGameOver/btn_Continue");
		Assert.False(Shown(g, Menu_ + "GameOver/PreGameOver"));
		Assert.True(PlayerLifes.UsedExtraLife);
		Assert.False(Player.Current.dead);
		Assert.Equal(Color.white, g.Get<Image>(Hud + "UILifes/Life0").color);
		Assert.True(Shown(g, Hold));
		// After the continue, a press starts play within two steps, with no countdown.
		g.Press(Hold); // after the offer the start is immediate
		g.Step(2);
		Assert.True(Menu.I.timerBeforeStart.canPlay);

		// a second game over offers no continue
		LoseShip(g);
		// The extra life is spent, so this loss goes straight to the final panel.
		Assert.True(Shown(g, Menu_ + "GameOver/GameOverPanel"));
		Assert.False(Shown(g, Menu_ + "GameOver/PreGameOver"));
	}

	[Fact]
	public void AnEnemyLaserBeamThatReachesTheShipDestroysIt() {
		var g = Play();
		Go(g);
		Bullets set = ConfigIngame.I.ennemyBulletSpawnConfig[Content.EnnemiesAsBullets].bm.bullets;
		// Life 1000 keeps the enemy alive; its offset of 0.3 to the side keeps the beam off the
		// ship at first.
		int i = Enemy(Player.Current.center01 + new Vector2(0.3f, 0.4f), 1000);
		set.GetComponent<LaserBullet>().StartLazer(i, 1, new Vector2[0], new[] { 0f }, 10f, 0.5f, 0.05f);
		g.Wait(1f);
		Assert.Equal(0, PlayerStats.stats.death);
		// Moving the enemy straight above the ship brings the beam onto it, and the ship dies
		// within 0.2 s.
		set.bullets[i].center = Player.Current.center01 + new Vector2(0, 0.4f);
		g.Wait(0.2f);
		Assert.Equal(1, PlayerStats.stats.death);
	}

	[Fact]
	public void GameOverRetryRestartsAndHomeGoesToTheLevelSelector() {
		var g = Play();
		Go(g);
		LoseShip(g);
		LoseShip(g);
		LoseShip(g);
		// Six seconds without touching the continue offer let it run out, leaving the final panel
		// with a percentage.
		g.Wait(6f); // the continue offer runs out
		Assert.True(Shown(g, Menu_ + "GameOver/GameOverPanel"));
		Assert.EndsWith("%", Text(g, Menu_ + "GameOver/GameOverPanel/Progress/txt_progress"));

		// Retry reloads the level: score 0, Ship0 alive again, and the start area waiting for a
		// hold.
		g.Tap(Menu_ + "GameOver/GameOverPanel/btn_Retry");
		g.Step(2);
		Assert.False(Shown(g, Menu_ + "GameOver/GameOverPanel"));
		Assert.True(Shown(g, Hold));
		Assert.Equal(0, Score.score);
		Assert.Equal("Ship0", Player.Current.name);
		Assert.False(Player.Current.dead);

		Go(g);
		LoseShip(g);
		LoseShip(g);
		LoseShip(g);
		g.Wait(6f);
		// Home leaves through the Loading scene, flagged as coming from InGame and going back to
		// the ship config, and reaches LevelSelector two seconds later.
		g.Tap(Menu_ + "GameOver/GameOverPanel/btn_Home");
		Assert.Equal("Loading", SceneManager.GetActiveScene().name);
		Assert.Equal(LoadingScreen.LoadingTo.InGame, LoadingScreen.comeFrom);
		Assert.True(LoadingScreen.loadShipConfig); // back to the ship config
		g.Wait(2f);
		Assert.Equal("LevelSelector", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void LevelEndShowsGoodJobAndSavesRewardsMissionsMedalAndBestScore() {
		var g = Play();
		Go(g);
		// Waits up to 60 s of play, one second at a time, for the level-end screen.
		for (int t = 0; t < 60 && !Shown(g, Menu_ + "GoodJob"); t++) g.Wait(1f);
		Assert.True(Shown(g, Menu_ + "GoodJob"));
		// Leaving the app at the level end does not open the pause menu.
		g.Run("background", TextWriter.Null);
		Assert.False(Shown(g, Menu_ + "Pause"));
		Assert.Equal(Score.score.ToString(), Text(g, Menu_ + "GoodJob/txt_score"));
		Assert.EndsWith(" " + Score.score, Text(g, Menu_ + "GoodJob/txt_bestScore"));
		// Index [0, 0] is world 0, level 0; the best score saved equals the score just made.
		Assert.Equal((int)Score.score, Data.I.pref_bestScore[0, 0]);
		// Missions 0 and 1 of this level are done, and one medal is counted.
		Assert.True(Data.I.pref_missionsDone[0, 0, 0]);
		Assert.True(Data.I.pref_missionsDone[0, 0, 1]); // no death
		Assert.Equal(1, Data.nbMedals);
		// Five seconds let the reward counts and the medal animation finish before checking coins,
		// experience, the ship card and its popup.
		g.Wait(5f);
		Assert.True(Shown(g, Menu_ + "GoodJob/MedalNormal"));
		Assert.True(Data.I.pref_coins.val > 500); // kills share plus the mission 0 coins
		Assert.True(Data.I.pref_playerExp.val >= 250);
		// the ship card of mission 1 was given with its popup
		Assert.True(Data.I.pref_nbShip[1] > 1);
		Assert.True(Shown(g, Menu_ + "PopupGift"));

		// Next goes to Loading with loadShipConfig false, which leads to the level map.
		g.Tap(Menu_ + "GoodJob/btn_Next");
		Assert.Equal("Loading", SceneManager.GetActiveScene().name);
		Assert.False(LoadingScreen.loadShipConfig); // to the level map
	}

	[Fact]
	public void AfterTheLastLevelNextShowsTheEndScreen() {
		// The save puts the player on the last level of world 1, so Next leads to the end screen.
		var g = Play(d => { d.pref_lastWorld.val = 1; d.pref_lastLevel.val = Data.levelsPerWorld - 1; });
		Go(g);
		for (int t = 0; t < 90 && !Shown(g, Menu_ + "GoodJob"); t++) {
			// A dead ship or a waiting new ship gets a fresh touch, so play goes on until the
			// level ends (at most 90 s).
			if (Player.Current.dead || Player.newShip) { g.Release("Canvas/Board"); g.Drag(540, 400); }
			g.Wait(1f);
		}
		Assert.True(Shown(g, Menu_ + "GoodJob"));
		// Missions are indexed by a flat level number, so the last level is Data.nbLevels - 1.
		Assert.True(Data.I.pref_missionsDone[0, Data.nbLevels - 1, 0]);
		// the counts still running are credited in full when the screen is left
		int coins = Data.I.pref_coins.val + int.Parse(Text(g, Menu_ + "GoodJob/Rewards/txt_coins").Substring(1));
		// Substring(1) drops the first character of the reward text; the rest is the amount not
		// yet credited.
		int xp = Data.I.pref_playerExp.val + int.Parse(Text(g, Menu_ + "GoodJob/Rewards/txt_xp").Substring(1));
		g.Tap(Menu_ + "GoodJob/btn_Next");
		// Tapping Next adds the displayed rewards in full, so the saved totals equal the sums
		// taken before the tap.
		Assert.Equal(coins, Data.I.pref_coins.val);
		Assert.Equal(xp, Data.I.pref_playerExp.val);
		Assert.True(Shown(g, Menu_ + "EndScreen"));
		Assert.False(Shown(g, Menu_ + "GoodJob"));
		g.Tap(Menu_ + "EndScreen/btn_Close");
		Assert.Equal("Loading", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void PauseResumeAndRetry() {
		var g = Play();
		Go(g);
		var clock = PapierAMusique.I(PapierAMusique.Mode.Normal);
		g.Tap(Hud + "TopBar/UIPause/btn_Pause");
		Assert.True(Shown(g, Menu_ + "Pause"));
		// The slider starts from the saved volume of 1, so this is its first change; 0 shows the
		// sound-off icon and 0.6 swaps it back and is saved.
		g.Slide(Menu_ + "Pause/SfxSlider", 0); // the first move from the saved 1
		Assert.True(Shown(g, Menu_ + "Pause/icn_soundOff"));
		Assert.False(Shown(g, Menu_ + "Pause/icn_soundOn"));
		g.Slide(Menu_ + "Pause/SfxSlider", 0.6f);
		Assert.True(Shown(g, Menu_ + "Pause/icn_soundOn"));
		Assert.False(Shown(g, Menu_ + "Pause/icn_soundOff"));
		Assert.Equal(0.6f, Data.I.pref_sfxVolume.val);
		Assert.False(Shown(g, Hud.TrimEnd('/')));
		// The level label is the planet name plus the level number counted from 1, so level 0
		// shows "-1".
		Assert.Equal(Data.I.Lib.GetPlanetName(0) + "-1", Text(g, Menu_ + "Pause/txt_pauseLevel"));
		// While paused, the music clock stays still.
		float t0 = clock.time;
		g.Wait(1f);
		Assert.Equal(t0, clock.time);
		// the chosen passive has eased to its spot (MoveHere)
		Assert.Equal(g.Find(Menu_ + "Pause/PassifSpot").transform.position, g.Find(Menu_ + "Pause/Passifs/Passif0").transform.position);

		// Resume hides the menu, and the clock moves again within half a second.
		g.Tap(Menu_ + "Pause/btn_Resume");
		Assert.False(Shown(g, Menu_ + "Pause"));
		g.Wait(0.5f);
		Assert.True(clock.time > t0);

		g.Wait(3f);
		Assert.True(Score.score > 0);
		// With the level running and points already scored, going to the background opens the
		// pause, which is still up on return.
		g.Run("background", TextWriter.Null); // the app leaves mid-level: paused
		g.Run("foreground", TextWriter.Null); // and comes back still paused
		Assert.True(Shown(g, Menu_ + "Pause"));
		t0 = clock.time;
		g.Wait(1f);
		Assert.Equal(t0, clock.time);
		// Retry from pause resets the score and shows the start area again.
		g.Tap(Menu_ + "Pause/btn_Retry");
		g.Step(2);
		Assert.False(Shown(g, Menu_ + "Pause"));
		Assert.True(Shown(g, Hold));
		Assert.Equal(0, Score.score);
		// the help items, shown again, watch the coins once
		Assert.True(Shown(g, Menu_ + "HelpItems"));
		// Reads the private onchange delegate of the coins preference; exactly one handler may
		// belong to HelpItems after the retry.
		var watchers = (Delegate)Field(typeof(PlayerPreferenceTransaction), "onchange").GetValue(Data.I.pref_coins);
		Assert.Single(watchers.GetInvocationList(), h => h.Target is HelpItems);
	}

	[Fact]
	public void HudMirrorsWhenTheSideSettingChanges() {
		var g = Play(d => d.pref_sfxVolume.val = 0);
		Go(g);
		// The setup saved volume 0, and the pause slider reads it.
		Assert.Equal(0, g.Get<Slider>(Menu_ + "Pause/SfxSlider").value); // the pause slider shows the saved volume
		var bar = (RectTransform)g.Find(Hud + "WeaponsBar").transform;
		Assert.Equal(Vector2.zero, bar.anchorMin);
		// Setting the preference mirrors the HUD at once, with no frame stepped: the weapons bar
		// anchors right, UIPause becomes the first child of TopBar and UIScore the third, and the
		// panel's second animation moves right.
		Data.I.pref_uiMode.val = Data.ConfigUIMode.Droite;
		Assert.Equal(new Vector2(1, 0), bar.anchorMin);
		Assert.Equal(0, g.Find(Hud + "TopBar/UIPause").transform.GetSiblingIndex());
		Assert.Equal(2, g.Find(Hud + "TopBar/UIScore").transform.GetSiblingIndex());
		Assert.Equal(global::Pan.Transition.MoveToRight, Menu.I.pan_ingame.anim[1].mode);
		// Back to Gauche, the bar anchors at zero again and UIScore is the first child.
		Data.I.pref_uiMode.val = Data.ConfigUIMode.Gauche;
		Assert.Equal(Vector2.zero, bar.anchorMin);
		Assert.Equal(0, g.Find(Hud + "TopBar/UIScore").transform.GetSiblingIndex());
	}

	[Fact]
	public void HelpItemsGiveAmmoForCoinsAShieldAndRotatingBalls() {
		// 1500 coins are enough for one Molotov purchase at 1000, leaving 500 and raising ammo
		// from 3 to 4.
		var g = Play(d => d.pref_coins.val = 1500);
		string help = Menu_ + "HelpItems/";
		Assert.True(Shown(g, help + "btn_Active"));
		Assert.Equal("1000", Text(g, help + "btn_Active/txt_free"));
		g.Tap(help + "btn_Active");
		Assert.Equal(500, Data.I.pref_coins.val);
		Assert.Equal(4, GlobalWeapons.I.MolotovItem.ammo);
		// The next purchase costs 3000, more than the 500 left, so the button is greyed out and a
		// tap opens the help popup instead.
		Assert.Equal("3000", Text(g, help + "btn_Active/txt_free"));
		Assert.False(g.Get<Button>(help + "btn_Active").interactable); // 3000 is more than 500
		g.Tap(help + "btn_Active");
		Assert.True(Shown(g, Menu_ + "Help/HelpPopup"));

		// The shield and the balls are taken before the start, and each shows on the board at
		// once.
		g.Tap(help + "btn_Shield"); // by video
		Assert.True(Shown(g, "Canvas/Board/Players/Shield"));
		g.Tap(help + "btn_Ball");
		Assert.True(Shown(g, "Canvas/Board/Players/Ball0"));

		Go(g);
		ShotOnShip(g);
		// The shield absorbs the first shot and is gone 1.5 s later, so the second shot kills the
		// ship.
		Assert.False(Player.Current.dead); // the shield takes the hit
		g.Wait(1.5f);
		Assert.False(Shown(g, "Canvas/Board/Players/Shield"));
		ShotOnShip(g);
		Assert.True(Player.Current.dead);
	}
	[Fact]
	public void LaserBeamStopsAtTheFirstEnemyAndShellsBurstIntoVolleys() {
		var g = Play(d => {
			// Main slot 1 takes the laser ship and main slot 2 takes ship 3 at tier 0; the level
			// starts on the laser ship.
			d.pref_configMain1[0] = Content.LaserShip;
			d.pref_configMain2[0] = 3; // the ship with bursting shells
			d.pref_tiersShip[3] = 0;
		});
		Go(g);
		Vector2 ship = Player.Current.center01;
		// Two sturdy enemies stand in line above the ship at 0.2 and 0.4; only the near one loses
		// life, so the beam stops there.
		int near = Enemy(ship + new Vector2(0, 0.2f), 1000);
		int far = Enemy(ship + new Vector2(0, 0.4f), 1000);
		g.Wait(0.5f);
		Assert.True(Life(near) < 1000);
		Assert.Equal(1000, Life(far));
		var beam = (RectTransform)Player.Current.currentLaser.transform;
		// The beam's height stays under 0.2 of the screen, which is the distance to the near
		// enemy.
		Assert.True(beam.sizeDelta.y < 0.2f * Screen.height);
		Player laserShip = Player.Current;
		// lazers holds only the beam that is on now.
		Assert.Equal(new[] { beam.gameObject }, laserShip.lazers);

		// The switch brings ship 3 in; the two drags give it a touch and move it 216 pixels aside.
		g.Tap(Hud + "WeaponsBar/btn_SwitchShip");
		g.Drag(540, 960);
		g.Drag(540 + 216, 960); // out from under the enemies, which would stop the shells
		// Clearing the pool means the counts after the wait are only shells (sprite 2) and burst
		// shots (sprite 0).
		ConfigIngame.I.playersBulletMover[0].bullets.CleanBullets();
		g.Wait(1f);
		Assert.True(Shots(2) > 0); // the shells
		Assert.True(Shots(0) >= 6); // a shell's burst

		// the lasers that rage switches follow the ship's new laser
		laserShip.Reset();
		// After Reset and one frame, lazers holds the ship's new currentLaser, not the old beam.
		g.Step();
		Assert.Equal(new[] { laserShip.currentLaser.gameObject }, laserShip.lazers);
	}

	[Fact]
	public void EachActiveItemDoesItsEffect() {
		// Each item gets its own fresh level, because Play with setup resets the engine; the item
		// goes into active slot 0 at tier 0.
		for (int item = 0; item < Data.nbActifs; item++) {
			var g = Play(d => { d.pref_configActif[0] = item; d.pref_tiersActif[item] = 0; });
			Go(g);
			Bullets ennemyShots = ConfigIngame.I.ennemyBulletSpawnConfig[Content.EnnemyShots].bm.bullets;
			// One still enemy shot near the ship shows which items clear shots; the target's
			// 100000 life keeps it alive through every effect.
			ConfigIngame.I.ennemyBulletSpawnConfig[Content.EnnemyShots].bm.AddBullet(0, Vector2.zero, Player.Current.center01 + new Vector2(0.1f, 0.1f), 0, 0, 0, 0, null, 0);
			int target = Enemy(Player.Current.center01 + new Vector2(0, 0.25f), 100000);
			// ItemNames gives the button name for the item index, as in btn_Molotov.
			g.Tap(Hud + "WeaponsBar/btn_" + InGameScene.ItemNames[item]);
			g.Wait(1f);
			switch (item) {
				case 0: Assert.True(Life(target) < 100000 - 500); break; // the fire burns the enemy (the ship's shots alone take some 200)
				case 1: Assert.Equal(0, ennemyShots.count); break; // the pulse clears enemy shots
				case 2: Assert.True(Life(target) < 100000 - 1000); break; // the bomb, whose pulse also clears the shots
				case 3: // the beam, with the ship's shots held
					Assert.True(Shown(g, "Canvas/Board/Players/Ship0/MonoLaser"));
					float before = Life(target);
					g.Wait(0.5f);
					Assert.True(Life(target) < before);
					break;
				case 4: Assert.True(Shots(1) > 0); break; // the rain, instead of the ship's shots
				case 5: Assert.True(Shots(4) > 0); break; // the spikes
				case 6: Assert.True(Life(target) < 100000 - 1000); break; // the missiles blow up on the enemy
			}
			// The shot survives every item except 1 and 2, the two that clear shots.
			Assert.Equal(item != 1 && item != 2, ennemyShots.count == 1);
			// Only items 3 to 5 replace the ship's weapon, and two seconds later every item's
			// replacement has ended.
			Assert.Equal(item >= 3 && item <= 5, GlobalWeapons.I.overrideWeapon);
			g.Wait(2f);
			Assert.False(GlobalWeapons.I.overrideWeapon); // the ship's own weapon is back
		}
	}

	[Fact]
	public void AnOverrideItemEndsAfterWingsThatDoNotLoop_AndItsSoundStopsForGood() {
		var g = Play(d => { d.pref_configActif[0] = 4; d.pref_tiersActif[4] = 0; }); // the rain
		Go(g);
		// The wings' private _loop flag is cleared, so each wing plays its idle once and the rain
		// ends within three seconds.
		foreach (AnimParts wing in (AnimParts[])Field(typeof(GlobalWeapons), "_wings").GetValue(GlobalWeapons.I))
			Field(typeof(AnimParts), "_loop").SetValue(wing, false); // the wings hide after one idle
		g.Tap(Hud + "WeaponsBar/btn_" + InGameScene.ItemNames[4]);
		g.Wait(3f);
		Assert.False(GlobalWeapons.I.overrideWeapon);

		// a sound stopped during its start clip does not go on to its loop
		var sound = new SoundGestion();
		// A sound is built from a start clip and a loop clip, then stopped 0.5 s in, while the
		// start clip is still playing.
		Field(typeof(SoundGestion), "_start").SetValue(sound, new RefAudioClip(Content.SoundPath("EarnMedal")));
		Field(typeof(SoundGestion), "_loop").SetValue(sound, new RefAudioClip(Content.SoundPath("MegaBomb")));
		sound.Start();
		g.Wait(0.5f);
		sound.Stop();
		g.Wait(2f);
		// Two seconds later the loop clip is not among the playing sounds.
		Assert.DoesNotContain(SoundEventManager.I.playing, p => p.clip.path == Content.SoundPath("MegaBomb"));
	}

	static FieldInfo Field(Type type, string name) {
		// Looks up a private instance field by name; GetField returns null when no such field
		// exists.
		return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
	}

	[Fact]
	public void AButtonWithoutAdvancedButtonTakesAPress_AndALiveWeaponPreviewPlays() {
		var g = Play();
		Go(g);
		// A bare UI object under the weapons bar, with no AdvancedButton.
		GameObject plain = SceneKit.Ui("Plain", g.Find(Hud + "WeaponsBar").transform);
		// The object is inactive while InGameButton is added, so its Awake and OnEnable wait until
		// activation and see the canvas already set.
		plain.SetActive(false);
		var button = plain.AddComponent<InGameButton>();
		button.canvas = (RectTransform)g.Find("Canvas").transform;
		plain.SetActive(true);
		// A null pointer event is enough for the press to register.
		button.OnPointerDown(null);
		Assert.True(button.isOnClick);

		// A weapon icon copied from the shop card prefab, set to weapon 1 and shown, fires its own
		// preview shots within one second.
		WeaponIcon icon = UnityEngine.Object.Instantiate(Menu.I.topUI.giftsParam.prefab_shopItem.cardPrefab.weaponIcon, g.Find("Canvas/Board").transform);
		icon.weaponIndex = 1;
		icon.gameObject.SetActive(true);
		g.Wait(1f);
		Assert.True(icon.GetComponentsInChildren<Bullets>().Sum(b => b.count) > 0);
	}

	[Fact]
	public void PickupsRaisePowerAmmoRageAndGifts() {
		var g = Play();
		Go(g);
		// Each pickup shows its effect: power level 1 with "POWER UP!", Molotov ammo from 3 to 4,
		// and the rage gauge up by 0.25.
		Pick(g, BonusItem.BonusType.PowerUp);
		Assert.Equal(1, Player.Current.bonusLevel);
		Assert.Equal("POWER UP!", Text(g, Hud + "TextEvents/TextEvent/txt_txtEvent"));
		Pick(g, BonusItem.BonusType.Molotov);
		Assert.Equal("4", Text(g, Hud + "WeaponsBar/btn_Molotov/txt_ammo"));
		float rage = g.Get<Slider>(Hud + "TopBar/UIRage/RageGauge").value;
		Pick(g, BonusItem.BonusType.RagBar);
		Assert.Equal(rage + 0.25f, g.Get<Slider>(Hud + "TopBar/UIRage/RageGauge").value, 2);
		// A gift is counted, and the collected bonus leaves the pool empty.
		Pick(g, BonusItem.BonusType.Gift);
		Assert.Equal(1, PlayerStats.stats.collected_gift);
		Assert.Equal(0, ConfigIngame.I.bonusMover.bullets.count);
		// Six power-ups in all leave the level at maxBonusLevel - 1, the cap.
		for (int i = 0; i < 5; i++) Pick(g, BonusItem.BonusType.PowerUp);
		Assert.Equal(ConfigIngame.I.maxBonusLevel - 1, Player.Current.bonusLevel);
	}

	[Fact]
	public void FullRageFiresEveryShipsWeaponUntilItRunsOut() {
		var g = Play();
		Go(g);
		// At 0.25 per bonus, four fill the gauge; the loop stops early if rage starts sooner.
		for (int i = 0; i < 4 && !RagBar.I.rag; i++) Pick(g, BonusItem.BonusType.RagBar);
		Assert.True(RagBar.I.rag);
		// Clearing first means Shots(1) counts only shots fired during rage, with Ship1's sprite
		// coming from Ship0.
		ConfigIngame.I.playersBulletMover[0].bullets.CleanBullets();
		g.Wait(1f);
		Assert.True(Shots(1) > 0); // Ship1's weapon fires from Ship0
		// After 5.5 s rage is over and the gauge is empty; with a cleared pool, only Ship0's own
		// sprite 0 is fired.
		g.Wait(4.5f);
		Assert.False(RagBar.I.rag);
		Assert.Equal(0, g.Get<Slider>(Hud + "TopBar/UIRage/RageGauge").value);
		ConfigIngame.I.playersBulletMover[0].bullets.CleanBullets();
		g.Wait(1f);
		Assert.Equal(0, Shots(1));
		Assert.True(Shots(0) > 0);
	}

	[Fact]
	public void HomingMissilesTurnTowardAnEnemyAndEnemyMissilesChaseTheShip() {
		var g = Play();
		Go(g);
		Bullets ennemies = ConfigIngame.I.all_ennemys_config[0].bm.bullets;
		// Waits up to 300 steps for an enemy whose x is at least 0.05, so that the missile placed
		// 0.1 to its right stays on the board.
		for (int t = 0; t < 300 && (ennemies.count == 0 || ennemies.bullets[0].center.x < 0.05f); t++) g.Step();
		BulletMoverDirection missiles = ConfigIngame.I.playersBulletMover[1];
		// heading straight up, the enemy up and to the left
		int m = missiles.AddBullet(3, new Vector2(0, 0.5f), ennemies.bullets[0].center + new Vector2(0.1f, -0.3f), 0, 0, 0, 0, null, 0);
		// The missile starts 0.1 right of and 0.3 below the enemy, heading up at 0.5; after one
		// step it heads left (x below -0.1) at the same speed.
		g.Step();
		Assert.True(missiles.directions[m].x < -0.1f);
		Assert.Equal(0.5f, missiles.directions[m].magnitude, 3);

		// an enemy missile falling past the ship's side bends onto it
		BulletMoverDirection chasers = ConfigIngame.I.ennemyBulletSpawnConfig[2].bm;
		// This enemy missile starts 0.2 to the side of the ship, falling at 0.3; straight down it
		// would miss, so the death within 3 s shows it bent.
		chasers.AddBullet(0, new Vector2(0, -0.3f), Player.Current.center01 + new Vector2(0.2f, 0.4f), 0, 0, 0, 0, null, 0);
		g.Wait(3f);
		Assert.Equal(1, PlayerStats.stats.death);
	}

	[Fact]
	public void ABladeCutsTheEnemiesAlongItsEdgeAndStays() {
		var g = Play();
		Go(g);
		// Mover 2 holds blades; the weapon gives each hit 10 damage.
		BulletMoverDirection blades = ConfigIngame.I.playersBulletMover[2];
		var w = ScriptableObject.CreateInstance<BulletWeaponScriptable>();
		w.damage = 10;
		Vector2 c = Player.Current.center01 + new Vector2(0.3f, 0.25f); // out of the ship's line of fire
		// the bar stands upright: a round blade of its size would miss the first and hit the second
		int along = Enemy(c + new Vector2(0, 0.11f), 1000);
		// Both enemies stand near the blade's center c, one 0.11 above it and one 0.1 to the side.
		int across = Enemy(c + new Vector2(0.1f, 0), 1000);
		// An angle of PI / 2 stands the blade upright, so its long edge reaches the enemy above
		// and not the one beside it.
		blades.AddBullet(0, Vector2.zero, c, Mathf.PI / 2, 0, 0, 0, w, 0);
		g.Step(3);
		// The enemy along the edge loses life, the one across keeps all 1000, and the blade is
		// still in its pool.
		Assert.True(Life(along) < 1000);
		Assert.Equal(1000, Life(across));
		Assert.Equal(1, blades.bullets.count); // hits do not spend the blade
	}
}
