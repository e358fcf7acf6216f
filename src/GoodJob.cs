/*
 * Runs the end-of-level results screen. On enable it works out coin, experience and crystal
 * rewards from the kill ratio, level and difficulty, and marks any newly completed missions and
 * the difficulty medal in saved data. It then animates stamps, the medal and the reward counters.
 * Counters credit saved player values gradually through DecrementAnim coroutines, and StopAllAnims
 * credits whatever remains if the screen closes early. New stamp start times add up in globalDelay
 * so stamps play one after another and the medal follows. Special item rewards are displayed after
 * the last of those animations. The navigation methods send the player to an end screen, a rating
 * prompt or a menu, depending on where the level sits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GoodJob:MonoBehaviour
{
  /// <summary>
  /// Coin base before scaling; the global level index adds coinsStep per level, and the sum is then
  /// multiplied by the kill ratio and the difficulty coefficient.
  /// </summary>
  public int baseNbCoins=1000;

  public int coinsStep=100;

  /// <summary>
  /// Coin multiplier for difficulty 1; extremCoef is used for difficulty 2, difficulty 0 uses 1,
  /// and any other difficulty value yields 0 coins from the formula.
  /// </summary>
  public float hardCoef=2f;

  public float extremCoef=4f;

  public Text txt_coins;

  public Text txt_xp;

  public Text txt_crystals;

  public Text txt_score;

  public Text txt_bestScore;

  /// <summary>
  /// Medal arrays are indexed by difficulty; the mission arrays below (objectif_done, giftItems,
  /// go_tampons) are indexed by mission.
  /// </summary>
  public Image[] image_medals;

  public GameObject[] go_medals;

  public Image[] go_medalsShadow;

  public GameObject[] objectif_done;

  /// <summary>
  /// Gift granted when the mission with the same index is completed for the first time at this
  /// level and difficulty.
  /// </summary>
  public ShopItem[] giftItems;

  public Image[] go_tampons;

  public CanvasGroup rewardsAlpha;

  public EndScreen endScreen;

  public PopupReward giftsParam;

  public AdvancedButton[] btnsBuy;

  /// <summary>
  /// Experience for a 100% kill ratio, scaled down linearly with the ratio.
  /// </summary>
  private readonly int baseNbExp=80;

  /// <summary>
  /// A non-null handle means that counter has not yet credited its full amount; StopAllAnims relies
  /// on this.
  /// </summary>
  private IEnumerator ie_xp;

  private IEnumerator ie_coins;

  private IEnumerator ie_crystals;

  private readonly IEnumerator[] ie_medal=new IEnumerator[Data.nbDifficulties];

  /// <summary>
  /// AnimTampon inspects the later entries to decide whether it is the last stamp still pending.
  /// </summary>
  private readonly IEnumerator[] ie_tampon=new IEnumerator[Data.nbMissions];

  /// <summary>
  /// Done state of each mission for this result, sent with the analytics event.
  /// </summary>
  private bool[] objectif=new bool[Data.nbMissions];

  /// <summary>
  /// Marks missions whose newly earned gift is a non-currency item; Check_DoubleReward reduces
  /// several marks to one.
  /// </summary>
  private bool[] haveSpecialReward=new bool[Data.nbMissions];

  private bool[] isNew=new bool[Data.nbMissions];

  /// <summary>
  /// Set when mission 0 is newly completed; the medal animation then takes over displaying special
  /// rewards from the stamps.
  /// </summary>
  private bool newMedal;

  /// <summary>
  /// Seconds for a reward counter to run down to zero; timeAlpha is the fade-out duration of the
  /// reward panel afterwards.
  /// </summary>
  private readonly float timeDecrement=1.5f;

  private readonly float timeAlpha=1f;

  private readonly AnimationCurve curve=AnimationCurve.Linear(0f,0f,1f,1f);

  private readonly float medalTime=1f;

  private readonly float baseMedalDelay=1f;

  private readonly AnimationCurve medalCurve=AnimationCurve.Linear(0f,0f,1f,1f);

  private readonly float tamponTime=0.5f;

  private readonly float baseTamponDelay=1f;

  private readonly AnimationCurve tamponCurve=AnimationCurve.Linear(0f,0f,1f,1f);

  /// <summary>
  /// Accumulated start delay for new stamps and the medal. Example with missions 0 and 2 new: stamp
  /// 0 at 1 s, stamp 2 at 1.5 s, medal at 2.5 s.
  /// </summary>
  private float globalDelay=0f;

  private void OnEnable()
  {
    // In test mode every mission and the medal are treated as newly earned, without reading saved
    // progress.
    if(this._test)
    {
      Debug.LogError("TEST ON!!!!!!!!!!!!!!");

      Debug.LogError("TEST ON!!!!!!!!!!!!!!");

      Debug.LogError("TEST ON!!!!!!!!!!!!!!");

      Debug.LogError("TEST ON!!!!!!!!!!!!!!");

      Debug.LogError("TEST ON!!!!!!!!!!!!!!");

      Debug.LogError("TEST ON!!!!!!!!!!!!!!");

      Debug.LogError("TEST ON!!!!!!!!!!!!!!");

      Debug.LogError("TEST ON!!!!!!!!!!!!!!");
    }

    // Reset must run before UpdateStats so leftover counters credit their remainders and old
    // special flags are cleared before new rewards are computed.
    this.Reset();
    SoundLibrary.instance.PlayGoodJobMusic();
    this.UpdateStats();
  }

  private void OnDisable()
  {
    // Leaving the screen mid-animation still credits the rest of each running counter.
    this.StopAllAnims();

    if(Data.I&&this.giftsParam)
      this.giftsParam.ForceClosePopup();
  }

  private void Reset()
  {
    this.newMedal=false;
    // Clears the special-reward flags of the three missions so a previous result cannot trigger
    // item displays in this one.
    this.haveSpecialReward[0] = this.haveSpecialReward[1] = this.haveSpecialReward[2]=false;
    this.StopAllAnims();
  }

  // A reward count stopped midway credits at once what its text still shows ("+N").
  private void StopAllAnims()
  {
    this.globalDelay=0f;

    if(this.ie_xp != null)
    {
      this.StopCoroutine(this.ie_xp);
      this.ie_xp=null;
      // While a counter runs its text has the form "+N", so Substring(1) drops the plus sign;
      // "+37" credits 37 experience.
      Data.I.pref_playerExp.val+=int.Parse(this.txt_xp.text.Substring(1));
    }

    if(this.ie_coins != null)
    {
      this.StopCoroutine(this.ie_coins);
      this.ie_coins=null;
      Data.I.pref_coins.val+=int.Parse(this.txt_coins.text.Substring(1));
    }

    if(this.ie_crystals != null)
    {
      this.StopCoroutine(this.ie_crystals);
      this.ie_crystals=null;
      Data.I.pref_crystals.val+=int.Parse(this.txt_crystals.text.Substring(1));
    }

    // Medal and stamp coroutines hold no balance to credit, so they are only stopped.
    for(int i= 0; i < this.ie_medal.Length; i++)
    {
      if(this.ie_medal[i] != null)
      {
        this.StopCoroutine(this.ie_medal[i]);
        this.ie_medal[i]=null;
      }
    }

    for(int j= 0; j < this.ie_tampon.Length; j++)
    {
      if(this.ie_tampon[j] != null)
      {
        this.StopCoroutine(this.ie_tampon[j]);
        this.ie_tampon[j]=null;
      }
    }
  }

  /// <summary>
  /// Works out and starts displaying this run's rewards. Stamps and medals first show the saved
  /// state; each newly met mission is then credited, saved and queued for animation. Gifts add to
  /// the totals, and counters begin.
  /// </summary>
  private void UpdateStats()
  {
    SoundLibrary.instance.PlayInGameSound("EarnCollectible", 0f);
    int aCoins=0;

    int aXp=0;

    int aCrystals=0;

    int restartXp=250;

    // Global level index, e.g. world 1, level 2 gives 2 + levelsPerWorld; also used as the
    // best-score column.
    int niveau=Data.I.pref_lastLevel.val+Data.I.pref_lastWorld.val * Data.levelsPerWorld;
    int difficulte=Data.I.pref_lastDifficulty.val;
    int totalNbObjectifKills=PlayerStats.stats.countEnnemySpawned;
    // Fraction of spawned enemies killed, clamped to 0..1; 45 of 50 gives 0.9, which exactly meets
    // the mission 2 threshold below.
    float coefFinToObjectif=Mathf.Clamp01((float)PlayerStats.stats.killed/(float)(totalNbObjectifKills));
    Debug.Log("kill count : "+coefFinToObjectif*100f+"% ("+PlayerStats.stats.killed+"/"+totalNbObjectifKills+")");
    float coefDifficulte=((difficulte==0)? 1:((difficulte==1)? this.hardCoef:((difficulte==2)? this.extremCoef:0)));
    // With default values, level 5 on hard at 0.9 gives (1000 + 5*100) * 0.9 * 2 = 2700 coins, and
    // experience is ceil(80 * 0.9) = 72.
    aCoins=Mathf.CeilToInt((this.baseNbCoins+(niveau*this.coinsStep))*coefFinToObjectif*coefDifficulte);
    aXp=Mathf.CeilToInt(this.baseNbExp*coefFinToObjectif);
    int levelWorld=Data.I.pref_lastLevel.val+Data.I.pref_lastWorld.val * Data.levelsPerWorld;
    // Stamps and medals first reflect progress saved before this run; newly met missions are
    // animated on top further down.
    if(!this._test)
    {
      for(int i= 0; i < Data.nbMissions; i++)
      {
        this.go_tampons[i].color=Color.white;
        this.ObjectifDone(i,Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val,levelWorld,i]);
      }

      for(int j = 0; j < Data.nbDifficulties; j++)
      {
        this.go_medalsShadow[j].gameObject.SetActive(false);
        this.image_medals[j].color=Color.white;
        // A difficulty's medal counts as earned when mission 0 of that difficulty is done for this
        // level.
        this.DifficultyDone(j,Data.I.pref_missionsDone[j,levelWorld,0]);
      }
    }
    else
    {
      for(int k = 0; k < Data.nbMissions; k++)
      {
        this.go_tampons[k].color=Color.white;
        this.ObjectifDone(k,false);
      }

      for(int l= 0; l < Data.nbDifficulties; l++)
      {
        this.go_medalsShadow[l].gameObject.SetActive(false);
        this.image_medals[l].color=Color.white;
        this.DifficultyDone(l,false);
      }
    }

    // Load the gift for each of the three missions of this level and difficulty into its shop
    // item.
    this.giftItems[0].UpdateState(GameLib.I.GetLevelRewards(Data.I.pref_lastWorld.val,Data.I.pref_lastLevel.val,Data.I.pref_lastDifficulty.val,0),true);
    this.giftItems[1].UpdateState(GameLib.I.GetLevelRewards(Data.I.pref_lastWorld.val,Data.I.pref_lastLevel.val,Data.I.pref_lastDifficulty.val,1),true);
    this.giftItems[2].UpdateState(GameLib.I.GetLevelRewards(Data.I.pref_lastWorld.val,Data.I.pref_lastLevel.val,Data.I.pref_lastDifficulty.val,2),true);

    // Mission 0, finishing the level: first completion adds its gift, a flat 250 experience and
    // the difficulty medal.
    if((!Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val,levelWorld,0])||this._test)
    {
      aCoins+=((this.giftItems[0].itemConfig.itemType==RouletteShop.ItemType.Coins)? this.giftItems[0].itemConfig.itemAmount:0);
      aXp+=restartXp+((this.giftItems[0].itemConfig.itemType==RouletteShop.ItemType.Exp)? this.giftItems[0].itemConfig.itemAmount:0);
      aCrystals+=((this.giftItems[0].itemConfig.itemType==RouletteShop.ItemType.Crystals)? this.giftItems[0].itemConfig.itemAmount:0);
      this.haveSpecialReward[0]=GoodJob.IsSpecial(this.giftItems[0].itemConfig.itemType);
      // The first new stamp waits baseTamponDelay; each further one starts tamponTime after the
      // previous.
      if(this.globalDelay == 0f)
        this.globalDelay=this.baseTamponDelay;
      else
        this.globalDelay+=this.tamponTime;

      this.ObjectifDone(0,true,true);
      this.newMedal=true;
      // Saved only after the stamp is queued, so the check above sees the pre-run state.
      Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val,levelWorld,0]=true;
    }

    // Mission 1 requires finishing without a death.
    if((PlayerStats.stats.death == 0)||this._test)
      if((!Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val,levelWorld,1])||this._test)
      {
        aCoins+=((this.giftItems[1].itemConfig.itemType==RouletteShop.ItemType.Coins)? this.giftItems[1].itemConfig.itemAmount:0);
        aXp+=((this.giftItems[1].itemConfig.itemType==RouletteShop.ItemType.Exp)? this.giftItems[1].itemConfig.itemAmount:0);
        aCrystals+=((this.giftItems[1].itemConfig.itemType==RouletteShop.ItemType.Crystals)? this.giftItems[1].itemConfig.itemAmount:0);
        this.haveSpecialReward[1]=GoodJob.IsSpecial(this.giftItems[1].itemConfig.itemType);
        if(this.globalDelay == 0f)
          this.globalDelay=this.baseTamponDelay;
        else
          this.globalDelay+=this.tamponTime;
        this.ObjectifDone(1,true,true);
        Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val,levelWorld,1]=true;

      }

    // Mission 2 requires killing at least 90% of spawned enemies.
    if((coefFinToObjectif>=0.9f)||this._test)
      if((!Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val,levelWorld,2])||this._test)
      {
        aCoins+=((this.giftItems[2].itemConfig.itemType==RouletteShop.ItemType.Coins)? this.giftItems[2].itemConfig.itemAmount:0);
        aXp+=((this.giftItems[2].itemConfig.itemType==RouletteShop.ItemType.Exp)? this.giftItems[2].itemConfig.itemAmount:0);
        aCrystals+=((this.giftItems[2].itemConfig.itemType==RouletteShop.ItemType.Crystals)? this.giftItems[2].itemConfig.itemAmount:0);
        this.haveSpecialReward[2]=GoodJob.IsSpecial(this.giftItems[2].itemConfig.itemType);
        if(this.globalDelay == 0f)
          this.globalDelay=this.baseTamponDelay;
        else
          this.globalDelay+=this.tamponTime;
        this.ObjectifDone(2,true,true);
        Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val,levelWorld,2]=true;
      }
    PluginScript.Instance.track("GoodJob/"+CommonAnalytics.GetLevelTrack(LevelSelector.levelInfo)+"/"+this.objectif[0]+"/"+this.objectif[1]+"/"+this.objectif[2]);

    // The medal animation starts baseMedalDelay after the last queued stamp.
    if(this.newMedal||this._test)
    {
      this.globalDelay+=this.baseMedalDelay;
      this.DifficultyDone(Data.I.pref_lastDifficulty.val,true,true);
    }

    // isNew is cleared here and refilled by GiveSpecialRewards only for missions that have a
    // special gift.
    for(int i= 0; i < Data.nbMissions; i++)
    {
      this.isNew[i]=false;
    }

    if(this.haveSpecialReward[0]||this.haveSpecialReward[1]||this.haveSpecialReward[2])
    {
      // Already owned items are converted into coins added to the counter before it starts;
      // afterwards only one special reward is kept for display.
      aCoins=this.GiveSpecialRewards(aCoins);
      this.Check_DoubleReward();
    }

    // The reward panel appears only when at least one amount is positive.
    if((aXp > 0)||(aCoins > 0)||(aCrystals > 0))
    {
      this.rewardsAlpha.gameObject.SetActive(true);
      this.rewardsAlpha.alpha=1f;
    }
    else
    {
      this.rewardsAlpha.gameObject.SetActive(false);
      this.rewardsAlpha.alpha=0f;
    }

    if(aCoins > 0)
    {
      this.txt_coins.text="+"+aCoins.ToString();
      this.txt_coins.gameObject.SetActive(true);
      // The handle is stored so StopAllAnims can stop the counter and credit what it has not yet
      // counted.
      this.StartCoroutine(this.ie_coins=this.DecrementAnim(this.txt_coins,aCoins,0,RewardType.Coins));
    }
    else
      this.txt_coins.gameObject.SetActive(false);

    if(aXp > 0)
    {
      this.txt_xp.text="+"+aXp.ToString();
      this.txt_xp.gameObject.SetActive(true);
      this.StartCoroutine(this.ie_xp=this.DecrementAnim(this.txt_xp,aXp,0,RewardType.Exp));
    }
    else
      this.txt_xp.gameObject.SetActive(false);

    if(aCrystals > 0)
    {
      this.txt_crystals.text="+"+aCrystals.ToString();
      this.txt_crystals.gameObject.SetActive(true);
      this.StartCoroutine(this.ie_crystals=this.DecrementAnim(this.txt_crystals,aCrystals,0,RewardType.Crystals));
    }
    else
      this.txt_crystals.gameObject.SetActive(false);

    this.txt_score.text=Score.score.ToString();
    // Best score is kept per difficulty and global level index.
    if(Score.score > Data.I.pref_bestScore[Data.I.pref_lastDifficulty.val,niveau])
      Data.I.pref_bestScore[Data.I.pref_lastDifficulty.val,niveau]=(int)Score.score;

    this.txt_bestScore.text=TextManager.translate["res_bestscore"]+" "+Data.I.pref_bestScore[Data.I.pref_lastDifficulty.val,niveau].ToString();
    PlayerStats.FinishGame(true);
  }

  /// <summary>
  /// Non-currency types; these go through the gift popup instead of the counters.
  /// </summary>
  private static bool IsSpecial(RouletteShop.ItemType type)
  {
    return type==RouletteShop.ItemType.Ship||type==RouletteShop.ItemType.ActivWeapon||type==RouletteShop.ItemType.PassivWeapon||type==RouletteShop.ItemType.Avatar||type==RouletteShop.ItemType.Consommable||type==RouletteShop.ItemType.Token||type==RouletteShop.ItemType.RandomConso;
  }

  /// <summary>
  /// Grants each flagged special gift and returns the coin total plus the conversion value of any
  /// already owned items. isNew is evaluated before AddRewardWithConfig so it reflects ownership
  /// before this grant.
  /// </summary>
  private int GiveSpecialRewards(int _addCoins)
  {
    for(int i= 0; i < this.haveSpecialReward.Length; i++)
    {
      if(this.haveSpecialReward[i])
      {
        if(this.giftsParam.AlreadyObtain(this.giftItems[i].itemConfig.itemType,this.giftItems[i].itemConfig.itemID))
          _addCoins+=this.giftsParam.GetAmoutToConvert(this.giftItems[i].itemConfig);

        switch(this.giftItems[i].itemConfig.itemType)
        {
          case RouletteShop.ItemType.Ship:
          case RouletteShop.ItemType.ActivWeapon:
          case RouletteShop.ItemType.PassivWeapon:
            // A tier below zero from Data.GetItemTiers marks the ship or weapon as new.
            this.isNew[i]=Data.GetItemTiers(this.giftItems[i].itemConfig.dataty,this.giftItems[i].itemConfig.itemID) < 0;
            break;
          case RouletteShop.ItemType.Avatar:
            this.isNew[i]=Data.I.pref_avatars[this.giftItems[i].itemConfig.itemID] <= 0;
            break;

          // Consumables, tokens and random consumables are never shown as new; currency and
          // experience types never reach here as they are not special.
          case RouletteShop.ItemType.Crystals:
          case RouletteShop.ItemType.Coins:
          case RouletteShop.ItemType.Consommable:
          case RouletteShop.ItemType.Exp:
          case RouletteShop.ItemType.Token:
          case RouletteShop.ItemType.RandomConso:
            this.isNew[i]=false;
            break;
        }
        this.giftsParam.AddRewardWithConfig(this.giftItems[i].itemConfig);
      }
    }
    return _addCoins;
  }

  /// <summary>
  /// When more than one mission has a special gift, keeps only one flag, choosing by priority:
  /// ship, weapon, avatar, token, then consumable. Within one category the highest mission index
  /// wins because later matches overwrite. All the items were already granted in
  /// GiveSpecialRewards, so this only limits which one is displayed.
  /// </summary>
  private void Check_DoubleReward()
  {
    //liste des récompenses spé
    int nbrSepecialReward=0;

    for(int i= 0; i < this.haveSpecialReward.Length; i++)
    {
      if(this.haveSpecialReward[i])
        nbrSepecialReward++;
    }

    if(nbrSepecialReward > 1)
    {
      int indexVaisseau=-1;
      int indexArme=-1;
      int indexAvatar=-1;
      int indexToken=-1;
      int indexConso=-1;
      int winnerType=-1;
      for(int i= 0; i < this.haveSpecialReward.Length; i++)
      {
        if(this.haveSpecialReward[i])
        {
          switch(this.giftItems[i].itemConfig.itemType)
          {
            case RouletteShop.ItemType.Ship:
              indexVaisseau=i;
              break;
            case RouletteShop.ItemType.ActivWeapon:
            case RouletteShop.ItemType.PassivWeapon:
              indexArme=i;
              break;
            case RouletteShop.ItemType.Avatar:
              indexAvatar=i;
              break;
            case RouletteShop.ItemType.Token:
              indexToken=i;
              break;
            case RouletteShop.ItemType.Consommable:
            case RouletteShop.ItemType.RandomConso:
              indexConso=i;
              break;
          }
        }
      }
      //on met les indexs dans l'ordre de priorité
      if(indexVaisseau >= 0)
        winnerType=indexVaisseau;
      else if(indexArme >= 0)
        winnerType=indexArme;
      else if(indexAvatar >= 0)
        winnerType=indexAvatar;
      else if(indexToken >= 0)
        winnerType=indexToken;
      else if(indexConso >= 0)
        winnerType=indexConso;

      //On récupère l'info du winner et on l'enregistre
      //ne pas stocker dans un booléen pour permettre évolu ultérieure
      for(int i= 0; i < this.haveSpecialReward.Length; i++)
      {
        // Every special flag except the winner's is cleared.
        if(i != winnerType)
          if(this.haveSpecialReward[i])
            this.haveSpecialReward[i]=false;
      }
    }
  }

  /// <summary>
  /// The done marker is set at once; a new stamp is animated after the current globalDelay,
  /// otherwise it is shown or hidden immediately.
  /// </summary>
  private void ObjectifDone(int id,bool done,bool isNew=false)
  {
    this.objectif_done[id].SetActive(done);
    this.objectif[id]=done;
    if(isNew)
      this.StartCoroutine(this.ie_tampon[id]=this.AnimTampon(id,this.globalDelay));
    else
      this.go_tampons[id].gameObject.SetActive(done);
  }

  /// <summary>
  /// With isNew the done argument is ignored and the medal always animates in.
  /// </summary>
  private void DifficultyDone(int id,bool done,bool isNew=false)
  {
    if(isNew)
      this.StartCoroutine(this.ie_medal[id]=this.AnimMedal(id,this.globalDelay));
    else
      this.go_medals[id].gameObject.SetActive(done);
  }

  /// <summary>
  /// True only on the last level of a world whose global index reaches nbLevels - 1, i.e. the final
  /// level of the game.
  /// </summary>
  private bool IsEnding()
  {
    return Data.I.pref_lastLevel.val >= Data.levelsPerWorld-1&&!(Data.I.pref_lastLevel.val+(Data.I.pref_lastWorld.val*Data.levelsPerWorld) < Data.nbLevels-1);
  }

  private bool IsAfterBoss()
  {
    // True on the last level of any world.
    return Data.I.pref_lastLevel.val >= Data.levelsPerWorld-1;
  }

  /// <summary>
  /// Final level leads to the end screen, then the level selector. The first boss level each app
  /// session shows the rating prompt unless the player opted out, and then nothing navigates here.
  /// Otherwise it returns to the level selector.
  /// </summary>
  public void NextLevel()
  {
    if(this.IsEnding())
      this.EndScreen(new Action(Menu.I.ReturnToLevelSelector));
    else if(!GoodJob.asked&&this.IsAfterBoss()&&!PluginUtils.shared.ask4Rate_never.val)
    {
      GoodJob.asked=true;
      this.Ask4Rate.SetActive(true);
    }
    else
      Menu.I.ReturnToLevelSelector();
  }

  public void EndScreen(Action next)
  {
    Menu.I.goodJob.SetActive(false);
    // The callback is handed to endScreen.Display.
    this.endScreen.Display(next);
  }

  public void RetryLevel()
  {
    Menu.I.GoodJob2Game();
  }

  /// <summary>
  /// Same routing as NextLevel, but ends at the main menu.
  /// </summary>
  public void BackToHome()
  {
    if(this.IsEnding())
      this.EndScreen(new Action(Menu.I.ReturnToMainMenu));
    else if(!GoodJob.asked&&this.IsAfterBoss()&&!PluginUtils.shared.ask4Rate_never.val)
    {
      GoodJob.asked=true;
      this.Ask4Rate.SetActive(true);
    }
    else
      Menu.I.ReturnToMainMenu();
  }

  /// <summary>
  /// After one second, counts the text from "from" down to "to" over timeDecrement seconds. Each
  /// frame it sets the saved value to its starting value plus the amount counted so far. With from
  /// 200, a quarter of the way through it shows "+150" and the saved value is start + 50.
  /// </summary>
  private IEnumerator DecrementAnim(Text add,int from,int to,RewardType type)
  {
    yield return new WaitForSeconds(1f);

    // The starting value is read after the wait, and each frame assigns an absolute total, so
    // rounding never accumulates across frames.
    int lastDataValue=0;
    switch(type)
    {
      case RewardType.Exp:
        lastDataValue=Data.I.pref_playerExp.val;
        break;

      case RewardType.Coins:
        lastDataValue=Data.I.pref_coins.val;
        break;

      case RewardType.Crystals:
        lastDataValue=Data.I.pref_crystals.val;
        break;
    }

    int currentValue=0;
    float lerp=0f;

    while(lerp < 1f)
    {
      lerp+=1f/this.timeDecrement*Time.deltaTime;
      currentValue=Mathf.CeilToInt(from+((to-from)*this.curve.Evaluate(lerp)));
      add.text="+"+currentValue.ToString();

      switch(type)
      {
        case RewardType.Exp:
          Data.I.pref_playerExp.val=lastDataValue+(from-currentValue);
          break;

        case RewardType.Coins:
          Data.I.pref_coins.val=lastDataValue+(from-currentValue);
          break;

        case RewardType.Crystals:
          Data.I.pref_crystals.val=lastDataValue+(from-currentValue);
          break;
      }

      yield return 0;
    }

    // The whole reward panel then fades out over timeAlpha; each running counter drives the same
    // shared panel.
    lerp=0f;
    from=1;
    to=0;
    while(lerp < 1f)
    {
      lerp+=1f/this.timeAlpha*Time.deltaTime;
      rewardsAlpha.alpha=from+((to-from)*this.curve.Evaluate(lerp));
      yield return 0;
    }
    rewardsAlpha.gameObject.SetActive(false);

    // Clearing the handle tells StopAllAnims there is nothing left to credit.
    switch(type)
    {
      case RewardType.Exp:
        this.ie_xp=null;
        break;

      case RewardType.Coins:
        this.ie_coins=null;
        break;

      case RewardType.Crystals:
        this.ie_crystals=null;
        break;
    }
  }

  /// <summary>
  /// After the delay, the medal and its shadow shrink from scale 10 to 1 over medalTime while the
  /// shadow fades out and the medal fades in. It then plays the sound and displays each remaining
  /// special reward, 0.5 s apart.
  /// </summary>
  private IEnumerator AnimMedal(int id,float delay)
  {
    yield return new WaitForSeconds(delay);

    Vector3 sFrom=new Vector3(10f,10f,10f);

    Vector3 sTo=Vector3.one;

    Color clFrom=new Color(1,1,1,1);

    Color clTo=new Color(1,1,1,0);

    Color cmFrom=new Color(1,1,1,0);
    Color cmTo=new Color(1,1,1,1);

    float time=0f;

    this.go_medals[id].gameObject.SetActive(true);
    this.go_medalsShadow[id].gameObject.SetActive(true);

    while(time < 1f)
    {
      time+=1f/this.medalTime*Time.deltaTime;
      this.go_medals[id].transform.localScale=sFrom+((sTo-sFrom)*this.medalCurve.Evaluate(time));
      this.go_medalsShadow[id].transform.localScale=sFrom+((sTo-sFrom)*this.medalCurve.Evaluate(time));
      this.go_medalsShadow[id].color=clFrom+((clTo-clFrom)*this.medalCurve.Evaluate(time));
      this.image_medals[id].color=cmFrom+((cmTo-cmFrom)*this.medalCurve.Evaluate(time));
      yield return 0;
    }

    SoundLibrary.instance.PlayInGameSound("EarnMedal", 0f);

    for(int i=0; i < this.haveSpecialReward.Length; i++)
    {
      if(this.haveSpecialReward[i])
      {
        yield return new WaitForSeconds(0.5f);
        this.AddReward(i);
      }
    }

    this.ie_medal[id]=null;
  }

  /// <summary>
  /// After the delay, plays the stamp sound and shrinks the stamp from scale 10 to 1 while fading
  /// it in over tamponTime.
  /// </summary>
  private IEnumerator AnimTampon(int id,float delay)
  {
    yield return new WaitForSeconds(delay);
    SoundLibrary.instance.PlayInGameSound("EarnTampon", 0f);

    Vector3 sFrom=new Vector3(10f,10f,10f);
    Vector3 sTo=Vector3.one;
    Color cFrom=new Color(1,1,1,0);
    Color cTo=new Color(1,1,1,1);

    float time=0f;

    this.go_tampons[id].gameObject.SetActive(true);

    while(time < 1f)
    {
      time+=1f/this.tamponTime*Time.deltaTime;
      this.go_tampons[id].transform.localScale=sFrom+((sTo-sFrom)*this.tamponCurve.Evaluate(time));
      this.go_tampons[id].color=cFrom+((cTo-cFrom)*this.tamponCurve.Evaluate(time));
      yield return 0;
    }

    // Later stamps start later, so a pending later entry means this stamp is not the last.
    bool isLastTampon=true;
    for(int i=id+1; i < this.ie_tampon.Length; i++)
    {
      if(this.ie_tampon[i] != null)
        isLastTampon=false;
    }

    // When a medal is queued, AnimMedal shows the special rewards instead, so they appear only
    // once.
    if(!this.newMedal&&isLastTampon)
    {
      if(this.haveSpecialReward[0]||this.haveSpecialReward[1]||this.haveSpecialReward[2])
      {
        yield return new WaitForSeconds(0.5f);
        for(int i= 0; i < this.haveSpecialReward.Length; i++)
        {
          if(this.haveSpecialReward[i])
            this.AddReward(i);
        }
      }
    }

    this.ie_tampon[id]=null;
  }

  private void AddReward(int id)
  {
    RouletteShop.ItemType type=this.giftItems[id].itemConfig.itemType;
    int itemId=this.giftItems[id].itemConfig.itemID;
    int dataGain=this.giftItems[id].itemConfig.itemAmount;
    // Shows the gift through the top UI popup, passing whether it is new.
    Menu.I.topUI.giftsParam.JustDisplayAdvanced(type,itemId,dataGain,this.isNew[id]);
  }

  public enum RewardType
  {
    Exp,
    Coins,
    Crystals
  }

  [PreselectPan]
  public GameObject Ask4Rate;
  /// <summary>
  /// Static, so the rating prompt is offered at most once per app session.
  /// </summary>
  public static bool asked=false;
  //POUR TEST
  private bool _test=false;
}
