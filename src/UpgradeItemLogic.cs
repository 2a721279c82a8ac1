/*
 * Drives one car's store panel. It reads the car's skill texts, star limits, prices and currency
 * flags from AllSkillInfo.AllSkills, lays the star counts saved in PlayerPrefs (keys prefixed with
 * the car name) over them, and draws the stars, upgrade buttons and lock or try state. Start fills
 * the texts and counts and schedules SetStar; OnEnable works out the car in use and whether this
 * one is unlocked. DoUpgrade1-3, DoSelectCar and DoReset spend coins or gold from GlobalGameData,
 * save the result and redraw. While the info page is open, GlobalGameData.StorePageBlockUI makes
 * those actions return early.
 */
using UnityEngine;

/// <summary>
/// 表示一个升级的总体panel的逻辑，包含图标和说明
/// </summary>
public class UpgradeItemLogic : MonoBehaviour
{
    /// <summary>
    /// When true, the unlock price is checked against and taken from TotalGoldCoin, and CoinIcon
    /// shows animation 1; otherwise ordinary coins and animation 0 are used.
    /// </summary>
    public bool IsGold = false;
    public PackedSprite CoinIcon;

    /// <summary>
    /// Cost to unlock the car, paid in gold or coins according to IsGold; OnEnable also shows it in
    /// PriceText while the car is locked.
    /// </summary>
    public int UnlockPrice = 10000;

    /// <summary>
    /// These counts and maxima are defaults only: SetUpgradeDesc replaces them with table values,
    /// and Start then replaces the counts again with any saved PlayerPrefs value.
    /// </summary>
    private int Upgrade1StarCount = 0;
    private int Upgrade2StarCount = 0;
    private int Upgrade3StarCount = 0;
    private int Upgrade1StarMax = 3;
    private int Upgrade2StarMax = 3;
    private int Upgrade3StarMax = 3;
    public StarLogic Upgrade1Stars;
    public StarLogic Upgrade2Stars;
    public StarLogic Upgrade3Stars;
    public UpgradeBtnLogic Upgrade1Btn;
    public UpgradeBtnLogic Upgrade2Btn;
    public UpgradeBtnLogic Upgrade3Btn;

    public CarType UpgradeCarType;
    public string UpgradeCarName;

    /// <summary>
    /// SetUpgradeDesc writes five entries into each array, so each needs at least five slots; entry
    /// n is the price of the step from n stars to n + 1.
    /// </summary>
    public int[] Upgrade1Price;
    public int[] Upgrade2Price;
    public int[] Upgrade3Price;

    public CoinTextChange TotalCoinText;
    public CoinTextChange TotalGoldCoinText;

    public GameObject Using;
    public GameObject BuyBtn;
    public SpriteText PriceText;
    public GameObject Go;
    public GameObject LockIcon;
    public bool IsUnlocked = false;
    public GameObject IconMask;

    public GameObject UpgradeBtn1;
    public GameObject UpgradeBtn2;
    public GameObject UpgradeBtn3;

    public GameObject[] Upgrades;

    public SpriteText[] SkillDesc1;
    public SpriteText[] SkillDesc2;
    public SpriteText[] SkillDesc3;
    public SpriteText[] CarDesc;

    /// <summary>
    /// Number of upgrade rows the panel shows; with 2, Start hides the third row and SetUpgradeDesc
    /// skips its description.
    /// </summary>
    public int UpgradeCount = 3;

    /// <summary>
    /// One coin sprite per upgrade row, index 0 to 2; its animation marks the currency, and SetStar
    /// hides it once that row is at its maximum.
    /// </summary>
    public PackedSprite[] Coins;

    public GameObject InfoPage;
    public GameObject InfoIcon;

    private bool isShowingInfoPage = false;

