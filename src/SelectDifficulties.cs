/*
 * Lets the player pick among three difficulties for the last played level through a masked slider.
 * It shows that difficulty's quest states, rewards and earned medals. On enable, ReposSlider locks
 * each difficulty whose predecessor's first mission is not done and moves the slider to the
 * highest earned step. When the slider position changes, a two-phase coroutine fades out the
 * quests and the old medal, applies the new difficulty through CheckSwitch, then fades them back
 * in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelectDifficulties : MonoBehaviour
{
    public Slider slider;
    public SliderWithMask swm;

    public Image[] img_bg;
    public GameObject[] go_validate;
    public GameObject[] go_coche;
    public GameObject[] go_lockers;
    public GameObject[] go_tabs;
    public ShopItem[] giftItems;

    [Header("Anim Transition")]
    public CanvasGroup cg_quests;
    public CanvasGroup[] cg_medals;
    public GameObject[] g_medals;
    private IEnumerator anim;
    public float timeTransition = 0.25f;
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

    void OnEnable()
    {
        ReposSlider();
    }

    private void ReposSlider()
    {
        // The lock values are rebuilt from scratch on each enable.
        swm.lockValues.Clear();

        //On débloque les difficultés en fonction des réussites
        if (!Data.I.pref_missionsDone[0, Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld, 0])
        {
            // Difficulty 0's first mission for this level is not done, so a saved higher
            // difficulty drops back to 0 and difficulties 1 and 2 get lockers.
            if (Data.I.pref_lastDifficulty.val > 0)
                Data.I.pref_lastDifficulty.val = 0;

            go_lockers[0].SetActive(false);
            go_lockers[1].SetActive(true);
            go_lockers[2].SetActive(true);
            swm.lockValues.Add(new Vector2(0, 1.1f));
        }
        else if (!Data.I.pref_missionsDone[1, Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld, 0])
        {
            // Only difficulty 1's first mission is missing, so the saved difficulty is capped at 1
            // and only difficulty 2 gets a locker.
            if (Data.I.pref_lastDifficulty.val > 1)
                Data.I.pref_lastDifficulty.val = 1;

            go_lockers[0].SetActive(false);
            go_lockers[1].SetActive(false);
            go_lockers[2].SetActive(true);
            swm.lockValues.Add(new Vector2(0.5f, 1.1f));
        }
        else
        {
            go_lockers[0].SetActive(false);
            go_lockers[1].SetActive(false);
            go_lockers[2].SetActive(false);
        }

        //Pour vérifier si c'est le curseur le plus au fond qui est bon
        //(telle réussite n'est pas déverrouillé, mais telle réussite est validée dans la difficulté suivante)
        int i = 0;
        // i ends one past the last difficulty whose first mission is done, capped at 2. Done at 0
        // only gives 1, done at 0 and 1 gives 2, and none done gives 0.
        for (int j = 0; j < Data.nbDifficulties; j++)
        {
            if (Data.I.pref_missionsDone[j, Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld, 0])
                i = j >= 2 ? 2 : j + 1;
        }

        swm.SetPositionID(i);
        // SwitchQuests writes i back as the saved difficulty, so this result replaces the caps
        // applied above.
        SwitchQuests(i);
        UpdateQuestsStates();
    }

    public void UpdatePos()
    {
        // A transition plays only if the slider actually landed on a different position.
        int from = swm.positionID;
        swm.UpdatePos();
        if (from != swm.positionID)
            PlayTransition(from, swm.positionID);
    }

    public void UpdatePos(int newPos)
    {
        int from = swm.positionID;
        swm.SetPositionID(newPos);
        if (from != swm.positionID)
            PlayTransition(from, swm.positionID);
    }

    private void CheckSwitch()
    {
        // These thresholds map slider 0..1 to difficulties 0, 1 and 2. A value of exactly 0.25 or
        // 0.75 switches nothing.
        if (slider.value < 0.25f)
            SwitchQuests(0);

        if (slider.value > 0.25f && slider.value < 0.75f)
            SwitchQuests(1);

        if (slider.value > 0.75f)
            SwitchQuests(2);
    }

    private void SwitchQuests(int diffID)
    {
        Data.I.pref_lastDifficulty.val = diffID;
        UpdateQuestsStates();
    }

    private void UpdateQuestsStates()
    {
        int _difficultyID = Data.I.pref_lastDifficulty.val;

        for (int i = 0; i < go_tabs.Length; i++)
            go_tabs[i].SetActive(_difficultyID == i);

        // This is the flat level index: with levelsPerWorld of 10, world 1 level 3 is index 13.
        // The same formula indexes pref_missionsDone throughout.
        int levelID = Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld;

        //Reward
        giftItems[0].UpdateState(GameLib.I.GetLevelRewards(Data.I.pref_lastWorld.val, Data.I.pref_lastLevel.val, Data.I.pref_lastDifficulty.val, 0), true);
        giftItems[1].UpdateState(GameLib.I.GetLevelRewards(Data.I.pref_lastWorld.val, Data.I.pref_lastLevel.val, Data.I.pref_lastDifficulty.val, 1), true);
        giftItems[2].UpdateState(GameLib.I.GetLevelRewards(Data.I.pref_lastWorld.val, Data.I.pref_lastLevel.val, Data.I.pref_lastDifficulty.val, 2), true);

        for (int i = 0; i < Data.nbDifficulties; i++)
        {
            // Row i shows mission i of the current difficulty. The loop bound is
            // Data.nbDifficulties, so img_bg, go_validate and go_coche need that many entries.
            bool val = Data.I.pref_missionsDone[Data.I.pref_lastDifficulty.val, levelID, i];
            img_bg[i].enabled = !val;
            go_validate[i].SetActive(val);
            go_coche[i].SetActive(val);
        }

        //Medals
        for (int i = 0; i < cg_medals.Length; i++)
        {
            // Only the medal at the slider position is visible. g_medals shows which difficulties
            // have their first mission done.
            if (i == swm.positionID)
                cg_medals[i].alpha = 1f;
            else
                cg_medals[i].alpha = 0f;

            g_medals[i].SetActive(Data.I.pref_missionsDone[i, (Data.I.pref_lastLevel.val) + Data.I.pref_lastWorld.val * Data.levelsPerWorld, 0]);
        }
    }

    //ANIM TRANSITION
    private void PlayTransition(int fromDif, int toDif)
    {
        // Stopping the running coroutine first keeps a single transition alive, and anim holds it
        // so the next call can cancel it.
        StopAnim();
        StartCoroutine(anim = AnimTransition(fromDif, toDif));
    }

    private void StopAnim()
    {
        if (anim != null)
        {
            StopCoroutine(anim);
            anim = null;
        }
    }

    private IEnumerator AnimTransition(int fromDif, int toDif, bool forward = false)
    {
        float from = 1f;
        float to = 0f;
        float lerp = 0f;

        if (!forward)
        {
            // A medal that is neither the from nor the to medal is hidden at once; the loop takes
            // the first such index.
            int otherMedal = 0;
            for (int i = 0; i < cg_medals.Length; i++)
            {
                if (i != fromDif && i != toDif)
                {
                    otherMedal = i;
                    break;
                }
            }

            if (cg_medals[otherMedal].alpha != 0)
                cg_medals[otherMedal].alpha = 0;
        }

        while (lerp < 1f)
        {
            // lerp advances by deltaTime / timeTransition. With 0.25 s at 60 fps that is about
            // 0.067 per frame, so each phase lasts about 15 frames.
            lerp += (1 / timeTransition) * Time.deltaTime;
            if (!forward)
            {
                cg_quests.alpha = from + (to - from) * curve.Evaluate(lerp);
                cg_medals[fromDif].alpha = from + (to - from) * curve.Evaluate(lerp);
            }
            else
            {
                cg_quests.alpha = to + (from - to) * curve.Evaluate(lerp);
                cg_medals[toDif].alpha = to + (from - to) * curve.Evaluate(lerp);
            }

            yield return 0;
        }
        anim = null;

        // After the fade-out, the new difficulty is applied while hidden. The coroutine then runs
        // again in forward mode to fade the quests and the target medal back in.
        if (!forward)
        {
            CheckSwitch();
            StartCoroutine(anim = AnimTransition(fromDif, toDif, true));
        }
    }
}
