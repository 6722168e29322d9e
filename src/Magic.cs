/*
 * Keeps the player's magic count and a daily quota of rewarded video ads, saves both in
 * PlayerPrefs, and drives the magic store UI around them. Start publishes the component through
 * the static magic field, loads saved state, wires the RewardVideoAD callbacks and schedules a
 * delayed first ad load. The reward callback adds one magic and spends one view, and the later
 * close callback opens the reward panel; sign-in grants two magic once per calendar day. The
 * stored count changes at once, while the on-screen number moves one step per flying icon and is
 * then resynced.
 */
using System;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxriTra;

public class Magic : MonoBehaviour {
    public GameObject magicLoadMaskPanel;
    public GameObject loadingPanel;
    public GameObject getButton;
    public GameObject unavailableButton;
    public GameObject adButton;
    public GameObject unavailableAdButton;
    public GameObject magicImage;
    public GameObject magicImagePos;
    public GameObject signInButtonPos;
    public GameObject loadAdVideoButtonPos;
    public GameObject canvas;
    public GameObject videoButton;
    public GameObject videoLoadingImage;
    public GameObject animMagic;
    public Image magicNumTextImage;
    public Sprite[] magicNumTextSpriteList;
    public Text canLookAdTimeText;
    public Text magicNumText;
    /// <summary>
    /// Every method here that changes this count also saves it under "magic_num"; the label may lag
    /// behind it while add animations run.
    /// </summary>
    [HideInInspector]public int magicNum;
    /// <summary>
    /// Stops a second ad load from starting; it is set before each LoadVideoAD call and cleared by
    /// the loaded and failed callbacks.
    /// </summary>
    public bool isVideoAdLoading = false;
    /// <summary>
    /// Records that a loaded ad should surface the floating video button, so
    /// SwitchBgAndShowFlotingVideoButton can still show it if called later while the button is
    /// hidden.
    /// </summary>
    public bool shouldShowFloatingVideoButton = false;

    [Header("Panel")]
    public GameObject magicStorePanel;
    public GameObject getMagicPanel;
    public GameObject videoAdIconAndTextPanel;
    private const int MAGIC_MAX_NUM = 99999;
    private const float ANIMATION_DURATION = 0.2f;

    /// <summary>
    /// Day supplied by MagicStoreInit; SignIn compares against it, so the store must be initialised
    /// before sign-in is used.
    /// </summary>
    private DateTime today;
    private int lastdate;
    /// <summary>
    /// Backing copies for LastDate and CanLookADTime; the properties reread PlayerPrefs on every
    /// get, so these only hold the last value seen.
    /// </summary>
    private int canLookADTime;
    private bool isAdRewarded = false;
    private float loadRotateTime;
    public static Magic magic;

    void Start() {
        magic = this;
        Init();
        // Loaded: clear the loading flag, swap the spinner back to the ad icon, surface the
        // floating button and enable the store's ad button.
        RewardVideoAD.OnADLoaded = () => {
            isVideoAdLoading = false;
            SwitchVideoLoadImage(false);
            OpenVideoButtonAndHighLight();
            ShowAdVideoButton();
        };

        // A failed load still re-enables the ad button, so a tap reaches LookAdVideo, which starts
        // a new load.
        RewardVideoAD.OnADFailedToLoad = () => {
            isVideoAdLoading = false;
            SwitchVideoLoadImage(false);
            ShowAdVideoButton();
        };

        // On close, the next ad is preloaded while views remain; the isAdRewarded flag set by
        // OnADRewarded decides whether the reward panel opens, so a close with no reward
        // beforehand opens nothing.
        RewardVideoAD.OnADClosed = () => {
            if (CanLookADTime > 0) {
                isVideoAdLoading = true;
                SwitchVideoLoadImage(true);
                RewardVideoAD.LoadVideoAD(ADControl.MagicRewardADConfig(), gameObject);
            }
            if (isAdRewarded) {
                isAdRewarded = false;
                OpenGetMagicPanel();
            }
        };

        // Grants one magic and spends one view through the CanLookADTime setter; with 1 view left
        // it drops to 0, which disables the ad button, and the close callback then skips
        // preloading.
        RewardVideoAD.OnADRewarded = () => {
            isAdRewarded = true;
            AddMagic(1);
            CanLookADTime--;
            // 统计
            AnalyticsHelper.ReportPDEvent("get_magic", "video", string.Empty);
        };

        StartCoroutine(LoadAdVideo());
    }

