/*
 * Displays one quest card and keeps it in step with its item. While enabled, the card listens to
 * item.OnChanged, and Refresh redraws the title, the progress text, the claim button, the reward
 * preview card, the optional quest card, the enemy icon held by b and the completed colours. Claim
 * adds the current rank's reward to the reward target, advances the rank and sends a tracking
 * event. The item, indice and ui values must be set before the component is enabled, because
 * OnEnable uses them at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestsItem : MonoBehaviour
{
    RectTransform _rt;
    public AdvancedButton btn;
    public GameObject btnContainer;
    public Text txtTitle;
    public Text txtNumber;
    public ShopItem prefab;
    public RectTransform cardsRecompenseHolder;
    public RectTransform cardsQuestHolder;
                         ShopItem recompenseOBJ;
                         ShopItem questOBJ;
    public Text txtBtnClaim;
    public Image illustration;
    public Bullets b;
    public Image[] toSaturate;
    public Text[] textColors;
    public Color ColorDone;
    public Color DefaultColor;
    public GameObject completedObject;
    public Image bg_claim;
    public TranslatedString claim;
    public int indice { get;set; }
    public UI ui { get;set; }
	public Quests.ItemAddon item { get ;set; }
	/// <summary>
	/// The RectTransform is looked up on first access and cached in _rt.
	/// </summary>
	public RectTransform rt { get { if(_rt==null) _rt=GetComponent<RectTransform>(); return _rt; } }
    public void CheatCode()
    {
        item.CheatCode();
    }
    void OnEnable()
	{
        // Draws the current state once before subscribing, so the card is correct without waiting
        // for a change.
        Refresh(item.countPastille);
        item.OnChanged += Refresh;
        btn.ui = ui;
    }
    void OnDisable()
    {
        // Unsubscribing here matches the subscription in OnEnable, so the item stops calling
        // Refresh on a disabled card.
        item.OnChanged -= Refresh;
    }
    /// <summary>
    /// Creates a ShopItem stretched over holder with anchors 0..1 and zero offsets. Its
    /// AspectRatioFitter is disabled so that the fitter does not resize it away from the stretch.
    /// </summary>
    ShopItem instantie(RectTransform holder)
    {
        ShopItem go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(holder);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<AspectRatioFitter>().enabled = false;
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchorMax = Vector2.one;
        rt.anchorMin = Vector2.zero;
        rt.offsetMax = rt.offsetMin = Vector2.zero;
        return go;
    }
    public void Refresh(int countPastille)
    {
        if (!recompenseOBJ)
        {
            // Created only on the first Refresh and reused afterwards.
            recompenseOBJ = instantie(cardsRecompenseHolder);			
		}
        b.CleanBullets();
        if (item.i_ennemy != -1)
        {
            bool[] flags = new bool[GameLib.I.res_sprites_ennemy.Length];
            flags[item.i_ennemy] = true;
            b.InitBullets(flags);
            int n = b.AddBullet(item.i_ennemy, Vector2.one/2f, 0f, 0, 0);   
      
            b.bullets[n].size = 0.43805853f;
        }
        b.gameObject.SetActive(item.i_ennemy != -1);
        gameObject.name = "quest item " + indice +" - lvl "+item.rang+" / "+item.maxrang+ "(countPastille="+countPastille+" : "+item.prefvalue+"/"+item.values[item.rang]+")";
        int values_i = item.values[item.rang];

        completedObject.SetActive(item.done);
        int value;
        // Three cases. When done, the target is the last threshold values[maxrang-1] and the count
        // is values[rang-1], with no button. When no pastille is pending, the text shows prefvalue
        // out of values[rang]. Otherwise the card is claimable and shows target/target.
        if (item.done)
        {        
            btnContainer.SetActive(false);
            value=item.values[item.rang-1];
            values_i = item.values[item.maxrang - 1];
            bg_claim.enabled = true;

        }
        else if (countPastille == 0)
        {
            btnContainer.SetActive(false);
            value = item.prefvalue;
            bg_claim.enabled = false;
        }
        else
        {
            bg_claim.enabled = true;
            btnContainer.SetActive(true);
            value=values_i;
            // For example, countPastille 3 gives claim.str + " [3]", while 1 gives claim.str
            // alone.
            txtBtnClaim.text = claim.str + (countPastille > 1 ? " ["+countPastille.ToString()+"]" : string.Empty);
        }

        // Shows progress relative to the previous threshold. With values {10,25}, rang 1 and
        // prefvalue 18, the text reads 8 / 15.
        if(item.remiseAZero && item.rang != 0 && !item.done)
        {
            int v = item.values[item.rang-1];
            value -= v;
            values_i -= v;
        }
        txtTitle.text=item.title(values_i);
        txtNumber.text= value+" / "+values_i;  


         
        QuestsRecompenses.Recompense rc=item.recompense_target.pp_arrayInt.f as QuestsRecompenses.Recompense;
        int r_i = item.recompense_target.indice1;
        RouletteShop.ItemType r_ty=rc._ty;
        int r_rarity = Data.getRarity(r_ty, r_i, 0);
        // When done, the amount comes from the last claimed rank (rang-1); otherwise it comes from
        // the rank being worked on.
        int r_amount=item.done ? item.recompenses[item.rang-1] : item.recompenses[item.rang];

        recompenseOBJ.isPrevisu = true;
        recompenseOBJ.itemConfig.itemRarity = r_rarity;
        recompenseOBJ.itemConfig.itemType = r_ty;
        recompenseOBJ.itemConfig.itemID = r_i;
        recompenseOBJ.itemConfig.itemAmount = r_amount;

        recompenseOBJ.card_BG.GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
        recompenseOBJ.UpdateState(recompenseOBJ.itemConfig);

        RouletteShop.ItemConfig q=item.itemConfig;
        // The quest card is built and filled only once, and only when itemConfig is non-null;
        // later refreshes leave it as it is.
        if (!questOBJ && q != null)
        {
			questOBJ = instantie(cardsQuestHolder);
            questOBJ.isPrevisu = true;
            questOBJ.card_BG.GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
            questOBJ.UpdateState (q);
		}
		illustration.sprite = item.illustration;
		illustration.enabled = item.illustration != null;
        // change color if complete
        Color colorComplete = item.done ? Color.black : Color.white;
        foreach (Image img in toSaturate)
        {
            img.color = colorComplete;

        }
        // The tint is applied only when exactly one bullet is present, which is the enemy icon
        // added above.
        if (b != null && b.count == 1)
        {
            b.bullets[0].color = colorComplete;

        }
        Color colorTexts = item.done ? ColorDone : DefaultColor;
        foreach (Text t in textColors)
        {
            t.color = colorTexts;
        }
	}
	/// <summary>
	/// Adds recompenses[rang] to recompense_target before incrementing rang, so calling Claim again
	/// pays the next rank.
	/// </summary>
	public void Claim()
    {
        item.recompense_target.value+=item.recompenses[item.rang];
        item.rang++;

        if(item.quests.daily)
        {
			PluginScript.Instance.track("DailyQuests/Claim/Quest-" + indice.ToString("D2"));
            // Daily claims also increment the daily quest counter preference.
            Data.I.pref_quests_count_daily_quests.val++;
        }
        else
        {
            // Runs after rang++, so the event carries the new rank. For example, indice 2 after
            // claiming rank 0 sends "Quests/Claim/Quest-02-001".
            PluginScript.Instance.track("Quests/Claim/Quest-" + indice.ToString("D2") + "-"+ item.rang.ToString("D3"));
        }
    }
}
