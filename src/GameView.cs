/*
 * Plays a three-round card battle whose outcomes are all decided up front, then shows the result
 * screen and pays out rewards. OnInit reads the player's three slotted cards and the enemy's three
 * cards, fills the per-round arrays with each round's win flag, damage and stacking bonus, and
 * starts the coroutine chain Ready, Round, Fight. Fight loops back to Round until roundIndex
 * reaches 3 and then calls Ending. Skip cuts the chain and jumps to Ending, and the score is the
 * same because the chain only displays results that were already computed. Ending updates saved
 * progress and lays out the reward buttons, and GainReward, GainRewardByAd and the close button
 * destroy the view and reopen the menu.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameView : BaseView
{
    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(nameof(GameViewAction));
    }

    #region 变量
    private GameObject ready;
    private Image readyenemycard;
    private GameObject readyenemycardfurymode;
    private Text readyenemycardcount;
    private Image readymycard;
    private GameObject readymycardfurymode;
    private Text readymycardcount;
    private GameObject round;
    private Text roundnum;
    private Text roundnumfx;
    private GameObject fight;
    private Animator fightAnimator;
    private Text fightroundnum;
    private Image enemycardoverlap;
    private Image enemycard;
    private Image enemycardfurymode;
    private Image enemycardfurymodefx;
    private Text enemycardcount;
    private Text enemycardbuff;
    private DOTweenAnimation enemycardbuffdotween;
    private Image mycardoverlap;
    private Image mycard;
    private Image myextracard;
    private Image mycardfurymode;
    private Image mycardfurymodefx;
    private Text mycardcount;
    private Text mycardbuff;
    private DOTweenAnimation mycardbuffdotween;
    private Transform skillname;
    private Image[] skillnameimage;
    private Text damage;
    private Button skipbtn;
    private GameObject ending;
    private Animator endingAnimator;
    private Text score;
    private Text title;
    private Text reward;
    private Image cardreward;
    private Button gainbtn;
    private Image times;
    private Button confirmbtn;
    private Button closebtn;

    private GameObject extrareward;
    private DOTweenAnimation extrarewarddotween;
    private Image extracardreward;
    private Button extrarewardconfirmbtn;
    #endregion

    /// <summary>
    /// Looks up every UI reference by path under the ready, round, fight and ending panels, so
    /// renaming or moving a node in the prefab breaks the matching lookup here.
    /// </summary>
    private void Awake()
    {
        ready = GetChild("ready");
        readyenemycard = this.GetChildComponent<Image>("mid/enemycard/card", ready);
        readyenemycardfurymode = GetChild("mid/enemycard/furymode", ready);
        readyenemycardcount = this.GetChildComponent<Text>("mid/enemycard/count", ready);
        readymycard = this.GetChildComponent<Image>("mid/mycard/card", ready);
        readymycardfurymode = GetChild("mid/mycard/furymode", ready);
        readymycardcount = this.GetChildComponent<Text>("mid/mycard/count", ready);
        round = GetChild("round");
        roundnum = this.GetChildComponent<Text>("mid/roundnum", round);
        roundnumfx = this.GetChildComponent<Text>("roundnumfx", roundnum.gameObject, true);
        fight = GetChild("fight");
        fightAnimator = fight.GetComponent<Animator>();
        fightroundnum = this.GetChildComponent<Text>("mid/roundnum", fight);
        GameObject enemycardroot = GetChild("mid/enemycard", fight);
        enemycardoverlap = this.GetChildComponent<Image>("card1/multiple", enemycardroot);
        enemycard = this.GetChildComponent<Image>("card1/card", enemycardroot);
        enemycardfurymode = this.GetChildComponent<Image>("card1/furymode", enemycardroot);
        enemycardfurymodefx = this.GetChildComponent<Image>("fx", enemycardfurymode.gameObject, true);
        enemycardcount = this.GetChildComponent<Text>("card1/count", enemycardroot);
        enemycardbuff = this.GetChildComponent<Text>("buff", enemycardroot, true);
        enemycardbuffdotween = enemycardbuff.GetComponent<DOTweenAnimation>();
        GameObject mycardroot = GetChild("mid/mycard", fight);
        mycardoverlap = this.GetChildComponent<Image>("card1/multiple", mycardroot);
        mycard = this.GetChildComponent<Image>("card1/card", mycardroot);
        myextracard = this.GetChildComponent<Image>("card1/extracard", mycardroot);
        mycardfurymode = this.GetChildComponent<Image>("card1/furymode", mycardroot);
        mycardfurymodefx = this.GetChildComponent<Image>("fx", mycardfurymode.gameObject, true);
        mycardcount = this.GetChildComponent<Text>("card1/count", mycardroot);
        mycardbuff = this.GetChildComponent<Text>("buff", mycardroot, true);
        mycardbuffdotween = mycardbuff.GetComponent<DOTweenAnimation>();
        skillname = GetChild("mid/skillname", fight).transform;
        skillnameimage = skillname.GetComponentsInChildren<Image>();
        damage = this.GetChildComponent<Text>("mid/damagetext", fight);
        skipbtn = this.GetChildComponent<Button>("mid/skipbtn", fight);
        skipbtn.onClick.AddListener(() => { Skip(); });

        ending = GetChild("ending");
        endingAnimator = ending.GetComponent<Animator>();
        score = this.GetChildComponent<Text>("mid/score/result", ending);
        title = this.GetChildComponent<Text>("mid/base/contentbg/text", ending);
        gainbtn = this.GetChildComponent<Button>("mid/btns/gainbtn", ending);
        reward = this.GetChildComponent<Text>("mid/bouns/value", ending);
        cardreward = this.GetChildComponent<Image>("mid/base/cardbouns/icon", ending);
        gainbtn.onClick.AddListener(() => { GainRewardByAd(); });
        times = this.GetChildComponent<Image>("title", gainbtn.gameObject, true);
        confirmbtn = this.GetChildComponent<Button>("mid/btns/confirmbtn", ending);
        confirmbtn.onClick.AddListener(() => { GainReward(); });
        closebtn = this.GetChildComponent<Button>("mid/btns/closebtn", ending);
        // Closing leaves without adding the diamond reward and goes straight back to the menu
        // view.
        closebtn.onClick.AddListener(() =>
        {
            Destroy();
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Menu);
        });

        // The popup for the card reward on every fifth map sits inside the ending panel, so it can
        // only be seen while ending is active.
        extrareward = GetChild("popup", ending, true);
        extrarewarddotween = this.GetChildComponent<DOTweenAnimation>("list", extrareward, true);
        extracardreward = this.GetChildComponent<Image>("card", extrarewarddotween.gameObject, true);
        extrarewardconfirmbtn = this.GetChildComponent<Button>("confirmbtn", extrarewarddotween.gameObject, true);
        extrarewardconfirmbtn.onClick.AddListener(() => { Confirm(); });
    }

    private int roundIndex;//回合数
    /// <summary>
    /// Card ids for the three rounds, where index 0..2 matches roundIndex - 1. The counts are the
    /// stack sizes that drive the bonus and fury mode.
    /// </summary>
    private int[] myCardId;
    private int[] myCardCount;
    private int[] enemyCardId;
    private int[] enemyCardCount;
    
    private int victoryCount;//胜利次数
    private int rewardCount;//奖励钻石数
    private int rewardAdTimes;//获取广告次数
    /// <summary>
    /// Raised only while Ending sends the guide notification, so OnGuideNotifycation ignores that
    /// self-sent notification instead of claiming the reward at once.
    /// </summary>
    private bool block;

    /// <summary>
    /// Decides all three rounds before any animation plays. Each bonus is the quality ratio for the
    /// card's 1-based QualityNumber times (count - 1) times 100, as a percent. For example, a ratio
    /// of 0.1 with 3 copies gives 0.1 * 2 * 100 = 20, and a single copy gives 0.
    /// </summary>
    protected override void OnInit()
    {
        // Indexes 0..2 are read directly, so the slot must hold at least three card ids.
        myCardId = Singleton<DataManager>.Get().DinosaurCardSlot.ToArray();
        myCardCount = new int[] {
            Singleton<DataManager>.Get().DinosaurCardCount[myCardId[0]],
            Singleton<DataManager>.Get().DinosaurCardCount[myCardId[1]],
            Singleton<DataManager>.Get().DinosaurCardCount[myCardId[2]]};
        enemyCardId = SingletonMonoBehaviour<GameManager>.Get().EnemyCardId;
        enemyCardCount = SingletonMonoBehaviour<GameManager>.Get().EnemyCardCount;
        // Under ForceDefeat every round is lost, the damage shown is the player's own card
        // defence, and victoryCount stays 0.
        if (Singleton<DataManager>.Get().ForceDefeat)
        {
            victoryCount = 0;
            for (int i = 0; i < 3; i++)
            {
                roundResult[i] = false;
                roundDamage[i] = Singleton<DataManager>.Get().GetDinosaurDefence(myCardId[i]);
                roundEnemyDamageRatio[i] = Singleton<DataManager>.Get().DinosaurCardQualityRatio[Singleton<DataManager>.Get().DinosaurDatas[enemyCardId[i]].QualityNumber - 1] * (enemyCardCount[i] - 1) * 100;
            }
        }
        else
        {
            victoryCount = 0;
            for (int i = 0; i < 3; i++)
            {
                roundMyDamageRatio[i] = Singleton<DataManager>.Get().DinosaurCardQualityRatio[Singleton<DataManager>.Get().DinosaurDatas[myCardId[i]].QualityNumber - 1] * (myCardCount[i] - 1) * 100;
                roundEnemyDamageRatio[i] = Singleton<DataManager>.Get().DinosaurCardQualityRatio[Singleton<DataManager>.Get().DinosaurDatas[enemyCardId[i]].QualityNumber - 1] * (enemyCardCount[i] - 1) * 100;
                // GetBattleResult returns whether the player wins the round and writes the damage
                // to display into roundDamage.
                roundResult[i] = Singleton<DataManager>.Get().GetBattleResult(myCardId[i], roundMyDamageRatio[i], enemyCardId[i], roundEnemyDamageRatio[i], out roundDamage[i]);
                if (roundResult[i])
                    victoryCount++;
            }
        }
        // Round increments roundIndex before Fight reads it, so starting at 0 makes the first
        // fight use array index 0.
        roundIndex = 0;
        StartCoroutine(Ready());
    }

    public override void OnClose()
    {
        base.OnClose();
        ending.SetActive(false);
    }

    /// <summary>
    /// 本轮两张卡牌Ready动画
    /// </summary>
    private IEnumerator Ready()
    {
        ready.SetActive(true);
        readyenemycard.sprite = Singleton<DataManager>.Get().DinosaurDatas[enemyCardId[0]].Card;
        // Fury mode appears at 10 or more copies, the same threshold Fight uses.
        readyenemycardfurymode.SetActive(enemyCardCount[0] >= 10);
        readyenemycardcount.text = "x" + enemyCardCount[0];
        readymycard.sprite = Singleton<DataManager>.Get().DinosaurDatas[Singleton<DataManager>.Get().DinosaurCardSlot[0]].Card;
        readymycardfurymode.SetActive(myCardCount[0] >= 10);
        readymycardcount.text = "x" + myCardCount[0];
        // Only the first round's pair is previewed, and after 1.5 s control passes to Round.
        yield return new WaitForSeconds(1.5f);
        ready.SetActive(false);
        StartCoroutine(Round());
    }

    /// <summary>
    /// 回合数从1到3
    /// </summary>
    private IEnumerator Round()
    {
        round.SetActive(true);
        roundIndex++;
        roundnum.text = string.Format("第 {0} 回 合", roundIndex);
        roundnumfx.text = string.Format("第 {0} 回 合", roundIndex);
        yield return new WaitForSeconds(2);
        round.SetActive(false);
        StartCoroutine(Fight());
    }

    /// <summary>
    /// Per-round results filled by OnInit and read by Fight at roundIndex - 1.
    /// </summary>
    private bool[] roundResult = new bool[3];
    private int[] roundDamage = new int[3];
    private float[] roundMyDamageRatio = new float[3];
    private float[] roundEnemyDamageRatio = new float[3];
    /// <summary>
    /// 展示当局信息
    /// </summary>
    private IEnumerator Fight()
    {
        // Plays one round in timed stages: the cards collide (1 s), the player's stacking
        // animation runs, the bonus text shows (0.5 s), the skill name shows (0.5 s), and the
        // attack or defence animation plays. A further 1 s + 6.5 s then passes before the next
        // round or Ending, so changing one wait shifts every later stage.
        fight.SetActive(true);
        // Skip sets the animator speed to 0, so normal speed is restored here.
        fightAnimator.speed = 1;
        fightAnimator.SetTrigger("showup");
        //隐藏掉所有卡牌的叠加，furyMode，loop
        mycardoverlap.color = new Color(1, 1, 1, 0);
        enemycardfurymode.enabled = false;
        enemycardfurymodefx.enabled = false;
        mycardfurymode.enabled = false;
        mycardfurymodefx.enabled = false;
        //更改回合数
        fightroundnum.text = string.Format("第\n{0}\n回\n合", roundIndex);
        //不同卡牌的叠加有几张，倍数是几
        enemycardoverlap.enabled = enemyCardCount[roundIndex - 1] > 1;
        enemycard.sprite = Singleton<DataManager>.Get().DinosaurDatas[enemyCardId[roundIndex - 1]].Card;
        enemycard.color = Color.white;
        enemycardcount.text = "x" + enemyCardCount[roundIndex - 1];
        //加成计算描述
        float enemyBuffRatio = Singleton<DataManager>.Get().DinosaurCardQualityRatio[Singleton<DataManager>.Get().DinosaurDatas[enemyCardId[roundIndex - 1]].QualityNumber - 1] * (enemyCardCount[roundIndex - 1] - 1) * 100;
        enemycardbuff.text = string.Format("同名卡加成\n<color=#FFF700>攻击 +{0}%</color>\n<color=#00FFFD>防御 +{0}%</color>", enemyBuffRatio);
        enemycardbuffdotween.DORestart();
        mycard.sprite = Singleton<DataManager>.Get().DinosaurDatas[myCardId[roundIndex - 1]].Card;
        mycard.color = Color.white;
        myextracard.sprite = mycard.sprite;
        // The player's count starts at x1 and the stacking tween counts it up, while the enemy
        // shows its full count at once.
        mycardcount.text = "x" + 1;
        mycardbuff.text = "";
        // Start position of the copy card that flies onto the player's card once for each extra
        // copy.
        myextracard.transform.localPosition = new Vector3(-1125, -1000);
        //等待一秒看卡牌上下对撞
        yield return new WaitForSeconds(1f);
        enemycardfurymode.enabled = enemyCardCount[roundIndex - 1] >= 10;
        enemycardfurymodefx.enabled = enemyCardCount[roundIndex - 1] >= 10;
        //自己的叠加卡动画
        float myRatio = 0;
        // With n copies the extra card flies in n - 1 times, and each arrival raises the shown
        // count by one until it reaches n. Up to 10 copies each flight takes 0.2 s (n = 4 gives 3
        // flights and a 0.6 s wait). Above 10 the flights share 1.8 s (n = 19 gives 0.1 s each)
        // and the wait is 2 s.
        if (myCardCount[roundIndex - 1] > 1)
        {
            int count = 1;
            float duration = (myCardCount[roundIndex - 1] <= 10) ? (myCardCount[roundIndex - 1] - 1) * 0.2f : 2f;
            float time = (myCardCount[roundIndex - 1] <= 10) ? 0.2f : 1.8f / (myCardCount[roundIndex - 1] - 1);
            myextracard.transform.DOLocalMove(Vector3.zero, time).SetLoops(myCardCount[roundIndex - 1] - 1).OnStepComplete(() =>
            {
                mycardoverlap.color = Color.white;
                mycardcount.text = "x" + ++count;
                // Same percent formula as OnInit, applied to the count reached so far, so the
                // bonus text grows as copies land.
                myRatio = Singleton<DataManager>.Get().DinosaurCardQualityRatio[Singleton<DataManager>.Get().DinosaurDatas[myCardId[roundIndex - 1]].QualityNumber - 1] * (count - 1) * 100;
                mycardbuff.text = string.Format("同名卡加成\n<color=#FFF700>攻击 +{0}%</color>\n<color=#00FFFD>防御 +{0}%</color>", myRatio);
                mycardfurymode.enabled = count >= 10;
                mycardfurymodefx.enabled = count >= 10;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Overlap);
            });
            yield return new WaitForSeconds(duration);
        }
        mycardbuffdotween.DORestart();
        yield return new WaitForSeconds(0.5f);
        //技能部分
        int divisor = 1;
        // The skill shown and the damage divisor come from the round's winner: the player's card
        // on a win and the enemy's otherwise, and always the enemy's under ForceDefeat. Skill
        // types 5 to 8 divide the displayed damage by 5 with integer division, so 1003 becomes
        // 200.
        if (Singleton<DataManager>.Get().ForceDefeat)
        {
            divisor = (Singleton<DataManager>.Get().DinosaurDatas[enemyCardId[roundIndex - 1]].SkillType >= 5 && Singleton<DataManager>.Get().DinosaurDatas[enemyCardId[roundIndex - 1]].SkillType <= 8) ? 5 : 1;
            fightAnimator.SetInteger("type", Singleton<DataManager>.Get().DinosaurDatas[enemyCardId[roundIndex - 1]].SkillType);
        }
        else
        {
            int id = roundResult[roundIndex - 1] ? myCardId[roundIndex - 1] : enemyCardId[roundIndex - 1];
            divisor = Singleton<DataManager>.Get().DinosaurDatas[id].SkillType >= 5 && Singleton<DataManager>.Get().DinosaurDatas[id].SkillType <= 8 ? 5 : 1;
            fightAnimator.SetInteger("type", Singleton<DataManager>.Get().DinosaurDatas[id].SkillType);
        }
        int damage = roundDamage[roundIndex - 1] / divisor;
        skillname.gameObject.SetActive(true);
        int[] skillImage = roundResult[roundIndex - 1] ? Singleton<DataManager>.Get().DinosaurDatas[myCardId[roundIndex - 1]].SkillImage : Singleton<DataManager>.Get().DinosaurDatas[enemyCardId[roundIndex - 1]].SkillImage;
        // Shows one skill-name child for each SkillImage entry and hides the rest, and
        // skillnameimage is filled in the same order.
        for (int i = 0; i < skillname.childCount; i++)
        {
            skillname.GetChild(i).gameObject.SetActive(i < skillImage.Length);
        }
        for (int i = 0; i < skillImage.Length; i++)
        {
            skillnameimage[i].sprite = Singleton<UIManager>.Get().UIData.UI_SkillName[skillImage[i]];
            // Each glyph shrinks from 20x scale and fades in over 0.25 s, staggered by 0.125 s, so
            // a four-glyph name finishes at 0.625 s.
            skillnameimage[i].transform.DOScale(Vector3.one * 20, 0.25f).From().SetDelay(i * 0.125f).SetEase(Ease.OutQuad);
            skillnameimage[i].DOFade(0, 0.25f).From().SetDelay(i * 0.125f).SetEase(Ease.OutQuad);
        }
        // The sound id passed is the winning card's id.
        SingletonMonoBehaviour<SoundManager>.Get().PlaySound(roundResult[roundIndex - 1] ? myCardId[roundIndex - 1] : enemyCardId[roundIndex - 1]);
        yield return new WaitForSeconds(0.5f);
        fightAnimator.SetTrigger(roundResult[roundIndex - 1] ? "attack" : "defence");
        this.damage.text = "-" + damage;
        yield return new WaitForSeconds(1f);
        skillname.gameObject.SetActive(false);
        yield return new WaitForSeconds(6.5f);
        fight.SetActive(false);
        // Round 3 ends the chain in Ending, and any earlier round starts the next Round.
        if (roundIndex == 3)
            Ending();
        else
            StartCoroutine(Round());
    }
    /// <summary>
    /// 直接跳过
    /// </summary>
    private void Skip()
    {
        // Stops the Ready/Round/Fight chain wherever it is, and the score is unchanged because
        // OnInit already computed every result.
        StopAllCoroutines();
        fightAnimator.SetTrigger("reset");
        fightAnimator.speed = 0;
        fight.SetActive(false);
        Ending();
    }
    /// <summary>
    /// 战斗结果 布局
    /// </summary>
    private void Ending()
    {
        // Two or more round wins out of three count as a victory.
        if (Singleton<DataManager>.Get().GuideIndex >= 20)
            SingletonMonoBehaviour<AdManager>.Get().PlayFullScreenVideo();
        ending.SetActive(true);
        // For example, 2 wins shows 2:1.
        score.text = $"{victoryCount}:{3 - victoryCount}";
        // Cleared at every ending, so a ForceDefeat rolled below applies to the next battle.
        Singleton<DataManager>.Get().ForceDefeat = false;
        if (victoryCount >= 2)
        {
            if (SingletonMonoBehaviour<GameManager>.Get().GameMode == GameMode.GameMode_Map)
            {
                int mapIndex = Singleton<DataManager>.Get().MapIndex;
                // MapIndex is 0-based, so the card reward comes on maps 5, 10, 15 and so on.
                // RewardCardId is 1-based, hence the - 1.
                if ((mapIndex + 1) % 5 == 0)
                {
                    // The popup plays instead of the victory trigger, and Confirm fires the
                    // "extra" trigger when it is dismissed.
                    extrareward.SetActive(true);
                    extrarewarddotween.DORestart();
                    cardreward.sprite = Singleton<DataManager>.Get().DinosaurDatas[Singleton<DataManager>.Get().MapDatas[mapIndex].RewardCardId - 1].Card;
                    extracardreward.sprite = cardreward.sprite;
                    Singleton<DataManager>.Get().DinosaurCardCount[Singleton<DataManager>.Get().MapDatas[mapIndex].RewardCardId - 1]++;
                    ES3.Save<int[]>("DinosaurCardCount", Singleton<DataManager>.Get().DinosaurCardCount);
                }
                else
                {
                    endingAnimator.SetTrigger("victory");
                    extrareward.SetActive(false);
                }
                // VictoryCount counts consecutive map wins, and a defeat resets it. On the fifth
                // win it resets and ForceDefeat gets a 50% chance.
                Singleton<DataManager>.Get().VictoryCount++;
                if (Singleton<DataManager>.Get().VictoryCount == 5)
                {
                    Singleton<DataManager>.Get().VictoryCount = 0;
                    Singleton<DataManager>.Get().ForceDefeat = Random.Range(0, 100) < 50;
                }
                Singleton<DataManager>.Get().MapIndex++;
                if (Singleton<DataManager>.Get().MapIndex > 150)
                    Singleton<DataManager>.Get().MapIndex = 150;
                ES3.Save("MapIndex", Singleton<DataManager>.Get().MapIndex);
                Singleton<DataManager>.Get().RefreshMapView = true;
            }
            else
            {
                // In battle mode the beaten enemy is set to false in BattleEnemyState and reward
                // progress advances, and both values are saved immediately.
                Singleton<DataManager>.Get().BattleEnemyState[SingletonMonoBehaviour<GameManager>.Get().EnemyIndex] = false;
                ES3.Save("BattleEnemyState", Singleton<DataManager>.Get().BattleEnemyState);
                Singleton<DataManager>.Get().BattleRewardProgress++;
                ES3.Save("BattleRewardProgress", Singleton<DataManager>.Get().BattleRewardProgress);
                endingAnimator.SetTrigger("victory");
                extrareward.SetActive(false);
            }
            title.text = "哈哈哈！\n       厉害了这战斗力！";
            rewardCount = SingletonMonoBehaviour<GameManager>.Get().EnemyReward;
            reward.text = "钻石\nx" + rewardCount;
            // The ad multiplier is 5 or 10 with equal chance, and the badge sprite on the ad
            // button matches it.
            rewardAdTimes = Random.Range(0, 100) < 50 ? 5 : 10;
            times.sprite = rewardAdTimes == 5 ? Singleton<UIManager>.Get().UIData.UI_Reward_5Times : Singleton<UIManager>.Get().UIData.UI_Reward_10Times;
            times.SetNativeSize();
            // Puts the ad button at random on the left (-250) or right (+250) with the confirm
            // button opposite. During guide step 18 the ad button is always on the left.
            int dir = Singleton<DataManager>.Get().GuideIndex == 18 ? -1 : Random.Range(0, 100) < 50 ? -1 : 1;
            gainbtn.transform.localPosition = Vector3.right * 250 * dir;
            confirmbtn.transform.localPosition = Vector3.right * 250 * (-dir);
            // The notification also reaches GuideView, which at step 18 raises its mask and shows
            // that step's panel after a delay, while block keeps this view from claiming the
            // reward during the send.
            if (Singleton<DataManager>.Get().GuideIndex == 18)
            {
                block = true;
                Singleton<UINotify>.Get().SendNotification(UIEvent.OnGuideNotifycation);
                block = false;
            }
        }
        else
        {
            endingAnimator.SetTrigger("defeat");
            title.text = "千万别气馁！加油！\n抽卡可以增强战力！";
            // A defeat breaks the consecutive-win streak used for the fifth-win ForceDefeat roll.
            Singleton<DataManager>.Get().VictoryCount = 0;
        }
    }
    /// <summary>
    /// 领取奖励
    /// </summary>
    private void GainReward()
    {
        // Pays the base diamond reward into Coin and saves it. It then destroys this view and
        // opens the menu plus the map or battle view, depending on game mode, before loading the
        // menu scene.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        Singleton<DataManager>.Get().Coin += rewardCount;
        ES3.Save("Coin", Singleton<DataManager>.Get().Coin);
        Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Reward);
        Destroy();
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Menu);
        Singleton<UIManager>.Get().CreateView(SingletonMonoBehaviour<GameManager>.Get().GameMode == GameMode.GameMode_Map ? UI_Type_Enum.E_Map : UI_Type_Enum.E_Battle);
        Singleton<LoadingManager>.Get().LoadNextScene("scene_menu");
    }
    /// <summary>
    /// 观看广告
    /// </summary>
    private void GainRewardByAd()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Coins are added only inside the reward-video callback, as rewardCount times
        // rewardAdTimes (30 x 10 = 300), and the view stays open until the callback runs.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            Singleton<DataManager>.Get().Coin += rewardCount * rewardAdTimes;
            ES3.Save("Coin", Singleton<DataManager>.Get().Coin);
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Reward);
            Destroy();
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Menu);
            Singleton<UIManager>.Get().CreateView(SingletonMonoBehaviour<GameManager>.Get().GameMode == GameMode.GameMode_Map ? UI_Type_Enum.E_Map : UI_Type_Enum.E_Battle);
            Singleton<LoadingManager>.Get().LoadNextScene("scene_menu");
        });
    }
    /// <summary>
    /// 领取额外奖励
    /// </summary>
    private void Confirm()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Closes the card-reward popup and lets the ending animation go on through the "extra"
        // trigger.
        endingAnimator.SetTrigger("extra");
        extrareward.SetActive(false);
    }

    public void OnGuideNotifycation()
    {
        // Guide step 18's button sends the notification while GuideIndex is still 18 and block is
        // false, so that press claims the base reward just as the confirm button would.
        if (Singleton<DataManager>.Get().GuideIndex == 18 && !block)
            this.GainReward();
    }
}