    // 初始化魔法
    private void Init() {
        // First run seeds the count at two per daily record, or two when there are none; for
        // example, 3 records give 6.
        if (!PlayerPrefs.HasKey("magic_num")) {
            if (DailyRecord.instance.records.Count != 0) {
                magicNum = DailyRecord.instance.records.Count * 2;
            } else {
                magicNum = 2;
            }
            PlayerPrefs.SetInt("magic_num", magicNum);
        } else {
            magicNum = PlayerPrefs.GetInt("magic_num");
        }
        UpdateMagicNumText();

        DateTime now = System.DateTime.Now;
        // On the same or an earlier day, assigning the property to itself only runs the setter,
        // which refreshes the remaining-views label and the zero-view button state. A later day
        // resets the quota to five.
        if (GetDate(now) <= this.LastDate) {
            CanLookADTime = CanLookADTime;
        }else {
            LastDate = GetDate(now);
            CanLookADTime = 5;
        }
    }

    private void FixedUpdate() {
        // While visible, the spinner turns in 45-degree steps each time at least 0.1 s has built
        // up, about eight steps per full turn.
        if (videoLoadingImage.activeSelf) {
            loadRotateTime += Time.deltaTime;
            if (loadRotateTime >= 0.1f) {
                loadRotateTime = 0;
                videoLoadingImage.transform.Rotate(new Vector3(0, 0, -45));
            }
        }
    }

    private int GetDate(DateTime today) {
        // Packs a date as a YYYYMMDD integer, so a later day always compares greater, across month
        // and year ends too.
        return today.Year * 10000 + today.Month * 100 + today.Day;
    }

    private IEnumerator LoadAdVideo() {
        // Waits 20 s before the first load, then loads only if no load is running, views remain
        // and no ad is already waiting.
        yield return new WaitForSeconds(20);
        if (!isVideoAdLoading && CanLookADTime > 0 && !RewardVideoAD.IsLoaded()) {
            isVideoAdLoading = true;
            SwitchVideoLoadImage(true);
            RewardVideoAD.LoadVideoAD(ADControl.MagicRewardADConfig(), gameObject);
        }
    }

    public void LookAdVideo() {
        AnalyticsHelper.ReportPDEvent("magic_store", "video", string.Empty);
        // With no views left the tap is still reported above but does nothing else.
        if (CanLookADTime <= 0) {
            return;
        }
        // A ready ad is shown; a load in progress only shows a notice; otherwise a new load starts
        // and the same notice is shown, since no ad is available yet.
        if (RewardVideoAD.IsLoaded()) {
            RewardVideoAD.ShowVideoAD();
        } else if (isVideoAdLoading) {
            LevelController.level.SendMessage("ShowTitle", LanguageManager.Instance.Get("magic_videoad_failed_to_load"));
        } else {
            isVideoAdLoading = true;
            SwitchVideoLoadImage(true);
            RewardVideoAD.LoadVideoAD(ADControl.MagicRewardADConfig(), gameObject);
            LevelController.level.SendMessage("ShowTitle", LanguageManager.Instance.Get("magic_videoad_failed_to_load"));
        }
        // The floating button is hidden after any attempt; the loaded callback shows it again.
        CloseVideoButtonAndHighLight();
    }

    // 消耗魔法
    public void UseMagic() {
        magicNum--;
        PlayerPrefs.SetInt("magic_num", magicNum);
        UpdateMagicNumText();

        GameRecord.record.magicConsumedCount++;
        GameRecord.SaveRecord();
        // The app event fires once, on exactly the fifth consumption counted in the saved game
        // record.
        if (GameRecord.record.magicConsumedCount == 5) {
            AppEventsUtil.logEvent("use_magic");
        }
    }

