/*
 * Drives the win screen. ShowPanel resets the result panel to its hidden starting pose and shows
 * the win board. WinBoardDidHide then plays the result panel's pop-in and crown animation, and
 * finally sends GameOverDidShow to the level. Separately, SetResult folds a finished deal into the
 * shared GameRecord, saves it, logs milestone events, and fills in whichever score board matches
 * the mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameOverScript : MonoBehaviour
{

    public GameObject level;
    public GameObject winBoardPanel;
    public GameObject resultPanel;

    [Header("Vegas Score")]
    public GameObject vegasScoreBoard;
    public Text vegasScoreValue;
    public Text vegasTimeValue;
    public Text vegasMovesValue;
    public Text vegasBestTimeValue;
    public Text vegasGamesWonValue;

    [Header("Normal Score")]
    public GameObject normalScoreBoard;
    public Text pointsValue;
    public Text timeBonusValue;
    public Text totalScoreValue;
    public Text highScoreValue;
    public Text gamesWonValue;

    public Image crown;
    public GameObject heart;
    public Button newDealButton;
    public Text newDealText;

    public void SetNewDealButtonText(string text)
    {
        newDealText.text = text;
    }

    void ShowPanel()
    {
        InitResultPanel();
        ShowWinBoard();
    }

    void HidePanel()
    {
        gameObject.SetActive(false);
    }

    void ShowWinBoard()
    {
        winBoardPanel.SetActive(true);
        winBoardPanel.SendMessage("Show");
    }

    void WinBoardDidHide()
    {
        ShowResultPanel();
    }

    void InitResultPanel()
    {
        // Starting pose: the panel at zero scale, the heart hidden, and the crown transparent,
        // enlarged to 1.5 and 0.5 units low. The relative +0.5 move in ShowResultPanel depends on
        // this offset having been applied.
        resultPanel.transform.localScale = Vector3.zero;
        heart.SetActive(false);
        crown.GetComponent<CanvasRenderer>().SetAlpha(0);
        crown.transform.DOScale(new Vector3(1.5f, 1.5f), 0);
        crown.transform.DOMoveY(crown.transform.position.y - 0.5f, 0);
        // Recentres the new-deal button so that a repeat showing does not keep the -154 shift set
        // by ResultADDidShow.
        newDealButton.transform.localPosition = new Vector3(0, newDealButton.transform.localPosition.y);
    }

    void ShowResultPanel()
    {
        resultPanel.SetActive(true);

        // Timeline: a 0.15 s overshoot to 1.1, a 0.2 s settle to 1, then the crown shrinks to 0.95
        // over 0.25 s, so GameOverDidShow fires about 0.15 + 0.2 + 0.25 + 1.5 = 2.1 s after the
        // panel starts growing.
        resultPanel.transform.DOScale(new Vector3(1.1f, 1.1f), 0.15f).OnComplete(() =>
        {
            resultPanel.transform.DOScale(new Vector3(1f, 1f), 0.2f).OnComplete(() =>
            {
                heart.SetActive(true);
                crown.CrossFadeAlpha(1, 0.01f, true);
                crown.transform.DOMoveY(crown.transform.position.y + 0.5f, 0.3f);

                crown.transform.DOScale(new Vector3(0.95f, 0.95f), 0.25f).OnComplete(() =>
                {
                    crown.transform.DOScale(new Vector3(1f, 1f), 0.15f);

                    Sequence mySequence = DOTween.Sequence();
                    mySequence.AppendInterval(1.5f);
                    mySequence.AppendCallback(() =>
                    {
                        level.SendMessage("GameOverDidShow");
                    });
                    mySequence.Play();
                });
            });
        });
    }

    void HideResultPanel()
    {
        resultPanel.SendMessage("HideAD");
    }

    void ResultADDidShow()
    {
        newDealButton.transform.localPosition = new Vector3(-154f, newDealButton.transform.localPosition.y);
    }

    void SetResult(GameResult result)
    {
        // The cast truncates, so 183.7 s becomes 183 and is shown as 3:03.
        var resultTime = (int)result.time;
        var record = GameRecord.record;
        // For example, a score of 500 and a timeBonus of 200 give a deal score of 700, which is
        // the value bestScore and the score list use.
        var dealScore = result.score + result.timeBonus;
        record.bestScore = Mathf.Max(record.bestScore, dealScore);
        // A best time of 0 means none has been recorded yet, so the first win sets it outright.
        // bestTime updates on every win; vegasBestTime updates only on Vegas wins.
        if (record.bestTime > 0)
        {
            record.bestTime = Mathf.Min(record.bestTime, resultTime);
        }
        else
        {
            record.bestTime = resultTime;
        }

        if (result.vegasMode)
        {
            if (record.vegasBestTime > 0)
            {
                record.vegasBestTime = Mathf.Min(record.vegasBestTime, resultTime);
            }
            else
            {
                record.vegasBestTime = resultTime;
            }
        }

        record.gamesWon += 1;
        record.totalGames += 1;
        record.gamesWonTrue += 1;
        record.totalGamesTrue += 1;

        // Fires whenever totalGamesTrue reaches a multiple of ten, such as 10, 20 or 30.
        if (record.totalGamesTrue % 10 == 0)
        {
            AppEventsUtil.logDealEvent(record.totalGamesTrue.ToString());
        }

        if (record.totalGamesTrue == 5)
        {
            AppEventsUtil.logEvent("new_game");
        }

        if (record.scoreRecordList == null)
        {
            record.scoreRecordList = new List<ScoreRecord>();
        }

        record.scoreRecordList.Add(new ScoreRecord(dealScore, DateTime.Now));
        // OrderByDescending is stable, so an equal score already in the list stays ahead of the
        // new one. Only one entry is added per call, so removing index 10 keeps the top ten.
        record.scoreRecordList = record.scoreRecordList.OrderByDescending(scoreRecord => scoreRecord.score).ToList();
        if (record.scoreRecordList.Count > 10)
        {
            record.scoreRecordList.RemoveAt(10);
        }

        GameRecord.SaveRecord();

        if (record.gamesWonTrue == 1)
        {
            AppEventsUtil.logEvent("first_win");
        }

        if (result.vegasMode)
        {
            vegasScoreBoard.SetActive(true);
            normalScoreBoard.SetActive(false);

            // The Vegas board shows the raw score without the time bonus, while the normal board
            // shows the points, the bonus and their sum separately.
            vegasScoreValue.text = result.score.ToString();
            vegasTimeValue.text = string.Format("{0}:{1:D2}", resultTime / 60, resultTime % 60);
            vegasMovesValue.text = result.moves.ToString();
            vegasBestTimeValue.text = string.Format("{0}:{1:D2}", record.vegasBestTime / 60, record.vegasBestTime % 60);
            vegasGamesWonValue.text = record.gamesWon.ToString();
        }
        else
        {
            vegasScoreBoard.SetActive(false);
            normalScoreBoard.SetActive(true);

            pointsValue.text = result.score.ToString();
            timeBonusValue.text = result.timeBonus.ToString();
            totalScoreValue.text = dealScore.ToString();
            highScoreValue.text = record.bestScore.ToString();
            gamesWonValue.text = record.gamesWon.ToString();
        }
    }

}
