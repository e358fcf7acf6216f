using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
	/// <summary>Slips mended in the game's code, each through the job it spoils.</summary>
	public class SlipTests {
		static void Fresh() {
			Engine.Reset();
			PlayerPrefs.FilePath = Path.GetTempFileName();
			PlayerPrefs.DeleteAll();
		}

		static void Frames(int n) {
			for (int i = 0; i < n; i++) Engine.Step(1f / 30f);
		}

		// A ship change resets the hitbox and laser-impact layers it moves under the new ship.
		[Fact]
		public void ShipChange_ClearsHitboxAndLaserImpactParticles() {
			Fresh();
			GameObject board = SceneKit.Root("Board");
			var config = board.AddComponent<ConfigIngame>();
			config.particules_shoot = SceneKit.Ui<Particule>("shoot", board.transform);
			config.particules_hitbox = SceneKit.Ui<Particule>("hitbox", board.transform);
			config.particules_impactLaser = SceneKit.Ui<Particule>("impactLaser", board.transform);
			GameObject garage = SceneKit.Root("Garage");
			Player first = SceneKit.Ui<Player>("Ship0", garage.transform), second = SceneKit.Ui<Player>("Ship1", garage.transform);
			board.SetActive(true);

			Player.Current = first;
			var pt = new Particule.PT(null, Vector2.zero, Vector2.zero, Color.white);
			foreach (Particule p in new[] { config.particules_hitbox, config.particules_impactLaser })
				p.AddBullet(null, null, 1, null, SceneKit.BlankSprite, Vector2.zero, pt, pt, pt, Vector2.zero, Vector2.zero, 0, 0, 1);
			Player.Current = second;

			Assert.Equal(0, config.particules_hitbox.count);
			Assert.Equal(0, config.particules_impactLaser.count);
			Assert.Same(second.transform, config.particules_hitbox.transform.parent);
		}

		// A timed muzzle FX emits what is owed over its time (3 bursts of 10 in 1 s), not a
		// full burst every frame.
		[Fact]
		public void TimedShotFx_EmitsOnlyTheOwedBursts() {
			Fresh();
			GameObject root = SceneKit.Root("Fx");
			var layer = SceneKit.Ui<Particule>("layer", root.transform);
			layer.global_time = true;
			root.SetActive(true);
			var fx = ScriptableObject.CreateInstance<EmitShootFX>();
			fx.timedEmission = true;
			fx.timeEmission = 1f;
			fx.emissionsPerSeconds = 3;
			var group = new EmitShootFX.EmitersGroup { numberParticles = 10, rayon = 0.1f, preferedSpeed = 0.25f };
			group.sprites.Add(SceneKit.BlankSprite);
			fx.emitersGroup.Add(group);

			fx.Emit(layer, new Vector2(0.5f, 0.5f), 1f, Color.white, 1f);
			Frames(45);

			// 30 particles of two triangles each (truncation may hold back a few).
			Assert.InRange(layer.count, 50, 60);
		}

		// A weapon track replays its pattern each cycle: one step of 2 shots whose volley
		// widens by one per repeat fires 1, 2, then 1, 2 again.
		[Fact]
		public void WeaponTrack_RestartsItsPatternEveryCycle() {
			Fresh();
			GameObject root = SceneKit.Root("Shots");
			var bullets = root.AddComponent<Bullets>();
			bullets.autoInit = false;
			var sprite = ScriptableObject.CreateInstance<BulletSprite>();
			sprite.s = SceneKit.BlankSprite;
			sprite.size = 0.01f;
			bullets.s = new[] { sprite };
			var mover = root.AddComponent<BulletMoverDirection>();
			mover.bullets = bullets;
			root.SetActive(true);
			var w = ScriptableObject.CreateInstance<BulletWeaponScriptable>();
			w.deltaTime = PapierAMusique.TimeUnit.DoubleCroche;
			w.spawns = new Vector2[0];
			w.tickmodulo = 10;
			w.ntickmoduled = 1;
			var seq = ScriptableObject.CreateInstance<BulletWeaponSeqScriptable>();
			seq.items = new BulletWeaponScriptableROOT[] { w };
			typeof(SequenceScriptableObject<BulletWeaponScriptableROOT, IBulletWeaponScriptableROOT>)
				.GetField("length", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(seq, new[] { 2 });
			var track = new Player.BulletShotData0<BulletWeaponMultiSeq>.PisteData(seq, PapierAMusique.I(PapierAMusique.Mode.Normal));
			var spawn = new[] { new ConfigIngame.BulletSpawnerConfig { bm = mover } };

			var volleys = new List<int>();
			for (int i = 0; i < 4; i++) {
				int before = bullets.count;
				track.Tick(new Vector2(0.5f, 0.2f), Mathf.PI / 2, spawn, 0, null, 0);
				volleys.Add(bullets.count - before);
			}

			Assert.Equal(new[] { 1, 2, 1, 2 }, volleys);
		}

		class Shown : MonoBehaviour {
			public int count;
			void OnEnable() { count++; }
		}

		// After the top bar is shown again, one tap on the greyed "coins for crystals" button
		// shows the "not enough crystals" help once.
		[Fact]
		public void TopBarShownTwice_DisabledBuyTapHelpsOnce() {
			Fresh();
			GameObject canvas = SceneKit.Root("Canvas");
			GameObject bar = SceneKit.Ui("TopUI", canvas.transform);
			var top = bar.AddComponent<TopUI>();
			top.isPreLevelTopUI = true;
			top.btn_buyCoinsWithCrystals = SceneKit.Ui<AdvancedButton>("btn_buyCoinsWithCrystals", bar.transform);
			top.btn_buyCoinsWithCrystals.interactable = false;
			top.txt_inAppPrices = new[] { SceneKit.Ui<Text>("price0", bar.transform), SceneKit.Ui<Text>("price1", bar.transform), SceneKit.Ui<Text>("price2", bar.transform) };
			top.helpButton = SceneKit.Ui<HelpButton>("help", canvas.transform);
			top.helpButton.popup = SceneKit.Ui("popup", top.helpButton.transform, typeof(Shown));
			top.helpButton.popup.SetActive(false);
			top.helpButton.txt = SceneKit.Ui<Text>("txt", top.helpButton.popup.transform);
			SceneKit.Fill(canvas);
			canvas.SetActive(true);
			Frames(1);
			// The player closes each help popup before the next one.
			top.btn_buyCoinsWithCrystals.OnClickDisabled.AddListener(top.helpButton.Close);
			bar.SetActive(false);
			bar.SetActive(true);

			top.btn_buyCoinsWithCrystals.OnPointerClick(new PointerEventData(null));

			Assert.Equal(1, top.helpButton.popup.GetComponent<Shown>().count);
			Assert.True(top.helpButton.popup.activeSelf);
		}

		// After a simple display of a weapon card, the next reward popup (coins given) still
		// shows its type label.
		[Fact]
		public void RewardPopup_AfterCardDisplay_ShowsTypeLabel() {
			Fresh();
			Content.Ensure();
			GameObject prefabs = SceneKit.Root("Prefabs");
			var shopItem = SceneKit.Ui("ShopItem", prefabs.transform, typeof(AspectRatioFitter), typeof(ShopItem)).GetComponent<ShopItem>();
			shopItem.cardPrefab = SceneKit.Ui<SelectCard>("Card", prefabs.transform);
			shopItem.cardPrefab.elemsColor = new[] { Color.white, Color.white, Color.white };
			SceneKit.Fill(prefabs);
			GameObject canvas = SceneKit.Root("Canvas");
			GameObject pan = SceneKit.Ui("popup_gift", canvas.transform);
			var popup = pan.AddComponent<PopupReward>();
			popup.prefab_shopItem = shopItem;
			typeof(PopupReward).GetField("pan_popupGift", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup, pan);
			popup.txt_giftType = SceneKit.Ui<Text>("txt_giftType", pan.transform);
			pan.SetActive(false);
			SceneKit.Fill(canvas);
			canvas.SetActive(true);

			popup.JustDisplay(RouletteShop.ItemType.PassivWeapon, 0, 1);
			Frames(2);
			popup.ClosePopup();
			popup.DisplayAndGive(RouletteShop.ItemType.Coins, 0, 100);
			Frames(2);

			Assert.True(popup.txt_giftType.gameObject.activeInHierarchy);
			Assert.Equal(TextManager.translate["res_coins"], popup.txt_giftType.text);
		}

		/// <summary>The LevelSelector scene on a save where ship 2 is not owned and ship 5 is.</summary>
		static GamePlayer MenuWithShip5(int cards) {
			var p = new GamePlayer(Path.GetTempFileName());
			Data.AddWeapon(Data.WeaponType.Ship, 5, cards);
			Data.I.pref_tiersShip[2] = -1;
			Data.I.pref_configMain3[0] = 0;
			Data.I.pref_configMain1[0] = 5;
			UnityEngine.SceneManagement.SceneManager.LoadScene("LevelSelector");
			p.Step(2);
			return p;
		}

		static int[] GridIds(GamePlayer p) {
			var ids = new List<int>();
			foreach (SelectCard c in p.Find("ShipSelector/Viewport/Grid").GetComponentsInChildren<SelectCard>()) ids.Add(c.itemID);
			return ids.ToArray();
		}

		// Opening the passive tab after a sorted ship view keeps every card's id: the next
		// ship view still lists each ship once, owned first.
		[Fact]
		public void PassiveTab_KeepsTheShipCardsIds() {
			GamePlayer p = MenuWithShip5(1);
			p.Tap("Slot_Main2/Card");
			p.Tap("ShipSelector/btn_Back");
			p.Wait(0.5f);
			p.Tap("Slot_Passive/Card");
			Assert.Equal(new[] { 0, 1, 2 }, GridIds(p));
			p.Tap("ShipSelector/btn_Back");
			p.Wait(0.5f);
			p.Tap("Slot_Main2/Card");

			Assert.Equal(new[] { 0, 1, 5, 2, 3, 4, 6 }, GridIds(p));
		}

		// Evolving ship 5 while the pool is sorted (ship 2 not owned) redraws ship 5's card
		// at its new tier, and no other card takes its pattern.
		[Fact]
		public void Evolve_RedrawsOnlyTheEvolvedShipsCard() {
			GamePlayer p = MenuWithShip5(5);
			p.Tap("Slot_Main1/Card");
			p.Tap("ShipSelector/btn_Upgrade");
			Assert.Equal(1, Data.I.pref_tiersShip[5]);

			var cards = p.Find("ShipSelector/Viewport/Grid").GetComponentsInChildren<SelectCard>(true);
			foreach (SelectCard c in cards) {
				if (c.itemID == 5) Assert.Equal(1, c.weaponStaticIcon.tierIndex);
				else Assert.NotEqual(5, c.weaponStaticIcon.weaponIndex);
			}
		}

		// With no sprite, the rope, the dotted paths and the gradient draw over their whole rect (the
		// dotted path on the white texture), and a mesh gradient still gets its material.
		[Fact]
		public void GraphicsWithNoSprite_DrawOverTheirRect() {
			Fresh();
			GameObject root = SceneKit.Root("Ui");
			RectTransform a = (RectTransform)SceneKit.Ui("a", root.transform).transform, b = (RectTransform)SceneKit.Ui("b", root.transform).transform;
			b.anchoredPosition = new Vector2(300, 200);
			var rope = SceneKit.Ui<Rope>("rope", root.transform);
			rope.from = new List<RectTransform> { a };
			rope.to = new List<RectTransform> { b };
			var hops = SceneKit.Ui<pointillésBase>("hops", root.transform);
			hops.from = rope.from;
			hops.to = rope.to;
			var dots = SceneKit.Ui<pointillés>("dots", root.transform);
			dots.roads = new List<pointillés.Road> { new pointillés.Road { from = a, to = b } };
			dots.lockAt = 1;
			var gradient = SceneKit.Ui("gradient", root.transform).AddComponent<degradeMesh>();
			gradient.UI = true;
			gradient.UIshader = Shader.Find("UI/Default");
			SceneKit.Ui("Meshes", root.transform).tag = "MeshContainer";
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			var sky = SceneKit.Ui("sky", root.transform).AddComponent<degradeMesh>();
			sky.MeshShader = Shader.Find("UI/Default");
			SceneKit.Fill(root);
			rope.s = hops.s = dots.sprite = gradient.s = sky.s = null;
			root.SetActive(true);
			Frames(1);

			Assert.Null(Engine.lastException);
			Assert.NotNull(dots.mainTexture);
			foreach (Graphic g in root.GetComponentsInChildren<Graphic>()) {
				Assert.NotEmpty(g.canvasMesh.vertices);
				foreach (Vector3 v in g.canvasMesh.vertices) Assert.False(float.IsNaN(v.x) || float.IsInfinity(v.x));
			}
		}

		// Blending a curve over 1 s with one over 2 s maps b start to start: b(t) = t gives
		// (0 + 2t) / 2 = t.
		[Fact]
		public void CurveBlend_MapsTheSecondCurveStartToStart() {
			AnimationCurve blend = EmitParticles.Blend(AnimationCurve.Linear(0, 0, 1, 0), AnimationCurve.Linear(0, 0, 2, 2));
			foreach (Keyframe k in blend.keys) Assert.Equal(k.time, k.value, 3);
		}

		// A tab slider of 5 stops whose stops 2 and 3 are locked (the weapon tabs with no active
		// weapon owned): on stop 1 the left arrow shows, since stop 0 is open.
		[Fact]
		public void TabSlider_ArrowsFadeOnlyAtTheLockOnTheirSide() {
			Fresh();
			GameObject root = SceneKit.Root("Tabs");
			var tabs = root.AddComponent<SliderWithMask>();
			tabs.nbPos = 5;
			tabs.slider = SceneKit.Ui<Slider>("slider", root.transform);
			tabs.arrowLeft = SceneKit.Ui<Image>("arrowLeft", root.transform).rectTransform;
			tabs.arrowRight = SceneKit.Ui<Image>("arrowRight", root.transform).rectTransform;
			tabs.lockValues.Add(new Vector2(0.5f, 0.9999f));
			SceneKit.Fill(root);
			root.SetActive(true);
			tabs.SetPositionID(1);
			Assert.Equal(1f, tabs.arrowLeft.GetComponent<Image>().color.a);
		}

		static int Arriving() {
			int n = 0;
			foreach (SoundEventManager.Sound s in SoundEventManager.I.playing)
				if (s.clip != null && s.clip.path.EndsWith("ShipArriving")) n++;
			return n;
		}

		// A level restarted from the pause menu loads once and plays "ShipArriving" once.
		[Fact]
		public void PauseRetry_PlaysTheArrivalOnce() {
			var g = new GamePlayer(Path.GetTempFileName(), "InGame");
			LevelSelector.SetLevelTrack();
			g.Wait(1f);
			Assert.Equal(1, Arriving());
			g.Press("Canvas/Menu/StartPlaying");
			g.Wait(2f);
			g.Tap("Canvas/Menu/Game/TopBar/UIPause/btn_Pause");
			g.Tap("Canvas/Menu/Pause/btn_Retry");
			g.Wait(0.2f);

			Assert.Equal(1, Arriving());
		}
	}
}