    // 获得魔法
    public void AddMagic(int num) {
        // Clamps at MAGIC_MAX_NUM and saves but leaves the label alone; the add animations move
        // the displayed number. For example, 99998 + 2 stores 99999.
        this.magicNum += num;
        if (magicNum > MAGIC_MAX_NUM) {
            magicNum = MAGIC_MAX_NUM;
        }
        PlayerPrefs.SetInt("magic_num", magicNum);
    }

    public void MagicStoreInit(DateTime td) {
        DailyChallengeInfo.instance.today = td;
        today = td;
        // Resets the daily quota when the supplied day is later than the stored one, as Init does,
        // but with the caller's date.
        if (GetDate(today) > LastDate) {
            LastDate = GetDate(today);
            CanLookADTime = 5;
        }

        // Sign-in is available when it was never done or was last done before today; the stored
        // value uses the same GetDate encoding.
        if (!PlayerPrefs.HasKey("Sign_In_date") || PlayerPrefs.GetInt("Sign_In_date") < GetDate(today)) {
            getButton.SetActive(true);
            unavailableButton.SetActive(false);
        } else {
            getButton.SetActive(false);
            unavailableButton.SetActive(true);
        }

        // 视频广告
        if (CanLookADTime <= 0) {
            CloseAdVideoButton();
            SwitchVideoLoadImage(false);
            return;
        }

        // A full quota of five means no ad was watched today, so the ad button is enabled and the
        // spinner shown if a load is running; with fewer views the button keeps its current state.
        if (CanLookADTime == 5){
            if (isVideoAdLoading) {
                SwitchVideoLoadImage(true);
            }
            ShowAdVideoButton();
        }
        if (!isVideoAdLoading && !RewardVideoAD.IsLoaded()) {
            isVideoAdLoading = true;
            SwitchVideoLoadImage(true);
            RewardVideoAD.LoadVideoAD(ADControl.MagicRewardADConfig(), gameObject);
        }
    }

    public int LastDate {
        // A missing key is written as 0, so the first comparison treats any real day as new and
        // resets the quota.
        get {
            if (!PlayerPrefs.HasKey("last_date")) {
                lastdate = 0;
                PlayerPrefs.SetInt("last_date", lastdate);
            } else {
                lastdate = PlayerPrefs.GetInt("last_date");
            }
            return lastdate;
        }
        
        set {
            lastdate = value;
            PlayerPrefs.SetInt("last_date", lastdate);
        }
    }

    public int CanLookADTime {
        // Defaults to five views, and saves that, when the key is missing.
        get {
            if (!PlayerPrefs.HasKey("Can_Look_AD_time")) {
                canLookADTime = 5;
                PlayerPrefs.SetInt("Can_Look_AD_time", canLookADTime);
            } else {
                canLookADTime = PlayerPrefs.GetInt("Can_Look_AD_time");
            }
            return canLookADTime;
        }
        
        // Negative values clamp to 0 and also disable the ad button and hide the spinner; the
        // label is then rebuilt from the localized format, reading the value back through the
        // getter.
        set {
            canLookADTime = value;
            if (canLookADTime <= 0) {
                canLookADTime = 0;
                CloseAdVideoButton();
                SwitchVideoLoadImage(false);
            }
            PlayerPrefs.SetInt("Can_Look_AD_time", canLookADTime);
            string format = LanguageManager.Instance.Get("magic_left_time");
            canLookAdTimeText.text = string.Format(format, CanLookADTime);
        }
    }

    public void UpdateMagicNumText() {
        if (magicNum >= 0) {
            magicNumText.text = magicNum.ToString();
        }
    }

    public void MagicNumTextAnimation() {
       // Bumps the displayed number by one, not magicNum; it parses the current label, so the
       // label must hold an integer.
       int magicNum = Int32.Parse(magicNumText.text) + 1;
        if (magicNum >= 0) {
            magicNumText.text = magicNum.ToString();
        }
    }