    /// <summary>
    /// Order matters: SetUpgradeDesc loads table defaults first, so the saved counts read after it
    /// take priority.
    /// </summary>
    void Start()
    {
        // During the store guide the current car is forced to Car7, which affects the
        // parent-hiding check below.
        if (GlobalGameData.IsStoreInGuide)
        {
            GlobalGameData.CurrentCarType = CarType.Car7;
        }

        if (UpgradeCount == 2)
        {
            // Scaling to zero hides the third upgrade row but leaves its object active.
            Upgrades[2].transform.localScale = new Vector3(0, 0, 0);
        }

        SetUpgradeDesc();

        BuyBtn.transform.localPosition = new Vector3(BuyBtn.transform.localPosition.x, BuyBtn.transform.localPosition.y, 1);
        // The car name is the prefix for every PlayerPrefs key this panel reads and writes.
        UpgradeCarName = GlobalGameData.GetCarName(UpgradeCarType);
        TotalCoinText = GameObject.Find("TotalCoinText").GetComponent<CoinTextChange>();
        TotalGoldCoinText = GameObject.Find("TotalGoldCoinText").GetComponent<CoinTextChange>();

        // The HasKey guard keeps the table's starting count when nothing is saved, so the default
        // of 1 passed to GetInt is never used here.
        if (PlayerPrefs.HasKey(UpgradeCarName + "_Upgrade1"))
        {
            Upgrade1StarCount = PlayerPrefs.GetInt(UpgradeCarName + "_Upgrade1", 1);
        }

        if (PlayerPrefs.HasKey(UpgradeCarName + "_Upgrade2"))
        {
            Upgrade2StarCount = PlayerPrefs.GetInt(UpgradeCarName + "_Upgrade2", 1);
        }

        if (PlayerPrefs.HasKey(UpgradeCarName + "_Upgrade3"))
        {
            Upgrade3StarCount = PlayerPrefs.GetInt(UpgradeCarName + "_Upgrade3", 1);
        }

        // SetStar runs 0.2 seconds later and draws the counts loaded above.
        Invoke("SetStar", 0.2f);

        if (UpgradeCarType != GlobalGameData.CurrentCarType)
        {
            // Only the panel for the current car type stays active; every other panel turns off
            // its whole parent hierarchy.
            transform.parent.gameObject.SetActiveRecursively(false);
        }

        // The info icon stays hidden once OnClickInfo has saved the car's _Info flag as 1.
        if (PlayerPrefs.GetInt(UpgradeCarName + "_Info", 0) == 1)
        {
            InfoIcon.transform.localScale = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// AllSkills is indexed as [car, row, column]: row 0 is the car description and rows 1 to 3 are
    /// the skills. Columns are 0 text, 1 starting stars, 2 maximum stars, 3 to 7 prices, and 8 the
    /// currency flag (1 means gold).
    /// </summary>
    private void SetUpgradeDesc()
    {
        int i = 0;
        string descText = (string)AllSkillInfo.AllSkills[(int)UpgradeCarType, 1, 0];
        int currentIndex = 0;

        // When a skill's maximum star count is 0, its text is cut at the longer width.
        int cutCharacterCount = AllSkillInfo.CutCharacterCount;
        if ((int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 1, 2] == 0)
        {
            cutCharacterCount = AllSkillInfo.CutCharacterCountLong;
        }

        // Splits the text into at most three labels. With a cut of 10 and a length of 25, len/cut
        // is 2, so the lines get 10, 10 and the last 5 characters. A length of 35 still gives
        // three lines, and the third gets all 15 remaining characters. A length of 8 gives one
        // line of 8. A length of exactly 10 gives a full first line and an empty second one.
        for (i = 0; i <= Mathf.Min(2,descText.Length / cutCharacterCount); i++)
        {
            int tempCount = 0;

            if (i == 2)
            {
                // The third line takes everything left instead of one cut's worth, so longer text
                // isn't dropped.
                tempCount = descText.Length - currentIndex;
            }
            else
            {
                tempCount = Mathf.Min(cutCharacterCount, descText.Length - currentIndex);
            }

            SkillDesc1[i].Text = descText.Substring(currentIndex, tempCount);
            currentIndex += cutCharacterCount;
        }

        currentIndex = 0;
        cutCharacterCount = AllSkillInfo.CutCharacterCount;
        if ((int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 2, 2] == 0)
        {
            cutCharacterCount = AllSkillInfo.CutCharacterCountLong;
        }
        descText = (string)AllSkillInfo.AllSkills[(int)UpgradeCarType, 2, 0];

        for (i = 0; i <= Mathf.Min(2,descText.Length / cutCharacterCount); i++)
        {
            int tempCount = 0;

            if (i == 2)
            {
                tempCount = descText.Length - currentIndex;
            }
            else
            {
                tempCount = Mathf.Min(cutCharacterCount, descText.Length - currentIndex);
            }

            SkillDesc2[i].Text = descText.Substring(currentIndex, tempCount);
            currentIndex += cutCharacterCount;
        }

        if (UpgradeCount == 3)
        {
            currentIndex = 0;
            cutCharacterCount = AllSkillInfo.CutCharacterCount;
            if ((int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 3, 2] == 0)
            {
                cutCharacterCount = AllSkillInfo.CutCharacterCountLong;
            }
            descText = (string)AllSkillInfo.AllSkills[(int)UpgradeCarType, 3, 0];

            for (i = 0; i <= Mathf.Min(2,descText.Length / cutCharacterCount); i++)
            {
                int tempCount = 0;

                if (i == 2)
                {
                    tempCount = descText.Length - currentIndex;
                }
                else
                {
                    tempCount = Mathf.Min(cutCharacterCount, descText.Length - currentIndex);
                }

                SkillDesc3[i].Text = descText.Substring(currentIndex, tempCount);
                currentIndex += cutCharacterCount;
            }
        }

        descText = (string)AllSkillInfo.AllSkills[(int)UpgradeCarType, 0, 0];

        int titleCutCharacterCount = AllSkillInfo.TitleCutCharacterCount;

        // Splits the car description across CarDesc by the title width t. With t = 12, a length of
        // 30 gives 12, 12 and 6. A length up to 24, or any length when CarDesc has two or fewer
        // labels, gives two lines, and the second takes the whole remainder.
        if (descText.Length <= titleCutCharacterCount)
        {
            CarDesc[0].Text = descText;
        }
        else if (descText.Length <= titleCutCharacterCount * 2 || CarDesc.Length <= 2)
        {
            CarDesc[0].Text = descText.Substring(0, titleCutCharacterCount);
            CarDesc[1].Text = descText.Substring(titleCutCharacterCount, descText.Length - titleCutCharacterCount);
        }
        else
        {
            CarDesc[0].Text = descText.Substring(0, titleCutCharacterCount);
            CarDesc[1].Text = descText.Substring(titleCutCharacterCount, titleCutCharacterCount);
            CarDesc[2].Text = descText.Substring(titleCutCharacterCount * 2, descText.Length - titleCutCharacterCount * 2);
        }

        // Starting counts and maxima come from the table; Start then overrides the counts with
        // saved values.
        Upgrade1StarCount = (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 1, 1];
        Upgrade1StarMax = (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 1, 2];

        Upgrade2StarCount = (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 2, 1];
        Upgrade2StarMax = (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 2, 2];
             
        Upgrade3StarCount = (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 3, 1];
        Upgrade3StarMax = (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 3, 2];

        // Copies the five prices in columns 3 to 7 for all three rows, including the third row
        // when UpgradeCount is 2.
        for (i = 0; i <= 4; i++)
        {
            Upgrade1Price[i] = (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 1, 3 + i];
            Upgrade2Price[i] = (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 2, 3 + i];
            Upgrade3Price[i] = (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 3, 3 + i];
        }

        // A currency flag of 1 plays coin animation 1, the same animation CoinIcon uses for gold.
        if ((int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 1, 8] == 1)
        {
            Coins[0].PlayAnim(1);
        }
        else
        {
            Coins[0].PlayAnim(0);
        }

        if ((int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 2, 8] == 1)
        {
            Coins[1].PlayAnim(1);
        }
        else
        {
            Coins[1].PlayAnim(0);
        }

        if ((int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 3, 8] == 1)
        {
            Coins[2].PlayAnim(1);
        }
        else
        {
            Coins[2].PlayAnim(0);
        }
    }

    /// <summary>
    /// In Unity, OnEnable runs each time the panel is activated, and the first time before Start.
    /// SetStar is delayed 0.1 seconds here.
    /// </summary>
    void OnEnable()
    {
        Invoke("SetStar", 0.1f);

        // Restores the saved car in use, defaulting to Car7; if that car isn't marked unlocked, it
        // falls back to Car7.
        GlobalGameData.CurrentCarType = (CarType)PlayerPrefs.GetInt("UsingCar", (int)CarType.Car7);

        if (PlayerPrefs.GetInt(GlobalGameData.GetCarName(GlobalGameData.CurrentCarType) + "_Unlocked", 0) != 1)
        {
            PlayerPrefs.SetInt("UsingCar", 0);
            GlobalGameData.CurrentCarType = CarType.Car7;
        }

        if (UpgradeCarType == GlobalGameData.CurrentCarType)
        {
            // A z of -0.31 brings the Using marker in front for the car in use; a z of 1 pushes it
            // back for the others.
            Using.transform.localPosition = new Vector3(Using.transform.localPosition.x, Using.transform.localPosition.y, -0.31f);
        }
        else
        {
            Using.transform.localPosition = new Vector3(Using.transform.localPosition.x, Using.transform.localPosition.y, 1);
        }

        // Car7 always counts as unlocked; every other car needs its _Unlocked key set to 1.
        if (PlayerPrefs.GetInt(UpgradeCarName + "_Unlocked", 0) == 0 && UpgradeCarType != CarType.Car7)
        {
            IsUnlocked = false;
        }
        else
        {
            IsUnlocked = true;
        }

        if (IsUnlocked)
        {
            // Locked cars hide their three upgrade buttons by scaling them to zero; unlocked cars
            // show them at 0.8. The third button may be absent.
            UpgradeBtn1.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            UpgradeBtn2.transform.localScale = new Vector3(0.8f, 0.8f, 1);

            if (UpgradeBtn3 != null)
            {
                UpgradeBtn3.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
        }
        else
        {
            UpgradeBtn1.transform.localScale = new Vector3(0, 0, 0);
            UpgradeBtn2.transform.localScale = new Vector3(0, 0, 0);

            if (UpgradeBtn3 != null)
            {
                UpgradeBtn3.transform.localScale = new Vector3(0, 0, 0);
            }
        }

        // The lock, price and try display below is skipped on the very first enable.
        if (isFirstTimeEnable)
        {
            isFirstTimeEnable = false;
        }
        else
        {
            int tryTimes = 0;

            // Only End and Fly have try counts, each defaulting to 2. A car with tries left is
            // shown as unlocked even without its _Unlocked key.
            if (UpgradeCarType == CarType.End && PlayerPrefs.GetInt("CarEndTryTime", 2) > 0)
            {
                tryTimes = PlayerPrefs.GetInt("CarEndTryTime", 2);
            }
            else if(UpgradeCarType == CarType.Fly && PlayerPrefs.GetInt("CarFlyTryTime", 2) > 0)
            {
                tryTimes = PlayerPrefs.GetInt("CarFlyTryTime", 2);
            }

            // Locked state: shows the unlock price and lock icon, hides Go and Try, and places the
            // coin icon for gold or coins.
            if (tryTimes == 0 && PlayerPrefs.GetInt(UpgradeCarName + "_Unlocked", 0) == 0 && UpgradeCarType != CarType.Car7)
            {
                IsUnlocked = false;
                PriceText.Text = UnlockPrice.ToString();
                PriceText.renderer.enabled = true;

                // PriceText's child renderers are toggled together with its own renderer.
                for (int i = 0; i < PriceText.transform.childCount; i++)
                {
                    PriceText.transform.GetChild(i).renderer.enabled = true;
                }
                LockIcon.renderer.enabled = true;
                Go.renderer.enabled = false;
                Try.renderer.enabled = false;

                if (IsGold)
                {
                    CoinIcon.PlayAnim(1);
                    CoinIcon.transform.localScale = new Vector3(0.75f, 0.65f, 1.5f);
                    CoinIcon.transform.localPosition = new Vector3(-13.2f, -2, -0.1f);
                }
                else
                {
                    CoinIcon.PlayAnim(0);
                    CoinIcon.transform.localScale = new Vector3(0.55f, 0.50f, 1);
                    CoinIcon.transform.localPosition = new Vector3(-15.2f, -2, -0.1f);
                }
            }
            else
            {
                IsUnlocked = true;
                PriceText.renderer.enabled = false;

                for (int i = 0; i < PriceText.transform.childCount; i++)
                {
                    PriceText.transform.GetChild(i).renderer.enabled = false;
                }
                LockIcon.renderer.enabled = false;

                // With tries left, the Try badge replaces Go. A count of 2 or more plays animation
                // 1 and a count of 1 plays animation 0; for example, CarEndTryTime = 1 shows
                // animation 0.
                if (tryTimes > 0)
                {
                    if (tryTimes >= 2)
                    {
                        Try.DoAnim(1);
                    }
                    else
                    {
                        Try.DoAnim(0);
                    }

                    Try.renderer.enabled = true;
                    Go.renderer.enabled = false;
                }
                else
                {
                    Try.renderer.enabled = false;
                    Go.renderer.enabled = true;
                }
            }

        }
        
    }

    
    /// <summary>
    /// 设置UI按钮上面的星星效果和下方的价格文本
    /// </summary>
    private void SetStar()
    {
        int i = 0;
        
        // Star i is hidden at or beyond the maximum, plays animation 0 below the count, and plays
        // animation 1 otherwise. For example, count 2 with maximum 3 gives stars 0 and 1 animation
        // 0, star 2 animation 1, and hides any further stars.
        for (i = 0; i < Upgrade1Stars.UpgradeStars.Length; i++)
        {
            if (i >= Upgrade1StarMax)
            {
                Upgrade1Stars.UpgradeStars[i].gameObject.SetActiveRecursively(false);
            }
            else if (i < Upgrade1StarCount)
            {
                Upgrade1Stars.UpgradeStars[i].PlayAnim(0);
            }
            else
            {
                Upgrade1Stars.UpgradeStars[i].PlayAnim(1);
            }

            // The button state doesn't depend on i, so each pass through the loop writes the same
            // result. At the maximum (count above 0), the buy background plays animation 1, moves
            // to x = 0, loses its price text, and the row's coin is hidden.
            if (Upgrade1StarCount == Upgrade1StarMax && Upgrade1StarCount > 0)
            {
                Upgrade1Btn.UpgradeBuyBG.PlayAnim(1);
                Upgrade1Btn.UpgradeBuyBG.transform.localPosition = new Vector3(0, Upgrade1Btn.UpgradeBuyBG.transform.localPosition.y, Upgrade1Btn.UpgradeBuyBG.transform.localPosition.z);
                Upgrade1Btn.UpgradeBuyText.Text = string.Empty;
                Coins[0].gameObject.SetActiveRecursively(false);
            }
            else if (Upgrade1StarMax > 0)
            {
                // With no stars bought the background plays animation 2, otherwise animation 0.
                if (Upgrade1StarCount == 0)
                {
                    Upgrade1Btn.UpgradeBuyBG.PlayAnim(2);
                }
                else
                {
                    Upgrade1Btn.UpgradeBuyBG.PlayAnim(0);
                }
                // The price index equals the current count, which is below the maximum in this
                // branch.
                Upgrade1Btn.UpgradeBuyText.Text = Upgrade1Price[Upgrade1StarCount].ToString();
                
            }
            else
            {
                // A row whose maximum is 0 has its upgrade button deactivated entirely.
                Upgrade1Btn.gameObject.SetActiveRecursively(false);
            }
        }


        for (i = 0; i < Upgrade2Stars.UpgradeStars.Length; i++)
        {
            if (i >= Upgrade2StarMax)
            {
                Upgrade2Stars.UpgradeStars[i].gameObject.SetActiveRecursively(false);
            }
            else if (i < Upgrade2StarCount)
            {
                Upgrade2Stars.UpgradeStars[i].PlayAnim(0);
            }
            else
            {
                Upgrade2Stars.UpgradeStars[i].PlayAnim(1);
            }

            if (Upgrade2StarCount == Upgrade2StarMax && Upgrade2StarCount > 0)
            {
                Upgrade2Btn.UpgradeBuyBG.PlayAnim(1);
                Upgrade2Btn.UpgradeBuyBG.transform.localPosition = new Vector3(0, Upgrade2Btn.UpgradeBuyBG.transform.localPosition.y, Upgrade2Btn.UpgradeBuyBG.transform.localPosition.z);
                Upgrade2Btn.UpgradeBuyText.Text = string.Empty;
                Coins[1].gameObject.SetActiveRecursively(false);
            }
            else if (Upgrade2StarMax > 0)
            {
                if (Upgrade2StarCount == 0)
                {
                    Upgrade2Btn.UpgradeBuyBG.PlayAnim(2);
                }
                else
                {
                    Upgrade2Btn.UpgradeBuyBG.PlayAnim(0);
                }
                Upgrade2Btn.UpgradeBuyText.Text = Upgrade2Price[Upgrade2StarCount].ToString();
               
            }
            else
            {
                Upgrade2Btn.gameObject.SetActiveRecursively(false);
            }
        }

        // The third row is drawn only when its upgrade button object is assigned.
        if (UpgradeBtn3 != null)
        {
            for (i = 0; i < Upgrade3Stars.UpgradeStars.Length; i++)
            {
                if (i >= Upgrade3StarMax)
                {
                    Upgrade3Stars.UpgradeStars[i].gameObject.SetActiveRecursively(false);
                }
                else if (i < Upgrade3StarCount)
                {
                    Upgrade3Stars.UpgradeStars[i].PlayAnim(0);
                }
                else
                {
                    Upgrade3Stars.UpgradeStars[i].PlayAnim(1);
                }

                if (Upgrade3StarCount == Upgrade3StarMax && Upgrade3StarCount > 0)
                {
                    Upgrade3Btn.UpgradeBuyBG.PlayAnim(1);
                    Upgrade3Btn.UpgradeBuyBG.transform.localPosition = new Vector3(0, Upgrade3Btn.UpgradeBuyBG.transform.localPosition.y, Upgrade3Btn.UpgradeBuyBG.transform.localPosition.z);
                    Upgrade3Btn.UpgradeBuyText.Text = string.Empty;
                    Coins[2].gameObject.SetActiveRecursively(false);
                }
                else if (Upgrade3StarMax > 0)
                {
                    if (Upgrade3StarCount == 0)
                    {
                        Upgrade3Btn.UpgradeBuyBG.PlayAnim(2);
                    }
                    else
                    {
                        Upgrade3Btn.UpgradeBuyBG.PlayAnim(0);
                    }
                    Upgrade3Btn.UpgradeBuyText.Text = Upgrade3Price[Upgrade3StarCount].ToString();
                }
                else
                {
                    Upgrade3Btn.gameObject.SetActiveRecursively(false);
                }
            }
        }

    }

    void Update()
    {
        // While the info page is shown, any left-button press fades its alpha to 0 over 0.5
        // seconds; iTween then calls OnInfoPageHide on this object by name.
        if (isShowingInfoPage && Input.GetMouseButtonDown(0))
        {
            iTween.ColorTo(InfoPage, iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "OnInfoPageHide", "oncompletetarget", this.gameObject));
        }
    }

    /// <summary>
    /// Clears the flags set by OnClickInfo, so the store actions work again, then deactivates the
    /// page.
    /// </summary>
    private void OnInfoPageHide()
    {
        isShowingInfoPage = false;
        GlobalGameData.StorePageBlockUI = false;
        InfoPage.SetActiveRecursively(false);
    }

    /// <summary>
    /// Besides returning the result, a shortfall shakes the coin counter as feedback; the gold
    /// check below does the same for gold.
    /// </summary>
    private bool CheckIsMoneyEnough(int needMoney)
    {
        if (GlobalGameData.TotalCoin >= needMoney)
        {
            return true;
        }
        else
        {
            TotalCoinText.ShakeCoinText();
            return false;
        }
    }

    private bool CheciIsGoldEnough(int needMoney)
    {
        if (GlobalGameData.TotalGoldCoin >= needMoney)
        {
            return true;
        }
        else
        {
            TotalGoldCoinText.ShakeCoinText();
            return false;
        }
    }

    /// <summary>
    /// 点击成功后执行升级操作
    /// </summary>
    private void DoUpgrade1()
    {
        if (GlobalGameData.StorePageBlockUI == true)
        {
            return;
        }

        if (IsUnlocked && Upgrade1StarCount + 1 <= Upgrade1StarMax)
        {
            if ((int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 1, 8] == 1)
            {
                if (!CheciIsGoldEnough(Upgrade1Price[Upgrade1StarCount]))
                {
                    // On a shortfall the check has already shaken the counter, so the count and
                    // save are left untouched.
                    return;
                }
                GlobalGameData.TotalGoldCoin -= Upgrade1Price[Upgrade1StarCount];
                PlayerPrefs.SetInt("TotalGoldCoin", GlobalGameData.TotalGoldCoin);
                TotalGoldCoinText.SetUpCount(GlobalGameData.TotalGoldCoin + Upgrade1Price[Upgrade1StarCount], GlobalGameData.TotalGoldCoin);
            }
            else
            {
                if (!CheckIsMoneyEnough(Upgrade1Price[Upgrade1StarCount]))
                {
                    return;
                }
                GlobalGameData.TotalCoin -= Upgrade1Price[Upgrade1StarCount];
                PlayerPrefs.SetInt("TotalCoin", GlobalGameData.TotalCoin);
                TotalCoinText.SetUpCount(GlobalGameData.TotalCoin + Upgrade1Price[Upgrade1StarCount], GlobalGameData.TotalCoin);
            }

            // The new count is saved under the car's _Upgrade1 key, which Start reads back on the
            // next load.
            Upgrade1StarCount++;
            PlayerPrefs.SetInt(UpgradeCarName + "_Upgrade1", Upgrade1StarCount);
            SetStar();
        }

    }

    /// <summary>
    /// Same flow as DoUpgrade1 for row 2, using Upgrade2Price, the _Upgrade2 key and the currency
    /// flag in row 2.
    /// </summary>
    private void DoUpgrade2()
    {
        if (GlobalGameData.StorePageBlockUI == true)
        {
            return;
        }

        if (IsUnlocked && Upgrade2StarCount + 1 <= Upgrade2StarMax)
        {
            if ((int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 2, 8] == 1)
            {
                if (!CheciIsGoldEnough(Upgrade2Price[Upgrade2StarCount]))
                {
                    return;
                }
                GlobalGameData.TotalGoldCoin -= Upgrade2Price[Upgrade2StarCount];
                PlayerPrefs.SetInt("TotalGoldCoin", GlobalGameData.TotalGoldCoin);
                TotalGoldCoinText.SetUpCount(GlobalGameData.TotalGoldCoin + Upgrade2Price[Upgrade2StarCount], GlobalGameData.TotalGoldCoin);
            }
            else
            {
                if (!CheckIsMoneyEnough(Upgrade2Price[Upgrade2StarCount]))
                {
                    return;
                }
                GlobalGameData.TotalCoin -= Upgrade2Price[Upgrade2StarCount];
                PlayerPrefs.SetInt("TotalCoin", GlobalGameData.TotalCoin);
                TotalCoinText.SetUpCount(GlobalGameData.TotalCoin + Upgrade2Price[Upgrade2StarCount], GlobalGameData.TotalCoin);
            }
            
            Upgrade2StarCount++;
            PlayerPrefs.SetInt(UpgradeCarName + "_Upgrade2", Upgrade2StarCount);
            SetStar();
        }

    }

    /// <summary>
    /// Same flow as DoUpgrade1 for row 3, using Upgrade3Price, the _Upgrade3 key and the currency
    /// flag in row 3.
    /// </summary>
    private void DoUpgrade3()
    {
        if (GlobalGameData.StorePageBlockUI == true)
        {
            return;
        }

        if (IsUnlocked && Upgrade3StarCount + 1 <= Upgrade3StarMax)
        {
            if ((int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 3, 8] == 1)
            {
                if (!CheciIsGoldEnough(Upgrade3Price[Upgrade3StarCount]))
                {
                    return;
                }
                GlobalGameData.TotalGoldCoin -= Upgrade3Price[Upgrade3StarCount];
                PlayerPrefs.SetInt("TotalGoldCoin", GlobalGameData.TotalGoldCoin);
                TotalGoldCoinText.SetUpCount(GlobalGameData.TotalGoldCoin + Upgrade3Price[Upgrade3StarCount], GlobalGameData.TotalGoldCoin);
            }
            else
            {
                if (!CheckIsMoneyEnough(Upgrade3Price[Upgrade3StarCount]))
                {
                    return;
                }
                GlobalGameData.TotalCoin -= Upgrade3Price[Upgrade3StarCount];
                PlayerPrefs.SetInt("TotalCoin", GlobalGameData.TotalCoin);
                TotalCoinText.SetUpCount(GlobalGameData.TotalCoin + Upgrade3Price[Upgrade3StarCount], GlobalGameData.TotalCoin);
            }

            Upgrade3StarCount++;
            PlayerPrefs.SetInt(UpgradeCarName + "_Upgrade3", Upgrade3StarCount);
            SetStar();
        }

    }

    /// <summary>
    /// Writes each row's starting count from column 1 back to PlayerPrefs, reloads the counts from
    /// there, clears _Unlocked and redraws the stars. IsUnlocked and the lock display change only
    /// on the next OnEnable.
    /// </summary>
    private void DoReset()
    {
        if (GlobalGameData.StorePageBlockUI == true)
        {
            return;
        }

        PlayerPrefs.SetInt(UpgradeCarName + "_Upgrade1", (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 1, 1]);
        PlayerPrefs.SetInt(UpgradeCarName + "_Upgrade2", (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 2, 1]);
        PlayerPrefs.SetInt(UpgradeCarName + "_Upgrade3", (int)AllSkillInfo.AllSkills[(int)UpgradeCarType, 3, 1]);

        Upgrade1StarCount = PlayerPrefs.GetInt(UpgradeCarName + "_Upgrade1", 1);
        Upgrade2StarCount = PlayerPrefs.GetInt(UpgradeCarName + "_Upgrade2", 1);
        Upgrade3StarCount = PlayerPrefs.GetInt(UpgradeCarName + "_Upgrade3", 1);
        PlayerPrefs.SetInt(UpgradeCarName + "_Unlocked", 0);
        SetStar();
    }

    /// <summary>
    /// Selects only an already unlocked car, so this path never spends money.
    /// </summary>
    public void DoSelectCarOnly()
    {
        if (IsUnlocked == false)
        {
            return;
        }
        DoSelectCar();
    }

    /// <summary>
    /// During the store guide, selecting PiLi skips the UI block check.
    /// </summary>
    public void DoSelectCar()
    {
        if (GlobalGameData.IsStoreInGuide && UpgradeCarType == CarType.PiLi)
        {
        }
        else if (GlobalGameData.StorePageBlockUI == true)
        {
            return;
        }

        // Re-selecting the car already in use does nothing: no sound or animation plays.
        if (GlobalGameData.CurrentCarType == UpgradeCarType)
        {
            return;
        }

        // A locked car is bought first, in the currency IsGold chooses. If the check fails, the
        // method returns before anything is selected.
        if (IsUnlocked == false)
        {
            if ((IsGold && CheciIsGoldEnough(UnlockPrice)) || (IsGold == false && CheckIsMoneyEnough(UnlockPrice)))
            {
                if (IsGold == false)
                {
                    GlobalGameData.TotalCoin -= UnlockPrice;
                    PlayerPrefs.SetInt("TotalCoin", GlobalGameData.TotalCoin);
                    TotalCoinText.SetUpCount(GlobalGameData.TotalCoin + UnlockPrice, GlobalGameData.TotalCoin);
                }
                else
                {
                    GlobalGameData.TotalGoldCoin -= UnlockPrice;
                    PlayerPrefs.SetInt("TotalGoldCoin", GlobalGameData.TotalGoldCoin);
                    TotalGoldCoinText.SetUpCount(GlobalGameData.TotalGoldCoin + UnlockPrice, GlobalGameData.TotalGoldCoin);
                }
                // After payment, the purchase is reported, the price and lock are hidden, Go is
                // shown, _Unlocked is saved and the upgrade buttons return to 0.8 scale.
                DataAnalysis.BuyCar(UpgradeCarType.ToString());
                IsUnlocked = true;
                PriceText.renderer.enabled = false;

                for (int i = 0; i < PriceText.transform.childCount; i++)
                {
                    PriceText.transform.GetChild(i).renderer.enabled = false;
                }
                LockIcon.renderer.enabled = false;
                Go.renderer.enabled = true;
                PlayerPrefs.SetInt(UpgradeCarName + "_Unlocked", 1);

                UpgradeBtn1.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                UpgradeBtn2.transform.localScale = new Vector3(0.8f, 0.8f, 1);

                if (UpgradeBtn3 != null)
                {
                    UpgradeBtn3.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                }
            }
            else
            {
                return;
            }
        }

        // The icon mask is shown at full alpha and fades out over 1 second; OnMaskHidden then
        // turns its renderer off.
        IconMask.renderer.enabled = true;
        iTween.ColorFrom(IconMask, iTween.Hash("a", 1));
        iTween.ColorTo(IconMask, iTween.Hash("a", 0, "time", 1, "oncomplete", "OnMaskHidden", "oncompletetarget", this.gameObject));

        // The car becomes current and its Using marker is brought to z -0.31, then scales from 1.5
        // down to 0.7 with an ease-out-back.
        GlobalGameData.CurrentCarType = this.UpgradeCarType;
        Using.transform.localPosition = new Vector3(Using.transform.localPosition.x, Using.transform.localPosition.y, -0.31f);
        iTween.ScaleFrom(Using.gameObject, iTween.Hash("x", 1.5f, "y", 1.5f));
        iTween.ScaleTo(Using.gameObject,  iTween.Hash("x", 0.7f, "y", 0.7f, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));

        // Saves the car in use so OnEnable can restore it, then plays the click sound.
        PlayerPrefs.SetInt("UsingCar", (int)UpgradeCarType);

        AudioManager.Instance.PlaySound("ButtonClickCar");
    }

    /// <summary>
    /// Called by name as iTween's oncomplete target after the mask fade in DoSelectCar.
    /// </summary>
    public void OnMaskHidden()
    {
        IconMask.renderer.enabled = false;
    }

    /// <summary>
    /// Try badge shown by OnEnable in place of Go while an End or Fly car has try counts left.
    /// </summary>
    public PackedSprite Try;
    public void OnClickInfo()
    {
        // Opens the info page only once until OnInfoPageHide clears the flag, fading and scaling
        // it in over 0.5 seconds.
        if (isShowingInfoPage == false)
        {
            isShowingInfoPage = true;

            InfoPage.SetActiveRecursively(true);
            iTween.ColorFrom(InfoPage, iTween.Hash("a", 0));
            iTween.ColorTo(InfoPage, iTween.Hash("a", 1, "time", 0.5f));
            iTween.ScaleFrom(InfoPage, iTween.Hash("x", 0, "y", 0, "time", 0.5f));
            iTween.ScaleTo(InfoPage, iTween.Hash("x", 1, "y", 1, "time", 0.5f));

            // Setting the block makes the upgrade, reset and select actions return early until the
            // page is hidden.
            GlobalGameData.StorePageBlockUI = true;

            InfoIcon.transform.localScale = new Vector3(0, 0, 0);

            // Saving _Info as 1 keeps the info icon hidden in later sessions, as Start checks this
            // key.
            PlayerPrefs.SetInt(UpgradeCarName + "_Info", 1);
        }

    }

    /// <summary>
    /// True until the first OnEnable, which then skips the lock and try display.
    /// </summary>
    private bool isFirstTimeEnable = true;
}
