using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class InGameTests {
	readonly ITestOutputHelper output;
	public InGameTests(ITestOutputHelper output) { this.output = output; }

	const string Start = "Canvas/Menu/StartPlaying";

	static GamePlayer Play() {
		return new GamePlayer(Path.GetTempFileName(), "InGame");
	}

	[Fact]
	public void Explore() {
		AppDomain.CurrentDomain.FirstChanceException += (o, e) => { if (!(e.Exception is System.IO.IOException) && !(e.Exception is System.Reflection.TargetInvocationException)) Console.Error.WriteLine("FIRST " + e.Exception); };
		var g = Play();
		g.Wait(1);
		g.Press(Start);
		g.Wait(2f);
		var cfg = ConfigIngame.I;
		for (int t = 0; t < 40; t++) {
			g.Wait(1f);
			output.WriteLine(t + " ship " + Player.Current.name + " " + Player.Current.center01 + " shots " + cfg.playersBulletMover[0].bullets.count
				+ " en " + cfg.all_ennemys_config[0].bm.bullets.count + "/" + cfg.all_ennemys_config[1].bm.bullets.count + "/" + cfg.all_ennemys_config[2].bm.bullets.count
				+ " eshots " + cfg.ennemyBulletSpawnConfig[0].bm.bullets.count + " bonus " + cfg.bonusMover.bullets.count + " score " + Score.score
				+ " killed " + PlayerStats.stats.killed + "/" + PlayerStats.stats.countEnnemySpawned + " death " + PlayerStats.stats.death + " prog " + Menu.I.ennemySP.progress
				+ " ended " + ConfigIngame.levelEnded + " gj " + Menu.I.goodJob.activeSelf + " go " + Menu.I.gameover.pan_GO.activeSelf + "/" + Menu.I.gameover.pan_preGO.activeSelf
				+ " powerup " + PlayerStats.stats.powerup + " molo " + GlobalWeapons.I.MolotovItem.ammo);
			if (Menu.I.goodJob.activeSelf) break;
		}
		output.WriteLine(g.Show());
	}
}