    // 签到
    public void SignIn() {
        AnalyticsHelper.ReportPDEvent("magic_store", "sign_in", string.Empty);
        // Checked again here, and the date is saved before granting, so a repeated tap on the same
        // day grants nothing.
        if (!PlayerPrefs.HasKey("Sign_In_date") || PlayerPrefs.GetInt("Sign_In_date") < GetDate(today)) {
            PlayerPrefs.SetInt("Sign_In_date", GetDate(today));
            AddMagic(2);
            // The stored count rises by 2 at once and the animation brings the label up; for
            // example, from 10 the stored value becomes 12 while the label shows 10, 11, 12 as the
            // icons land.
            StartCoroutine(ShowMagicAddAnimation(signInButtonPos, 2, 0));
            string message = LanguageManager.Instance.Get("magic_reward_received_successfully");
            LevelController.level.SendMessage("ShowTitle", message);
            AnalyticsHelper.ReportPDEvent("get_magic", "sign_in", string.Empty);
            getButton.SetActive(false);
            unavailableButton.SetActive(true);
        }
    }

    // 增加魔法动画
    private IEnumerator ShowMagicAddAnimation(GameObject start, int count, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        // Spawns count icons 0.2 s apart at the start object's position; each fades in over 0.1 s,
        // fades out from 0.5 s to 1 s, and flies to magicImagePos in 1 s.
        for (int i = 0; i < count; i++) {
            GameObject magic = Instantiate(magicImage, canvas.transform);
            magic.transform.localScale = Vector3.one * 0.5f;
            magic.GetComponent<CanvasGroup>().alpha = 0;
            Vector3 targetPos = magicImagePos.transform.localPosition;
            magic.transform.localPosition = start.transform.localPosition;
            magic.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
            magic.GetComponent<CanvasGroup>().DOFade(0, 0.5f).SetDelay(0.5f);
            // Separate X and Y tweens with different eases bend the path into a curve.
            magic.transform.DOLocalMoveX(targetPos.x, 1).SetEase(Ease.OutCubic);
            magic.transform.DOLocalMoveY(targetPos.y, 1).SetEase(Ease.OutSine).OnComplete(() => {
                Destroy(magic);
                MagicNumTextAnimation();
            });
            // The select sound plays 0.8 s after each spawn, just before the icon arrives.
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.8f);
            seq.AppendCallback(() => {
                LevelController.level.SendMessage("PlaySelectAudio");
            });
            yield return new WaitForSeconds(ANIMATION_DURATION);
        }
        // After the last spawn it waits 0.8 s and resyncs the label to magicNum, so the label ends
        // on the stored value whatever the bumps produced.
        yield return new WaitForSeconds(0.8f);
        UpdateMagicNumText();
    }

    // 切换视频加载图
    public void SwitchVideoLoadImage(bool isLoad) {
        // The spinner and the ad icon with its text are never shown together.
        videoLoadingImage.SetActive(isLoad);
        videoAdIconAndTextPanel.SetActive(!isLoad);
    }

    // 跳转至每日挑战
    public void OnGetMagicDailyChallenge() {
        AnalyticsHelper.ReportPDEvent("magic_store", "challenge", string.Empty);
        LevelController.level.SendMessage("HideMagicStorePanel");
        LevelController.level.SendMessage("OpenDailyChallenge");
    }

    private void HideLoad() {
        loadingPanel.SetActive(false);
        magicLoadMaskPanel.SetActive(false);
    }

    private void ShowLoad() {
        loadingPanel.SetActive(true);
        magicLoadMaskPanel.SetActive(true);
    }

    // 切换背景和视频按钮
    private void OpenVideoButtonAndHighLight() {
        shouldShowFloatingVideoButton = true;
        SwitchBgAndShowFlotingVideoButton();
    }

    public void CloseVideoButtonAndHighLight() {
        shouldShowFloatingVideoButton = false;
        if (videoButton.activeSelf) {
            videoButton.SetActive(false);
        }
    }

    public void SwitchBgAndShowFlotingVideoButton() { 
        // Shows and announces the floating button only while it is hidden and a loaded ad has set
        // the flag.
        if (shouldShowFloatingVideoButton && !videoButton.activeSelf) {
            videoButton.SetActive(true);
            LevelController.level.SendMessage("ShowFloatingVideoButton");
        }
    }

    // 开关广告按钮
    public void ShowAdVideoButton() {
        adButton.SetActive(true);
        unavailableAdButton.SetActive(false);
    }

    public void CloseAdVideoButton() {
        adButton.SetActive(false);
        unavailableAdButton.SetActive(true);
    }

    // 恢复广告加载
    public void ResumeVideoLoad() {
        // Restarts loading only when views remain, nothing is loading and no ad is ready, the same
        // guard as the delayed first load.
        if (CanLookADTime <= 0 || isVideoAdLoading || RewardVideoAD.IsLoaded()) {
            return;
        }
        isVideoAdLoading = true;
        SwitchVideoLoadImage(true);
        RewardVideoAD.LoadVideoAD(ADControl.MagicRewardADConfig(), gameObject);
    }

    // 打开/关闭获取魔法面板
    public void OpenGetMagicPanel() {
        if (magicStorePanel.activeSelf) {
            LevelController.level.SendMessage("HideMagicStorePanel");
        }
        // The sprite index is the remaining views plus one; after a reward takes the count from 5
        // to 4, this picks index 5.
        UpdateMagicNumTextImage(CanLookADTime + 1);
        LevelController.level.SendMessage("SetIsShowingDialog", true);
        // Starts tiny and transparent, then fades the backdrop to 0.6 in 0.2 s and pops to 1.1 in
        // 0.1 s before settling to 1 in 0.2 s.
        getMagicPanel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        getMagicPanel.GetComponent<Image>().DOFade(0f, 0);
        getMagicPanel.SetActive(true);
        getMagicPanel.GetComponent<Image>().DOFade(0.6f, ANIMATION_DURATION);
        getMagicPanel.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).OnComplete(() => {
            getMagicPanel.transform.DOScale(new Vector3(1f, 1f, 1f), ANIMATION_DURATION);
        });
    }

    public void CloseGetMagicPanel() {
        LevelController.level.SendMessage("SetIsShowingDialog", false);
        GameObject magic = Instantiate(animMagic);
        // The effect prefab must have a child with this exact name that holds a ParticleSystem.
        ParticleSystem ps = magic.transform.Find("Particle AbsorptionStar System").GetComponent<ParticleSystem>();
        // The target UI element's position is converted from screen to world space so the sprite
        // effect can fly to it.
        Vector3 targetPos = Camera.main.ScreenToWorldPoint(magicImagePos.transform.position);
        magic.transform.DOScale(Vector3.one, 1);
        magic.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).SetDelay(0.5f);
        magic.transform.DOLocalMoveX(targetPos.x, 1).SetEase(Ease.OutCubic);
        // On arrival the label is bumped by one and then resynced to magicNum.
        magic.transform.DOLocalMoveY(targetPos.y, 1).SetEase(Ease.OutSine).OnComplete(() => {
            Destroy(magic);
            MagicNumTextAnimation();
            UpdateMagicNumText();
        });
        ps.GetComponent<ParticleSystem>().Play();
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.8f);
        seq.AppendCallback(() => {
            LevelController.level.SendMessage("PlaySelectAudio");
        });
        // The panel closes at once while the effect keeps flying on its own object.
        getMagicPanel.SetActive(false);
    }

    // 更新“呼出魔法”文字图片
    private void UpdateMagicNumTextImage(int num) {
        // Indexes outside the sprite list are ignored, leaving the current sprite in place.
        if (num > magicNumTextSpriteList.Length - 1 || num < 0) {
            return;
        }
        magicNumTextImage.sprite = magicNumTextSpriteList[num];
    }
}
