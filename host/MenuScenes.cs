/*
 * Builds the Loading, Home and LevelSelector menu scenes entirely in code. Each builder creates a
 * root canvas, adds components and named child objects through SceneKit, and wires button and
 * slider listeners to methods of the components it creates. BuildLevelSelector sets the shared ui
 * and hitboxFX fields first, because the view and widget helpers below copy them into every card,
 * icon and AdvancedButton they build. It then builds hidden prefab views and the pages, popups,
 * top bar and map, which need each other's references. Finally it calls SceneKit.Fill, clears the
 * card drag state and activates the root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host {
	/// <summary>
	/// The Loading, Home and LevelSelector scenes. LevelSelector is the menu scene: the ship-config
	/// screen with its weapon selector, the menu pages (daily gift, quests, config, shop, settings) on
	/// a scrolled strip, the top bar, and the level map with its pre-level popup.
	/// </summary>
	public static class MenuScenes {
		/// <summary>
		/// The UI component of the latest BuildLevelSelector call. ABtn, Card, AvatarView,
		/// QuestItemView, BuildQuests and BuildTopUI copy it into what they build, so it must be
		/// assigned before any of them run.
		/// </summary>
		static UI ui;
		/// <summary>
		/// One EmitShootFX instance shared by every weapon icon that Icon builds. It is created
		/// once per BuildLevelSelector call, before the first Card.
		/// </summary>
		static EmitShootFX hitboxFX;

		// ---------------------------------------------------------------- Loading and Home

		public static void BuildLoading() {
			// Builds the loading screen: a CheckAds, a background, a progress slider and two
			// texture arrays are handed to the LoadingScreen component before the root is shown.
			Content.Ensure();
			GameObject root = SceneKit.Root("Canvas");
			Canvas(root, RenderMode.ScreenSpaceOverlay);
			var ls = root.AddComponent<LoadingScreen>();
			ls.checkAds = root.AddComponent<CheckAds>();
			ls.background = SceneKit.Ui<RawImage>("background", root.transform);
			ls.loadingBar = Sld(root.transform, "loadingBar");
			// One texture per world, using integer division: with 30 levels and 10 per world, this
			// gives 3 textures named planet0 to planet2.
			ls.planetBgs = Textures("planet", Data.nbLevels / Data.levelsPerWorld);
			ls.menusBgs = Textures("menu", 2);
			SceneKit.Fill(root);
			root.SetActive(true);
		}

		/// <summary>The title screen: one button that goes to the menus through the loading screen.</summary>
		public static void BuildHome() {
			Content.Ensure();
			GameObject root = SceneKit.Root("Canvas");
			Canvas(root, RenderMode.ScreenSpaceOverlay);
			Btn(root.transform, "btn_Play", () => LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.LevelSelector));
			root.SetActive(true);
		}

		// ---------------------------------------------------------------- LevelSelector

		public static void BuildLevelSelector() {
			// The order matters: hitboxFX and ui are set before any card, button or icon is made,
			// because those helpers read both static fields.
			Content.Ensure();
			hitboxFX = ScriptableObject.CreateInstance<EmitShootFX>();
			GameObject root = SceneKit.Root("Canvas");
			Transform rt = root.transform;
			Canvas canvas = Canvas(root, RenderMode.ScreenSpaceCamera);
			ui = root.AddComponent<UI>();
			var checkAds = root.AddComponent<CheckAds>();
			root.AddComponent<QuestsRecompenses>();

			// Prefabs: kept apart, never run; Instantiate gives live copies.
			GameObject prefabs = SceneKit.Root("Prefabs");
			// The card prefab is the only card whose advBtn click opens the ship selector. The
			// slot cards built in BuildConfigs get no such listener.
			SelectCard cardPrefab = Card(prefabs.transform, "prefab_card");
			cardPrefab.advBtn.onClick.AddListener(cardPrefab.OnClick_ShipSelector);
			SceneKit.Fill(cardPrefab.gameObject);
			// The shop item keeps a reference to the card prefab, and the quest prefab in turn
			// keeps the shop item prefab, so these three are built in this order.
			ShopItem shopItemPrefab = ShopItemView(prefabs.transform, "prefab_shopItem", cardPrefab);
			SceneKit.Fill(shopItemPrefab.gameObject);
			QuestsItem questPrefab = QuestItemView(prefabs.transform, shopItemPrefab);
			SceneKit.Fill(questPrefab.gameObject);
			SelectAvatar avatarPrefab = AvatarView(prefabs.transform);
			SceneKit.Fill(avatarPrefab.gameObject);

			// Sizes the player bullet pools before any page that shows weapon previews is built.
			BuildConfigLevelSelector(rt);

			// ---- MainMenu
			GameObject mmGo = SceneKit.Ui("MainMenu", rt);
			var mm = mmGo.AddComponent<MainMenu>();
			Transform mmT = mmGo.transform;
			mm.ui = ui;
			mm.canvas = canvas;
			mm.checkAds = checkAds;
			mm.prefab_card = cardPrefab.gameObject;

			var help = SceneKit.Ui("Help", rt).AddComponent<HelpButton>();
			help.popup = Off(SceneKit.Ui("Popup", help.transform));
			help.txt = Txt(help.popup.transform, "txt");
			Btn(help.popup.transform, "btn_Close", help.Close);
			mm.helpButton = help;

			// Door: shown with the config screen; its button flies to the level map.
			GameObject door = SceneKit.Ui("Door", rt);
			GameObject doorPanels = SceneKit.Ui("DoorPanels", door.transform);
			// The Door pan disables its DoorPanels child as its transition instead of moving it.
			PanOf(door, new Pan.Anim { mode = Pan.Transition.Disable, toDisable = doorPanels });

			GameObject mainUI = Off(SceneKit.Ui("MainUI", mmT));
			PanOf(mainUI, new Pan.Anim { mode = Pan.Transition.MoveToBottom });
			mm.pan_mainUI = mainUI;
			Btn(mainUI.transform, "btn_Home", mm.BackToHome);
			Btn(mainUI.transform, "btn_Quit", mm.ShowQuit);
			Btn(mainUI.transform, "btn_BackToConfig", mm.MainMenu_BackToConfig);

			// Strip of pages, scrolled by the bottom slider.
			GameObject slide = SceneKit.Ui("SlideMenus", mmT);
			// The strip pan carries two animations, to the bottom and to the left.
			// ScrollMenus.anims gets its own pair of the same modes.
			Pan slidePan = PanOf(slide, new Pan.Anim { mode = Pan.Transition.MoveToBottom }, new Pan.Anim { mode = Pan.Transition.MoveToLeft });
			mm.pan_slideMenus = slide;
			var sm = slide.AddComponent<ScrollMenus>();
			mm.scrollMenus = sm;
			sm.pan_slideMenus = slidePan;
			sm.anims = new[] { new Pan.Anim { mode = Pan.Transition.MoveToBottom }, new Pan.Anim { mode = Pan.Transition.MoveToLeft } };
			var ads = slide.AddComponent<PluginProps.AdsSprite>();
			ads.canvas = canvas;
			ads.position = PluginProps.AdUserPos.BOTTOM;
			sm.adsSprite = ads;
			slide.AddComponent<PubInfo>(); // ScrollMenus sizes the strip with its static GetPubSize(adsSprite)
			// The strip's width follows its height (HeightControlsWidth), so five pages side by
			// side keep their shape on any screen height.
			GameObject strip = SceneKit.Ui("Strip", slide.transform, typeof(AspectRatioFitter));
			sm.scrollRect = (RectTransform)strip.transform;
			sm.aspRat = strip.GetComponent<AspectRatioFitter>();
			sm.aspRat.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
			Transform stripT = strip.transform;

			GameObject pDaily = SceneKit.Ui("DailyGift", stripT);
			GameObject pQuests = SceneKit.Ui("Quests", stripT);
			GameObject pConfigs = SceneKit.Ui("Configs", stripT);
			GameObject pShop = SceneKit.Ui("Shop", stripT);
			GameObject pSettings = SceneKit.Ui("Settings", stripT);
			sm.pan_screens = new[] { pDaily, pQuests, pConfigs, pShop };
			sm.nbScreens = 5;
			mm.pan_dailyGift = pDaily;
			mm.pan_quests = pQuests;
			mm.pan_configs = pConfigs;
			mm.pan_shop = pShop;
			PanOf(pConfigs, new Pan.Anim { mode = Pan.Transition.MoveToLeft });

			// Bottom bar: five stops, one per page; 2 is the config page.
			SliderWithMask bot = Swm(mainUI.transform, "BotSlider", 5, mm.BotSlider_CallBack, false);
			// The five stops are 0 to 4, in strip order: DailyGift 0, Quests 1, Configs 2, Shop 3,
			// Settings 4. Setting both startPos and positionID to 2 opens the menu on the config
			// page.
			bot.startPos = bot.positionID = 2;
			// Swm was told not to auto-update, so this single listener does the work in a fixed
			// order: snap the slider, then move the strip, then notify SwitchMenus. SwitchMenus is
			// looked up at call time, so adding it a few lines later is fine.
			bot.slider.onValueChanged.AddListener(v => { bot.UpdatePos(); sm.ReposScroll(); bot.GetComponent<SwitchMenus>().OnChange_SliderValue(); });
			sm.sliderMenus = bot.slider;
			mm.swm_botUI = bot;
			var follow = SceneKit.Ui("Highlight", bot.slider.transform).AddComponent<Follow>();
			// Finds the child that Sld always names "Handle". Renaming it in Sld would leave the
			// highlight with no target.
			follow.target = bot.slider.transform.Find("Handle");
			// The highlight is one stop wide; the slider resizes it when it repositions.
			var hl = (RectTransform)follow.transform;
			// Anchored to the left edge at full height and zero width. The width comes from
			// AutoResize: a ratio of 1/5 = 0.2 of the slider rect, one stop wide.
			hl.anchorMin = Vector2.zero;
			hl.anchorMax = new Vector2(0, 1);
			var fit = follow.gameObject.AddComponent<AutoResize>();
			fit.rect = hl;
			fit.basedOnRectSize = true;
			fit.baseRect = (RectTransform)bot.slider.transform;
			fit.canvas = (RectTransform)rt;
			fit.ratio = 1f / bot.nbPos;
			fit.lockY = true;
			bot.gameObject.AddComponent<SwitchMenus>();

			var pastilles = SceneKit.Ui("Pastilles", mmT).AddComponent<PastilleQuests>();
			mm.pastilleQuests = pastilles;
			pastilles.globalslider = bot;

			// BuildConfigs runs before BuildShipSelector, yet its slot lambdas use
			// mm.weapons_slider. This works because the field is read at click time, not at build
			// time.
			BuildConfigs(mm, pConfigs.transform, canvas);
			BuildShipSelector(mm, mmT, cardPrefab);
			DailyGifts dg = BuildDailyGifts(pDaily.transform);
			BuildQuests(pQuests.transform, questPrefab, pastilles);
			// The pastilles get the daily gifts only after BuildDailyGifts has created the
			// DailyGifts component on the page.
			pastilles.dg = dg;
			pShop.AddComponent<RouletteShop>();
			BuildSettings(pSettings.transform);

			// Popups of the main menu.
			GameObject popupGift = Off(SceneKit.Ui("PopupGift", mmT));
			var reward = popupGift.AddComponent<PopupReward>();
			mm.pan_popupGift = popupGift;
			mm.giftsParam = reward;
			reward.prefab_shopItem = shopItemPrefab;
			// These PopupReward fields are set by name through reflection, so each name must match
			// a field on PopupReward exactly, or Set throws.
			Set(reward, "pan_popupGift", popupGift);
			Set(reward, "giftHolder", (RectTransform)SceneKit.Ui("giftHolder", popupGift.transform).transform);
			reward.txt_giftType = Txt(popupGift.transform, "txt_giftType");
			reward.txt_giftName = Txt(popupGift.transform, "txt_giftName");
			reward.gauge = Sld(popupGift.transform, "gauge");
			reward.txt_gaugeProgress = Txt(reward.gauge.transform, "txt_gaugeProgress");
			reward.newItem = SceneKit.Ui("newItem", popupGift.transform);
			GameObject convert = SceneKit.Ui("convertHolder", popupGift.transform);
			Set(reward, "convertHolder", convert);
			Set(reward, "txt_convert", Txt(convert.transform, "txt_convert"));
			Btn(popupGift.transform, "btn_Close", reward.ClosePopup);

			GameObject quit = Off(SceneKit.Ui("Quit", mmT));
			mm.pan_quit = quit;
			Btn(quit.transform, "btn_Yes", mm.QuitYes);
			Btn(quit.transform, "btn_No", mm.QuitNo);

			GameObject backHome = Off(SceneKit.Ui("BackToHome", mmT));
			mm.pan_backToHome = backHome;
			Btn(backHome.transform, "btn_GoHome", mm.LoadHome);

			var tuto = SceneKit.Ui("Tuto", mmT).AddComponent<Tuto>();
			tuto.pan_base = Off(SceneKit.Ui("pan_base", tuto.transform));
			// The shop tutorial has two steps, both hidden under a hidden pan_base. Tuto's own
			// code shows them.
			var shopSteps = new Tuto.Steps { type = Tuto.TutoType.Shop, steps = new[] { Off(SceneKit.Ui("ShopStep1", tuto.pan_base.transform)), Off(SceneKit.Ui("ShopStep2", tuto.pan_base.transform)) } };
			tuto.tutos.Add(shopSteps);
			Btn(tuto.pan_base.transform, "btn_Next", tuto.Click_Next);
			mm.tuto = tuto;

			// ---- TopUI
			TopUI top = BuildTopUI(rt, mm, avatarPrefab, pShop.transform, pastilles);

			// ---- LevelSelector: the map (Space) with its panels
			var lsGo = SceneKit.Ui("LevelSelector", rt);
			var ls = lsGo.AddComponent<LevelSelector>();
			ls.ui = ui;
			ls.pan_door = door;
			ls.pan_TopUI = top.gameObject;
			ls.gpgsPanel = lsGo.AddComponent<GPGSPanel>();
			ls.mainMenuSliders = new[] { follow };
			// BuildMap sets ls.pan_goToSpace. The star field below is parented to it, so it must
			// come after this call.
			BuildMap(ls, lsGo.transform, rt, mm, shopItemPrefab);
			// A star field behind the map (nothing in src starts its warp).
			var star = SceneKit.Ui("star", prefabs.transform).AddComponent<TrailRenderer>();
			var stars = SceneKit.Ui("StarField", ls.pan_goToSpace.transform).AddComponent<SpeedOfLightFX>();
			stars.prefab_star = star.gameObject;
			stars.canvas = (RectTransform)rt;
			stars.nbElem = 5;
			stars.time = 1;
			// Going to space first switches LevelSelector to the map, then turns its UI on and the
			// main menu UI off. The map's back button in BuildMap reverses these three steps.
			Btn(door.transform, "btn_GoToSpace", () => { ls.Go_LevelSelector(); ls.LevelSelector_UI(true); mm.MainMenu_UI(false); });

			SceneKit.Fill(root);
			// Fields a saved scene leaves empty.
			mm.currentCardSelected = null;
			// These assignments run after SceneKit.Fill and before the root is activated, so
			// whatever Fill put in these fields is replaced before the scene runs.
			mm.originCardPos = null;
			mm.currentCardDrag = null;
			root.SetActive(true);
		}

		static void BuildConfigLevelSelector(Transform parent) {
			// Makes one player bullet pool for each bullet index used by any weapon item, with at
			// least one pool.
			var cls = SceneKit.Ui("ConfigLevelSelector", parent).AddComponent<ConfigLevelSelector>();
			// For example, items with bulletsIndex 0 and 2 give n = 3. If no item implements
			// IBulletWeaponScriptable, n stays 1.
			int n = 1;
			foreach (GameLib.WeaponEntry w in GameLib.I.l_weapons)
				foreach (Player.BulletShotData t in w.tiers)
					for (int s = 0; s < t.seqs.Count; s++)
						for (int i = 0; i < t.seqs[s].ItemsLength; i++) {
							// Items that are not IBulletWeaponScriptable give null here and are
							// skipped.
							var bw = t.seqs[s].getItem(i) as IBulletWeaponScriptable;
							if (bw != null) n = Math.Max(n, bw.bulletsIndex + 1);
						}
			cls.playersBulletMover = new BulletMoverDirection[n];
			cls.playersBulletSpawnConfig = new ConfigIngame.BulletSpawnerConfig[n];
			for (int i = 0; i < n; i++) {
				GameObject go = SceneKit.Ui("PlayerShots" + i, cls.transform);
				var b = go.AddComponent<Bullets>();
				b.kind = Bullets.Kind.PlayerShots;
				b.s = Content.PlayerShotSprites;
				b.shader = Shader.Find("UI/Default");
				var bm = go.AddComponent<BulletMoverDirection>();
				bm.bullets = b;
				// Each pool is flagged as a demo and built without a quadtree. The damage and
				// event movers share the same Bullets instance.
				bm.demo = true;
				bm.use_quadtree = false;
				go.AddComponent<BulletDamageMover>().b = b;
				go.AddComponent<BulletMoverEvent>().b = b;
				cls.playersBulletMover[i] = bm;
				// The spawn config at index i points at the mover at the same index, so the two
				// arrays stay aligned.
				cls.playersBulletSpawnConfig[i] = new ConfigIngame.BulletSpawnerConfig { bm = bm };
			}
		}

		// ---- the config page: five slot cards and the config slider
		static void BuildConfigs(MainMenu mm, Transform page, Canvas canvas) {
			// The slot order gives the indices: 0 to 2 are the main weapons, 3 is Active and 4 is
			// Passive. The slotButtons[3] and [4] choices below depend on this order.
			string[] slots = { "Main1", "Main2", "Main3", "Active", "Passive" };
			mm.weaponsConfig = new SelectCard[5];
			mm.weaponsOrigins = new Transform[5];
			var slotButtons = new AdvancedButton[5];
			for (int i = 0; i < 5; i++) {
				// The slot is the button (a live preview card is not): it puts the tabs on its slot, then opens the selector.
				int k = i;
				// ct is captured while still null and assigned after the card exists. The lambda
				// reads it only when clicked, so it always passes this slot's card.
				Transform ct = null;
				slotButtons[i] = ABtn(page, "Slot_" + slots[i], () => { mm.weapons_slider.SetPositionID(k); mm.Go_ShipSelector(ct); }, null);
				Transform slot = slotButtons[i].transform;
				SelectCard c = Card(slot, "Card");
				ct = c.transform;
				mm.weaponsConfig[i] = c;
				mm.weaponsOrigins[i] = slot;
				mm.weapons.Add(ct);
			}
			mm.btnCardActive = slotButtons[3];
			mm.btnCardPassive = slotButtons[4];
			// A disabled Active slot reports lock 0 and a disabled Passive slot reports lock 1.
			mm.btnCardActive.OnClickDisabled.AddListener(() => mm.Click_LockWeapon(0));
			mm.btnCardPassive.OnClickDisabled.AddListener(() => mm.Click_LockWeapon(1));

			// Three config stops. Only configs 2 and 3 get a lock overlay, which passes its own
			// number to Click_LockConfig.
			mm.config_slider = Swm(page, "ConfigSlider", 3, mm.Update_Configs, true);
			mm.cadenasConfig = new[] { SceneKit.Ui("Lock_Config2", page), SceneKit.Ui("Lock_Config3", page) };
			Btn(mm.cadenasConfig[0].transform, "btn_Lock", () => mm.Click_LockConfig(2));
			Btn(mm.cadenasConfig[1].transform, "btn_Lock", () => mm.Click_LockConfig(3));
			// Each Txts call makes a pair named with _a and _b suffixes, for example txt_config1_a
			// and txt_config1_b.
			mm.txt_config1 = Txts(page, "txt_config1");
			mm.txt_config2 = Txts(page, "txt_config2");
			mm.txt_config3 = Txts(page, "txt_config3");
			mm.txt_main1 = Txts(page, "txt_main1");
			mm.txt_main2 = Txts(page, "txt_main2");
			mm.txt_main3 = Txts(page, "txt_main3");
			mm.txt_active = Txts(page, "txt_active");
			mm.txt_passive = Txts(page, "txt_passive");
			Btn(page, "btn_Probe", mm.Click_LockSonde);
		}

		// ---- the weapon selector: grid of cards, level up, evolve, buy cards
		static void BuildShipSelector(MainMenu mm, Transform parent, SelectCard cardPrefab) {
			// The selector starts hidden. It is a centred 1000×1600 rect, and the two reference
			// rects below have the same size.
			GameObject sel = Off(SceneKit.Ui("ShipSelector", parent));
			Transform s = sel.transform;
			mm.pan_shipSelector = sel;
			mm.shipSelector_rect = (RectTransform)s;
			mm.shipSelector_rect.anchorMin = mm.shipSelector_rect.anchorMax = new Vector2(0.5f, 0.5f);
			mm.shipSelector_rect.sizeDelta = new Vector2(1000, 1600);
			mm.shipSelectorRefSize = Sized(s, "RefSize", 1000, 1600);
			mm.popupEvolved_rect = Sized(s, "EvolvedSize", 1000, 1600);
			mm.targetCardPos = SceneKit.Ui("CardPos", s).transform;
			// Five stops matching the five slots. The slot buttons call SetPositionID with their
			// index. SwitchShip.OnSwitch becomes the callback once SwitchShip exists.
			mm.weapons_slider = Swm(s, "WeaponsSlider", 5, null, true);
			var sw = mm.weapons_slider.gameObject.AddComponent<SwitchShip>();
			sw.swm = mm.weapons_slider;
			mm.weapons_slider.callback.AddListener(sw.OnSwitch);

			GameObject viewport = SceneKit.Ui("Viewport", s);
			GameObject grid = SceneKit.Ui("Grid", viewport.transform, typeof(GridLayoutGroup));
			mm.cardsGrid = grid.GetComponent<GridLayoutGroup>();
			// Grid cells start at 10×10 with 20 spacing.
			mm.cardsGrid.cellSize = new Vector2(10, 10);
			mm.cardsGrid.spacing = new Vector2(20, 20);
			mm.cardsGrid_rect = (RectTransform)grid.transform;
			GameObject cross = SceneKit.Ui("Cross", grid.transform);
			mm.cross = cross.transform;
			mm.cross_haloShip = SceneKit.Ui("HaloShip", cross.transform);
			mm.cross_haloActif = SceneKit.Ui("HaloActif", cross.transform);
			mm.instantCrossPos = true;
			mm.crossSpeed = 0.2f;
			mm.transitionSpeed = 0.2f;

			mm.txt_weaponName = Txt(s, "txt_weaponName");
			mm.txt_weaponDPS = Txt(s, "txt_weaponDPS");
			mm.txt_lvUpPrice = Txt(s, "txt_lvUpPrice");
			mm.btn_levelUp = ABtn(s, "btn_LevelUp", mm.LevelUpCard, mm.LevelUpLocked);
			mm.btn_select = ABtn(s, "btn_Select", mm.Select, null);
			mm.btn_Upgrade = ABtn(s, "btn_Upgrade", mm.Show_BuyCardsPopup, mm.UpgradeLocked);
			// Two separate 4×4 sprites for the upgrade button's two states.
			mm.icn_UpgradeCardState = new[] { NewSprite(), NewSprite() };
			Btn(s, "btn_HelpLevelUp", mm.ClickHelp_LevelUp);
			Btn(s, "btn_HelpUpgrade", mm.ClickHelp_Upgrade);
			Btn(s, "btn_Back", mm.Back_ShipSelector);
			mm.linkLevel = (RectTransform)SceneKit.Ui("linkLevel", s).transform;
			mm.cardLevel = SceneKit.Ui("cardLevel", s).transform;
			mm.linkUpgrade = (RectTransform)SceneKit.Ui("linkUpgrade", s).transform;
			mm.cardUpgrade = SceneKit.Ui("cardUpgrade", s).transform;
			mm.lockActifs = SceneKit.Ui("lockActifs", s);
			mm.lockPassifs = SceneKit.Ui("lockPassifs", s);
			mm.anim_main1 = Off(SceneKit.Ui("anim_main1", s));
			mm.anim_main2 = Off(SceneKit.Ui("anim_main2", s));
			mm.anim_main3 = Off(SceneKit.Ui("anim_main3", s));
			mm.anim_active = Off(SceneKit.Ui("anim_active", s));
			mm.anim_passive = Off(SceneKit.Ui("anim_passive", s));

			GameObject buy = Off(SceneKit.Ui("BuyCards", s));
			mm.pan_buyCards = buy;
			mm.buyCards_cardPreview = Card(buy.transform, "CardPreview");
			mm.txt_evolve = Txt(buy.transform, "txt_evolve");
			mm.buyCard_lvGauge = Sld(buy.transform, "gauge");
			mm.buyCard_txt_progress = Txt(buy.transform, "txt_progress");
			mm.buyCard_txt_crystalRequired = new Text[3];
			mm.buyCard_txt_nbCardsToBuy = new Text[3];
			mm.btn_buyCard = new AdvancedButton[3];
			// Three card-buying buttons. Each passes its own index k to BuyCard and, when
			// disabled, to BuyCardLocked, and has a price and count text inside it.
			for (int i = 0; i < 3; i++) {
				int k = i;
				AdvancedButton b = ABtn(buy.transform, "btn_BuyCard" + i, () => mm.BuyCard(k), () => mm.BuyCardLocked(k));
				mm.btn_buyCard[i] = b;
				mm.buyCard_txt_crystalRequired[i] = Txt(b.transform, "txt_price");
				mm.buyCard_txt_nbCardsToBuy[i] = Txt(b.transform, "txt_nb");
			}
		}

		// ---- the daily gift page: nine tiles, one a day
		static DailyGifts BuildDailyGifts(Transform page) {
			var dg = page.gameObject.AddComponent<DailyGifts>();
			dg.prefab_giftsItem = SceneKit.Ui("prefab_giftsItem", page);
			dg.claimButton = Btn(page, "btn_Claim", dg.Click_ClaimGift).gameObject;
			dg.noClaimButton = SceneKit.Ui("NoClaim", page);
			// Nine gifts in day order. The ninth is a ship with item ID 3. Tiles are named Gift1
			// to Gift9 after their position.
			var gifts = new[] {
				Item(RouletteShop.ItemType.Coins, 0, 100), Item(RouletteShop.ItemType.Crystals, 0, 5), Item(RouletteShop.ItemType.Coins, 0, 300),
				Item(RouletteShop.ItemType.Consommable, 0, 1), Item(RouletteShop.ItemType.Coins, 0, 500), Item(RouletteShop.ItemType.Crystals, 0, 10),
				Item(RouletteShop.ItemType.Exp, 0, 200), Item(RouletteShop.ItemType.Coins, 0, 1000), Item(RouletteShop.ItemType.Ship, 3, 1)
			};
			for (int i = 0; i < gifts.Length; i++) {
				var g = SceneKit.Ui("Gift" + (i + 1), page).AddComponent<GiftItem>();
				g.itemConfig = gifts[i];
				// Each tile shows one of claimed, current or future. Its icon, amount and day text
				// start blank.
				g.icon = Img(g.transform, "icon");
				g.txt_amount = Txt(g.transform, "txt_amount");
				g.txt_day = Txt(g.transform, "txt_day");
				g.go_claimed = SceneKit.Ui("claimed", g.transform);
				g.go_current = SceneKit.Ui("current", g.transform);
				g.go_future = SceneKit.Ui("future", g.transform);
			}
			return dg;
		}

		// ---- the quests page: daily and lifetime quests, two tabs
		static void BuildQuests(Transform page, QuestsItem prefab, PastilleQuests pastilles) {
			var q = page.gameObject.AddComponent<Quests>();
			// Lifetime quest ranks are stored in a saved int array. The daily quests below use
			// three such arrays.
			q.achievment_Rang = Arr("pref_quests_rang");
			// Reading the first entry: it counts the saved int pref_quests_CountLevelUpCard, with
			// tiers 1, 3, 5 and step 5, and pays into the Coins array at index 0 with 200, 400,
			// 600 and step 200.
			q.items = new List<Quests.ItemAddon> {
				Quest("quests_levelUp", "pref_quests_CountLevelUpCard", "Coins", 0, new[] { 1, 3, 5 }, 5, new[] { 200, 400, 600 }, 200),
				Quest("quests_levels", "pref_quests_total_level_done", "Crystals", 0, new[] { 1, 5, 10 }, 10, new[] { 5, 10, 20 }, 10),
				Quest("quests_kill", "pref_quests_total_killed", "Exp", 0, new[] { 50, 200 }, 500, new[] { 100, 300 }, 300),
			};
			// The daily quests sit on their own child object, with one tier each and a step of 0
			// for rewards.
			var daily = SceneKit.Ui("DailyQuestsData", page).AddComponent<Quests>();
			daily.daily = true;
			daily.achievment_Rang = Arr("pref_quests_daily_rang");
			daily.base_value = Arr("pref_quests_daily_base_val");
			daily.maxrang = Arr("pref_quests_daily_max_rang");
			daily.items = new List<Quests.ItemAddon> {
				Quest("quests_levels", "pref_quests_total_level_done", "Coins", 0, new[] { 1 }, 1, new[] { 300 }, 0),
				Quest("quests_kill", "pref_quests_total_killed", "Crystals", 0, new[] { 30 }, 30, new[] { 5 }, 0),
			};

			// Both content parents are children of one ScrollRect. SwitchQuests swaps between
			// them.
			GameObject scroll = SceneKit.Ui("Scroll", page, typeof(ScrollRect));
			var spawn = scroll.AddComponent<QuestsGraphicalSpawn>();
			spawn.prefab = prefab;
			spawn.parent = (RectTransform)SceneKit.Ui("QuestsContent", scroll.transform).transform;
			spawn.q = q;
			spawn.ui = ui;
			// timerReset counts the daily reset down under an object named "DailyQuest".
			GameObject dailyRoot = SceneKit.Ui("DailyQuest", page);
			var dspawn = dailyRoot.AddComponent<DailyQuestsGraphicalSpawn>();
			dspawn.prefab = prefab;
			dspawn.parent = (RectTransform)SceneKit.Ui("DailyContent", scroll.transform).transform;
			dspawn.q = daily;
			dspawn.ui = ui;
			var timer = SceneKit.Ui("txt_timer", dailyRoot.transform, typeof(Text)).AddComponent<timerReset>();
			timer.txt = timer.GetComponent<Text>();
			timer.t = new ScriptFieldPlayerPreferenceDateTime { member = "pref_quests_daily_reset_date" };
			timer.gameObject.AddComponent<CheckTimer>().callback = new Button.ButtonClickedEvent(); // a once-a-second tick, nothing bound

			var sq = page.gameObject.AddComponent<SwitchQuests>();
			// Two tabs: stop 0 shows daily quests and stop 1 shows lifetime quests, as the tab
			// buttons below show. The slider auto-snaps and calls sq.Switch.
			SliderWithMask tabs = Swm(page, "TabsSlider", 2, sq.Switch, true);
			sq.swm = tabs;
			sq.scrollRect = scroll.GetComponent<ScrollRect>();
			sq.scrollBar = SceneKit.Ui<Scrollbar>("Scrollbar", scroll.transform);
			sq.quests_content = spawn.parent;
			sq.dailyQuests_content = dspawn.parent;
			sq.dailyElems = new[] { dailyRoot };
			Btn(page, "btn_TabDaily", () => tabs.SetPositionID(0));
			Btn(page, "btn_TabQuests", () => tabs.SetPositionID(1));
			// The quest pastilles keep both spawners and the tab slider, so they are built here
			// and not in BuildLevelSelector.
			pastilles.quests = spawn;
			pastilles.quests_daily = dspawn;
			pastilles.questsSlider = tabs;
		}

		// ---- the settings page: HUD side, move mode, effects volume
		static void BuildSettings(Transform page) {
			var side = SceneKit.Ui("UIMode", page).AddComponent<RadioConfigUIMode>();
			side.field = new ScriptFieldPlayerPreferenceEnumConfigUIMode { member = "pref_uiMode" };
			// One button per enum member, named btn_ plus the member name (a member X gives
			// btn_X). No listener is added here.
			foreach (string n in Enum.GetNames(typeof(Data.ConfigUIMode))) Btn(side.transform, "btn_" + n, null);
			var move = SceneKit.Ui("MoveMode", page).AddComponent<RadioMoverDigitMode>();
			move.field = new ScriptFieldPlayerPreferenceEnumMoverDigitMode { member = "pref_movingMode" };
			foreach (string n in Enum.GetNames(typeof(PlayerMoverDigit.Mode))) Btn(move.transform, "btn_" + n, null);
			// The effects volume slider writes the pref (an inspector binding in the editor).
			Slider sfx = Sld(page, "SfxSlider");
			// The saved volume is read before the listener is added, so setting the starting value
			// does not write it back to the pref.
			sfx.value = Data.I.pref_sfxVolume.val;
			sfx.onValueChanged.AddListener(v => Data.I.pref_sfxVolume.val = v);
		}

		// ---- the top bar: level and xp, coins and crystals, avatar, buying coins and crystals
		static TopUI BuildTopUI(Transform parent, MainMenu mm, SelectAvatar avatarPrefab, Transform shopPage, PastilleQuests pastilles) {
			GameObject go = SceneKit.Ui("TopUI", parent);
			// The top bar slides out to the top as its pan transition.
			PanOf(go, new Pan.Anim { mode = Pan.Transition.MoveToTop });
			var top = go.AddComponent<TopUI>();
			Transform t = go.transform;
			top.ui = ui;
			top.helpButton = mm.helpButton;
			top.giftsParam = mm.giftsParam;
			top.pan_popupGift = mm.pan_popupGift;
			top.prefab_avatar = avatarPrefab.gameObject;
			top.txt_playerLevel = Txt(t, "txt_playerLevel");
			top.xpGauge = Sld(t, "xpGauge");
			// Coins and crystals are read from the save every frame by PrefCounter, not pushed by
			// TopUI.
			Counter(t, "txt_coins", () => Data.I.pref_coins.val);
			Counter(t, "txt_crystals", () => Data.I.pref_crystals.val);

			// The avatar click notifies both TopUI and the pastilles. The Image the avatar shows
			// is the one ABtn adds to the button.
			top.currentAvatar = ABtn(t, "btn_Avatar", () => { top.ClickAvatar(); pastilles.OnClickAvatar(); }, null).GetComponent<Image>();
			pastilles.pastille_avatar = Img(top.currentAvatar.transform, "pastille_avatar");
			GameObject avatars = Off(SceneKit.Ui("AvatarSelector", t));
			top.popup_avatarSelector = avatars;
			top.gridSelector = SceneKit.Ui("Grid", avatars.transform, typeof(GridLayoutGroup)).transform;
			top.crossSelection = SceneKit.Ui("Cross", top.gridSelector).transform;
			Btn(avatars.transform, "btn_Close", top.HidePopup);

			Btn(t, "btn_BuyCoins", () => top.Popup_BuyCoins(true));
			GameObject coins = Off(SceneKit.Ui("BuyCoins", t));
			top.popup_buyCoins = coins;
			top.txt_buyCoins = Txt(coins.transform, "txt_title");
			top.txt_nbCoins = Txt(coins.transform, "txt_nbCoins");
			top.txt_nbCrystals = Txt(coins.transform, "txt_nbCrystals");
			top.txt_nbCoinsToBuy = Txt(coins.transform, "txt_nbCoinsToBuy");
			Btn(coins.transform, "btn_More", () => top.ChangeCoinsAmount(true));
			Btn(coins.transform, "btn_Less", () => top.ChangeCoinsAmount(false));
			top.btn_buyCoinsWithCrystals = ABtn(coins.transform, "btn_BuyWithCrystals", top.BuyCoinsWithCrystals, null);
			// Only the GameObject of the video-buy button is kept. Its label is a child named txt.
			top.btn_buyCoinsWithVideo = Btn(coins.transform, "btn_BuyWithVideo", top.BuyCoinsWithVideo).gameObject;
			top.txt_buyCoinsWithVideo = Txt(top.btn_buyCoinsWithVideo.transform, "txt");
			Btn(coins.transform, "btn_Close", () => top.Popup_BuyCoins(false));

			// The shop page gets its own buttons that open the same two popups as the top bar.
			Btn(shopPage, "btn_BuyCrystals", () => top.Popup_BuyCrystals(true));
			Btn(shopPage, "btn_BuyCoins", () => top.Popup_BuyCoins(true));
			GameObject crystals = Off(SceneKit.Ui("BuyCrystals", t));
			top.popup_buyCrystals = crystals;
			top.txt_buyCrystals = Txt(crystals.transform, "txt_title");
			top.txt_inApp_nbCrystals = new Text[3];
			top.txt_inAppPrices = new Text[3];
			// Three crystal packs. Each button passes its index and holds its count and price
			// texts.
			for (int i = 0; i < 3; i++) {
				int k = i;
				Button b = Btn(crystals.transform, "btn_Pack" + i, () => top.BuyCrystals(k));
				top.txt_inApp_nbCrystals[i] = Txt(b.transform, "txt_nb");
				top.txt_inAppPrices[i] = Txt(b.transform, "txt_price");
			}
			Btn(crystals.transform, "btn_Close", () => top.Popup_BuyCrystals(false));
			return top;
		}

		// ---- the level map, its planets, and the pre-level popup
		static void BuildMap(LevelSelector ls, Transform parent, Transform canvasT, MainMenu mm, ShopItem shopItemPrefab) {
			GameObject space = SceneKit.Ui("Space", parent, typeof(CanvasGroup));
			// The map fades out through the CanvasGroup added to Space itself.
			PanOf(space, new Pan.Anim { mode = Pan.Transition.FadeOut, canvasGroup = space.GetComponent<CanvasGroup>() });
			ls.pan_goToSpace = space;
			GameObject levels = SceneKit.Ui("Levels", space.transform, typeof(ScrollRect));
			ls.pan_levels = levels;
			ls.levelsScrollRect = levels.GetComponent<ScrollRect>();
			var content = (RectTransform)SceneKit.Ui("Content", levels.transform).transform;
			// The content stretches across the width and is pinned to the bottom with a bottom
			// pivot, 3000 units tall. Items placed with Place therefore count upward from the
			// bottom.
			content.anchorMin = Vector2.zero;
			content.anchorMax = new Vector2(1, 0);
			content.pivot = new Vector2(0.5f, 0);
			content.sizeDelta = new Vector2(0, 3000);
			ls.levelsScrollRect.content = content;
			// Any scroll of the map makes LevelSelector re-check the planets' positions.
			ls.levelsScrollRect.onValueChanged.AddListener(v => ls.CheckPosPlanets());

			var dots = SceneKit.Ui<pointillés>("Path", content);
			dots.sprite = SceneKit.BlankSprite;
			dots.roads = new List<pointillés.Road>();
			ls.pointilles = dots;

			// Integer division, as in BuildLoading: 30 levels at 10 per world gives 3 worlds, and
			// any remainder levels get no planet.
			int worlds = Data.nbLevels / Data.levelsPerWorld;
			ls.levels = new LevelButton[Data.nbLevels];
			ls.planetNames = new PlanetName[worlds];
			for (int w = 0; w < worlds; w++) {
				var planet = (RectTransform)SceneKit.Ui("Planet" + (w + 1), content).transform;
				// Planets rise 1350 apart from 700: Planet1 at 700, Planet2 at 2050, Planet3 at
				// 3400. Each is 300 square.
				Place(planet, 700 + w * 1350, 300);
				var sp = planet.gameObject.AddComponent<SelectPlanet>();
				sp.planetID = w;
				// Only the first planet starts unlocked.
				sp.locked = w > 0;
				var pn = planet.gameObject.AddComponent<PlanetName>();
				pn.id = w;
				pn.isLocal = false;
				// Planet names keep between 0.1 and 0.9 of the canvas height, measured against the
				// canvas rect passed in.
				pn.minPosY = 0.1f;
				pn.maxPosY = 0.9f;
				pn.canvas = (RectTransform)canvasT;
				pn.pan_planetName = Off(SceneKit.Ui("PlanetName", planet));
				pn.txt_planetName = Txt(pn.pan_planetName.transform, "txt");
				ls.planetNames[w] = pn;
			}
			// Dashes from planet to planet.
			var hops = SceneKit.Ui<pointillésBase>("PlanetsPath", content);
			hops.s = SceneKit.BlankSprite;
			hops.from = new List<RectTransform>();
			hops.to = new List<RectTransform>();
			// Hops join neighbours found by name. With 3 worlds this gives Planet1→Planet2 and
			// Planet2→Planet3, and nothing if there is only one world.
			for (int w = 1; w < worlds; w++) {
				hops.from.Add((RectTransform)content.Find("Planet" + w));
				hops.to.Add((RectTransform)content.Find("Planet" + (w + 1)));
			}
			for (int i = 0; i < Data.nbLevels; i++) {
				GameObject b = SceneKit.Ui("Level" + (i + 1), content, typeof(Image), typeof(AdvancedButton));
				// Level buttons rise 450 apart from 300: Level1 at 300, Level2 at 750, Level6 at
				// 2550. Each is 120 square.
				Place((RectTransform)b.transform, 300 + i * 450, 120);
				var lb = b.AddComponent<LevelButton>();
				lb.txt_level = Txt(b.transform, "txt_level");
				lb.icn_lock = SceneKit.Ui("icn_lock", b.transform);
				lb.icn_boss = SceneKit.Ui("icn_boss", b.transform);
				lb.icn_last = SceneKit.Ui("icn_last", b.transform);
				ls.levels[i] = lb;
				// Each level after the first adds a road from the previous level, so n levels give
				// n − 1 roads.
				if (i > 0) dots.roads.Add(new pointillés.Road { from = (RectTransform)ls.levels[i - 1].transform, to = (RectTransform)b.transform });
			}
			ls.cursor = SceneKit.Ui("Cursor", content).AddComponent<Animations>();
			// The cursor gets an empty animation list, not null.
			ls.cursor.anims = new Animations.Anims[0];

			GameObject lsUI = SceneKit.Ui("LevelSelectorUI", space.transform);
			ls.pan_uiLevelSelector = lsUI;
			ls.txt_medals = Txt(lsUI.transform, "txt_medals");
			Btn(lsUI.transform, "btn_Back", () => { ls.Go_Main(); ls.LevelSelector_UI(false); mm.MainMenu_UI(true); });

			// The pre-level popup starts hidden inside the map UI. FIGHT and ClosePreLevel are its
			// two exits.
			GameObject pre = Off(SceneKit.Ui("PreLevel", lsUI.transform));
			ls.popup_preLevel = pre;
			ls.txt_planetName = Txt(pre.transform, "txt_planetName");
			Btn(pre.transform, "btn_Fight", ls.FIGHT);
			Btn(pre.transform, "btn_Close", ls.ClosePreLevel);
			GameObject diff = SceneKit.Ui("Difficulties", pre.transform);
			var sd = diff.AddComponent<SelectDifficulties>();
			// The difficulty slider does not auto-snap. The listener below calls UpdatePos with no
			// argument, while each tab button passes its own index.
			sd.swm = Swm(diff.transform, "DifficultySlider", 3, null, false);
			sd.slider = sd.swm.slider;
			sd.slider.onValueChanged.AddListener(v => sd.UpdatePos());
			string[] names = { "Normal", "Hard", "Extrem" };
			sd.img_bg = new Image[3];
			sd.go_validate = new GameObject[3];
			sd.go_coche = new GameObject[3];
			sd.go_lockers = new GameObject[3];
			sd.go_tabs = new GameObject[3];
			sd.giftItems = new ShopItem[3];
			sd.cg_medals = new CanvasGroup[3];
			sd.g_medals = new GameObject[3];
			// Each of the three difficulties gets a tab button, a lock whose button reports k to
			// MainMenu, a tab, a mission row, a reward view and a medal. All arrays share the
			// index k.
			for (int i = 0; i < 3; i++) {
				int k = i;
				Btn(diff.transform, "btn_" + names[i], () => sd.UpdatePos(k));
				sd.go_lockers[i] = SceneKit.Ui("Lock_" + names[i], diff.transform);
				Btn(sd.go_lockers[i].transform, "btn_Lock", () => mm.Click_LockDifficulty(k));
				sd.go_tabs[i] = SceneKit.Ui("Tab_" + names[i], diff.transform);
				Transform mission = SceneKit.Ui("Mission" + (i + 1), diff.transform).transform;
				sd.img_bg[i] = Img(mission, "bg");
				sd.go_validate[i] = SceneKit.Ui("validate", mission);
				sd.go_coche[i] = SceneKit.Ui("tick", mission);
				// The reward views reuse the card prefab held by the shop item prefab.
				sd.giftItems[i] = ShopItemView(diff.transform, "Reward" + (i + 1), shopItemPrefab.cardPrefab);
				GameObject medal = SceneKit.Ui("Medal_" + names[i], diff.transform, typeof(CanvasGroup));
				sd.cg_medals[i] = medal.GetComponent<CanvasGroup>();
				sd.g_medals[i] = SceneKit.Ui("medal", medal.transform);
			}
			sd.cg_quests = SceneKit.Ui("Missions", diff.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
		}

		// ---------------------------------------------------------------- views

		/// <summary>A weapon card (SelectCard) with every part its code shows or hides.</summary>
		static SelectCard Card(Transform parent, string name) {
			GameObject go = SceneKit.Ui(name, parent, typeof(Image));
			var c = go.AddComponent<SelectCard>();
			// Every part below starts with a blank sprite or empty text through Img and Txt.
			c.isPrevisu = true; // a live preview; the grid's copies are made static
			Transform t = go.transform;
			c.img_cardBG = Img(t, "bg");
			c.weaponBord = Img(t, "bord");
			c.ship = Img(SceneKit.Ui("ShipFrame", t).transform, "ship");
			c.cardContent = Img(t, "content");
			c.cardPrevisuContent = SceneKit.Ui("Previsu", t);
			c.weaponIcon = Icon<WeaponIcon>(c.cardPrevisuContent.transform, "weaponIcon");
			c.cardStaticPrevisuContent = SceneKit.Ui("StaticPrevisu", t);
			c.weaponStaticIcon = Icon<WeaponStaticIcon>(c.cardStaticPrevisuContent.transform, "weaponStaticIcon");
			c.laserHolder = SceneKit.Ui("Lasers", t).transform;
			c.clh = go.AddComponent<CardLaserHolder>();
			c.clh.laserHolder = c.laserHolder;
			c.txt_level = Txt(t, "txt_level");
			c.starsHolder = (RectTransform)SceneKit.Ui("Stars", t).transform;
			c.starsHolder.anchorMin = new Vector2(0, 0.85f);
			c.starsHolder.anchorMax = new Vector2(1, 0.95f);
			// One star per transformation step plus one: with maxTransfoItem 4 there are 5 stars,
			// named star1 to star5.
			c.stars = new Image[Data.maxTransfoItem + 1];
			for (int i = 0; i < c.stars.Length; i++) c.stars[i] = Img(c.starsHolder, "star" + (i + 1));
			c.icn_lock = SceneKit.Ui("icn_lock", t);
			c.icn_used_ship = SceneKit.Ui("icn_used_ship", t);
			c.icn_used_actifs = SceneKit.Ui("icn_used_actifs", t);
			c.gauge = SceneKit.Ui("Gauge", t);
			c.gaugeSlider = Sld(c.gauge.transform, "gaugeSlider");
			c.txt_exp = Txt(c.gauge.transform, "txt_exp");
			c.gaugeElems = new Image[0];
			c.pastilleLevel = (RectTransform)SceneKit.Ui("pastilleLevel", t).transform;
			c.pastilleMain = Img(t, "pastilleMain");
			c.pastilleActive = Img(t, "pastilleActive");
			// weaponsColor gets the same array instance, so changing an element through either
			// field changes both.
			c.elemsColor = new[] { Color.white, Color.cyan, Color.magenta };
			c.weaponsColor = c.elemsColor;
			c.advBtn = go.AddComponent<AdvancedButton>();
			c.advBtn.ui = ui;
			// A locked card's click goes to WeaponLocked through OnClickDisabled. The normal click
			// is left to the caller, as with the prefab in BuildLevelSelector.
			c.advBtn.OnClickDisabled.AddListener(c.WeaponLocked);
			// The card starts as its own swap partner.
			c.swapWithMe = c;
			return c;
		}

		static T Icon<T>(Transform parent, string name) where T : WeaponIconBase {
			// Needs hitboxFX to be set already. Both FX fields get the same shared instance.
			var icon = SceneKit.Ui<T>(name, parent);
			icon.weaponIndex = -1; // no item yet: the first state draws
			icon.player = (RectTransform)SceneKit.Ui("player", icon.transform).transform;
			icon.hitboxFX = hitboxFX;
			icon._shootFX = hitboxFX;
			return icon;
		}

		static ShopItem ShopItemView(Transform parent, string name, SelectCard cardPrefab) {
			// The aspect fitter on the root, together with the LayoutElement added below, lets the
			// item size itself inside layout groups.
			GameObject go = SceneKit.Ui(name, parent, typeof(AspectRatioFitter));
			var si = go.AddComponent<ShopItem>();
			Transform t = go.transform;
			// Each view starts with its own empty item config.
			si.itemConfig = new RouletteShop.ItemConfig();
			si.BG_roulette = Img(t, "BG_roulette");
			si.card_BG = Img(t, "card_BG");
			si.card_BG.gameObject.AddComponent<AspectRatioFitter>();
			si.card_BG_bord = Img(t, "card_BG_bord");
			si.card_ICN = Img(t, "card_ICN");
			si.card_Desc = Txt(t, "card_Desc");
			si.txt_exp = Txt(t, "txt_exp");
			si.doubleCard = SceneKit.Ui("doubleCard", t);
			go.AddComponent<LayoutElement>();
			var le = go.AddComponent<UpdateLayoutElement_WithAspectRatioFitter>();
			le.autoSetPreferedWidth = le.autoSetPreferedHeight = true;
			si.cardPrefab = cardPrefab;
			return si;
		}

		static QuestsItem QuestItemView(Transform parent, ShopItem shopItemPrefab) {
			GameObject go = SceneKit.Ui("prefab_questItem", parent);
			var qi = go.AddComponent<QuestsItem>();
			// The component is disabled on the prefab, and copies made from it start disabled too.
			qi.enabled = false;
			Transform t = go.transform;
			qi.prefab = shopItemPrefab;
			qi.txtTitle = Txt(t, "txtTitle");
			qi.txtNumber = Txt(t, "txtNumber");
			qi.btnContainer = SceneKit.Ui("Claim", t);
			qi.btn = ABtn(qi.btnContainer.transform, "btn_Claim", qi.Claim, null);
			qi.btn.ui = ui;
			qi.txtBtnClaim = Txt(qi.btn.transform, "txt");
			// The claim label uses the translation key quests_claim.
			qi.claim = new TranslatedString { key = "quests_claim" };
			qi.cardsRecompenseHolder = (RectTransform)SceneKit.Ui("Reward", t).transform;
			qi.cardsQuestHolder = (RectTransform)SceneKit.Ui("QuestCard", t).transform;
			qi.illustration = Img(t, "illustration");
			GameObject bullets = SceneKit.Ui("Enemy", t);
			// An enemy Bullets pool that does not initialize itself.
			qi.b = bullets.AddComponent<Bullets>();
			qi.b.kind = Bullets.Kind.Ennemies;
			qi.b.autoInit = false;
			qi.completedObject = SceneKit.Ui("Completed", t);
			qi.bg_claim = Img(t, "bg_claim");
			// When a quest is done, the illustration is the only image listed to saturate, and the
			// title and number are the texts listed to recolor. The two colors are gray for done
			// and white otherwise.
			qi.toSaturate = new[] { qi.illustration };
			qi.textColors = new[] { qi.txtTitle, qi.txtNumber };
			qi.ColorDone = Color.gray;
			qi.DefaultColor = Color.white;
			return qi;
		}

		static SelectAvatar AvatarView(Transform parent) {
			GameObject go = SceneKit.Ui("prefab_avatar", parent, typeof(Image));
			var sa = go.AddComponent<SelectAvatar>();
			sa.btnImg = go.GetComponent<Image>();
			// The avatar button's image gets its own 4×4 sprite, not BlankSprite.
			sa.btnImg.sprite = NewSprite();
			sa.img = Img(go.transform, "img");
			sa.icn_lock = SceneKit.Ui("icn_lock", go.transform);
			sa.currentActif = SceneKit.Ui("current", go.transform);
			sa.advBtn = go.AddComponent<AdvancedButton>();
			sa.advBtn.ui = ui;
			sa.advBtn.onClick.AddListener(sa.Go_SelectAvatar);
			sa.config = new RouletteShop.ItemConfig();
			return sa;
		}

		/// <summary>
		/// Maps one quest: text is both its name and its description key, counter names the saved
		/// int it tracks, reward names a saved int array and rewardId the index within it.
		/// </summary>
		static Quests.ItemAddon Quest(string text, string counter, string reward, int rewardId, int[] values, int incr, int[] rewards, int rewardIncr) {
			var q = new Quests.ItemAddon();
			q.name = text;
			q.descr = new TranslatedString { key = text };
			q.complement = "";
			// The given tier lists are copied into new Lists, so the arrays passed in are not
			// shared.
			q.values = new InfiniteList { list = new List<int>(values), incr = incr };
			q.recompenses = new InfiniteList { list = new List<int>(rewards), incr = rewardIncr };
			q.pref = new SelectIntObservable { pp_int = new ScriptFieldPlayerPreference { member = counter } };
			q.recompense_target = new SelectIntObservable { pp_arrayInt = new ScriptFieldPlayerPreferenceArrayInt { member = reward }, indice1 = rewardId };
			return q;
		}

		static ScriptFieldPlayerPreferenceArrayInt Arr(string member) {
			return new ScriptFieldPlayerPreferenceArrayInt { member = member };
		}

		static RouletteShop.ItemConfig Item(RouletteShop.ItemType type, int id, int amount) {
			return new RouletteShop.ItemConfig { itemType = type, itemID = id, itemAmount = amount };
		}

		// ---------------------------------------------------------------- widgets

		static Canvas Canvas(GameObject root, RenderMode mode) {
			// Every scene here uses this helper, so all share one scaler setup.
			var c = root.AddComponent<Canvas>();
			c.renderMode = mode;
			var scaler = root.AddComponent<CanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = new Vector2(1080, 1920);
			// Scales by height only against a 1920-tall reference: a 960-pixel-tall screen draws
			// at 0.5 whatever its width.
			scaler.matchWidthOrHeight = 1;
			return c;
		}

		static Pan PanOf(GameObject go, params Pan.Anim[] anims) {
			var p = go.AddComponent<Pan>();
			// The animations are copied into a new list, and zero animations give an empty list.
			p.anim = new List<Pan.Anim>(anims);
			return p;
		}

		static GameObject Off(GameObject go) {
			// Components added to an inactive object do not get Awake or Update until it is shown.
			go.SetActive(false);
			return go;
		}

		static Text Txt(Transform parent, string name) {
			var t = SceneKit.Ui<Text>(name, parent);
			// Texts start empty so nothing shows until the owning component fills them.
			t.text = "";
			return t;
		}

		static Text[] Txts(Transform parent, string name) {
			// Returns two texts, named with _a and _b suffixes, that the caller treats as one
			// pair.
			return new[] { Txt(parent, name + "_a"), Txt(parent, name + "_b") };
		}

		static Image Img(Transform parent, string name) {
			var i = SceneKit.Ui<Image>(name, parent);
			// Every image here starts on SceneKit's shared blank sprite.
			i.sprite = SceneKit.BlankSprite;
			return i;
		}

		static Sprite NewSprite() {
			// A new 4×4 texture each call, pivot in the centre, so no two callers share a sprite.
			return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		}

		static Texture[] Textures(string name, int n) {
			var r = new Texture[n];
			// n separate 4×4 textures named by index, for example menu0 and menu1 for n = 2.
			for (int i = 0; i < n; i++) r[i] = new Texture2D(4, 4) { name = name + i };
			return r;
		}

		static RectTransform Sized(Transform parent, string name, float w, float h) {
			var r = (RectTransform)SceneKit.Ui(name, parent).transform;
			// Centred anchors with a fixed size, for example 1000×1600 for the selector's
			// reference rects.
			r.anchorMin = r.anchorMax = new Vector2(0.5f, 0.5f);
			r.sizeDelta = new Vector2(w, h);
			return r;
		}

		/// <summary>A fixed-size node at height y above the bottom of its (scrolled) parent.</summary>
		static void Place(RectTransform r, float y, float size) {
			// For example, y = 2050 and size 300 put a 300-square node with its centre 2050 units
			// above the parent's bottom edge.
			r.anchorMin = r.anchorMax = new Vector2(0.5f, 0);
			r.sizeDelta = new Vector2(size, size);
			r.anchoredPosition = new Vector2(0, y);
		}

		static Button Btn(Transform parent, string name, UnityAction a) {
			var b = SceneKit.Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
			// A null action gives a button with no listener. The settings radios and BuildLoading
			// rely on that.
			if (a != null) b.onClick.AddListener(a);
			return b;
		}

		static AdvancedButton ABtn(Transform parent, string name, UnityAction a, UnityAction disabled) {
			var b = SceneKit.Ui(name, parent, typeof(Image), typeof(AdvancedButton)).GetComponent<AdvancedButton>();
			// Reads the static ui, so it is only valid once BuildLevelSelector has set it.
			b.ui = ui;
			if (a != null) b.onClick.AddListener(a);
			if (disabled != null) b.OnClickDisabled.AddListener(disabled);
			return b;
		}

		static Slider Sld(Transform parent, string name) {
			var s = SceneKit.Ui<Slider>(name, parent);
			// The child must be named "Handle": the bottom-bar highlight finds it by that name.
			SceneKit.Ui("Handle", s.transform, typeof(Image));
			return s;
		}

		/// <summary>A slider snapping to nbPos stops; moving it re-snaps it (unless the caller wires it).</summary>
		static SliderWithMask Swm(Transform parent, string name, int nbPos, UnityAction callback, bool autoUpdate) {
			GameObject go = SceneKit.Ui(name, parent);
			var swm = go.AddComponent<SliderWithMask>();
			swm.nbPos = nbPos;
			swm.slider = Sld(go.transform, "slider");
			swm.arrowLeft = (RectTransform)SceneKit.Ui("arrowLeft", go.transform, typeof(Image)).transform;
			swm.arrowRight = (RectTransform)SceneKit.Ui("arrowRight", go.transform, typeof(Image)).transform;
			// Each slider gets its own event. A null callback leaves it empty.
			swm.callback = new Button.ButtonClickedEvent();
			if (callback != null) swm.callback.AddListener(callback);
			// With autoUpdate false, the slider snaps only if the caller adds its own listener, as
			// the bottom bar and the difficulty slider do.
			if (autoUpdate) swm.slider.onValueChanged.AddListener(v => swm.UpdatePos());
			return swm;
		}

		static void Set(object o, string field, object v) {
			// Matches public or non-public instance fields by exact name. If no field matches,
			// GetField returns null and SetValue throws; a value of the wrong type makes SetValue
			// throw too.
			o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(o, v);
		}

		/// <summary>A number of the top bar (coins, crystals), read from the save each frame.</summary>
		static void Counter(Transform parent, string name, Func<int> read) {
			// The Text must be on the same object, because PrefCounter looks it up on itself every
			// frame.
			var c = SceneKit.Ui(name, parent, typeof(Text)).AddComponent<PrefCounter>();
			c.read = read;
		}
	}

	/// <summary>Shows a saved number in the Text beside it (the top bar's coin and crystal counts).</summary>
	public class PrefCounter : MonoBehaviour {
		/// <summary>
		/// Must be set before the first frame. A null read throws inside Update.
		/// </summary>
		public Func<int> read;

		/// <summary>
		/// Writes the current value every frame with no caching, so any change to the save shows on
		/// the next frame.
		/// </summary>
		void Update() {
			GetComponent<Text>().text = read().ToString();
		}
	}
}
