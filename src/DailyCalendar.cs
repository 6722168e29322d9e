/*
 * The "Daily" scene's calendar, loaded over the table by LevelController.OpenDailyChallenge. It
 * shows the month of DailyChallengeInfo.today, one button a day: solved days marked, days after
 * today locked, and the challenge just won (winningChallenge) shown once as solved. Choosing a day
 * fetches that day's deal from the server and hands it to the level as a ChallengeInfo; closing
 * gives the table back. Either way the scene unloads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DailyCalendar : MonoBehaviour {
    public Text monthText;
    public Text messageText;
    public Button[] dayButtons;
    public Sprite daySprite;
    public Sprite solvedSprite;
    public Sprite lockedSprite;

    private DateTime today;

    void Start() {
        today = DailyChallengeInfo.instance.today;
        monthText.text = today.ToString("MMMM yyyy");
        DateSelectionCallback onDateSelected = OnDateSelected;
        int days = DateTime.DaysInMonth(today.Year, today.Month);
        for (int i = 0; i < dayButtons.Length; i++) {
            int day = i + 1;
            Button button = dayButtons[i];
            button.gameObject.SetActive(day <= days);
            button.GetComponentInChildren<Text>().text = day.ToString();
            if (day > today.Day) {
                button.image.sprite = lockedSprite;
                button.interactable = false;
            } else {
                button.image.sprite = DailyRecord.instance.IsDateSolved(DateString(day)) ? solvedSprite : daySprite;
                button.onClick.AddListener(() => onDateSelected(day));
            }
        }

        ChallengeInfo won = DailyChallengeInfo.instance.winningChallenge;
        if (won != null) {
            messageText.text = LanguageManager.Instance.Get("congratulations") + " " + won.dateTime.ToString("yyyy-MM-dd");
            if (won.dateTime.Year == today.Year && won.dateTime.Month == today.Month) {
                dayButtons[won.dateTime.Day - 1].image.sprite = solvedSprite;
            }
            DailyChallengeInfo.instance.winningChallenge = null;
        }
    }

    private void OnDateSelected(int day) {
        LevelController.level.SendMessage("PlayDateSelAudio");
        StartCoroutine(HTTPClient.Challenge(DateString(day), (model) => {
            if (model != null && model.code == 0 && model.data != null) {
                ChallengeInfo info = new ChallengeInfo();
                info.deck = model.data.deck;
                info.id = model.data.id;
                // Reckoned from today, so that today's own challenge equals today.
                info.dateTime = today.AddDays(day - today.Day);
                SceneManager.UnloadSceneAsync("Daily");
                LevelController.level.SendMessage("PlayDailyChallenge", info);
            } else {
                messageText.text = LanguageManager.Instance.Get("net_error");
            }
        }));
    }

    public void OnCloseClick() {
        SceneManager.UnloadSceneAsync("Daily");
        LevelController.level.SendMessage("DailyChallengeClosed");
    }

    private string DateString(int day) {
        return new DateTime(today.Year, today.Month, day).ToString("yyyy-MM-dd");
    }
}
