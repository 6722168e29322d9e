/*
 * Presents a full-screen native ad that slides up from below. ShowAD clears old content, binds the
 * new ad's text and click handler, and either shows the close button or runs a 3-second countdown
 * first; HideAD slides the panel down, disposes the ad and tells the level controller.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using IxriTra;

public class NewGameNativeAd : MonoBehaviour {
    [Header("Text:")]
    public Text title;
    public Text socialContext;

    [Header("Images:")]
    public Image coverImage;
    public Image iconImage;

    [Header("Buttons:")]
    public Text callToAction;

    public GameObject closeButton;
    public Text countDownText;
    public bool shouldCountDown;

    NativeAD nativeAd;

    void OnGUI() {
        // Images are polled on each GUI event because they may arrive after ShowAD.
        if (nativeAd != null && nativeAd.CoverImage() != null) {
            coverImage.sprite = nativeAd.CoverImage();
        }
        if (nativeAd != null && nativeAd.IconImage() != null) {
            iconImage.sprite = nativeAd.IconImage();
        }
    }

    public void ShowAD(NativeAD nativeAd) {
        closeButton.SetActive(false);
        // Parks the panel 1920 units below its parent and clears every field so a previous ad's
        // content never shows; with a null ad it stays parked.
        gameObject.transform.localPosition = new Vector3(0, -1920.0001f);
        coverImage.sprite = null;
        iconImage.sprite = null;
        title.text = string.Empty;
        socialContext.text = string.Empty;
        if (callToAction != null) {
            callToAction.text = string.Empty;
        }
        this.nativeAd = nativeAd;
        if (nativeAd != null) {
            nativeAd.OnADClicked = () => {
                ADBehavior.instance.ADDidClick();
            };
            title.text = nativeAd.Title();
            socialContext.text = nativeAd.SocialContext();
            if (callToAction != null) {
                callToAction.text = nativeAd.CallToAction() + "?";
            }
            gameObject.transform.DOLocalMove(Vector3.zero, 0.5f);
            if (shouldCountDown) {
                // The countdown first waits 0.5 s, the length of the slide-in, then shows 3, 2, 1
                // a second apart before the close button appears.
                StartCoroutine("Countdown", 0.5f);
            } else {
                closeButton.SetActive(true);
            }
        }
    }

    public void HideAD() {
        // Disposal and deactivation wait until the 0.3 s slide-out finishes.
        gameObject.transform.DOLocalMove(new Vector3(0, -1920.0001f), 0.3f).SetEase(Ease.OutSine).OnComplete(() => {
            if (nativeAd != null) {
                nativeAd.Dispose();
                nativeAd = null;
            }
            gameObject.SetActive(false);
            LevelController.level.SendMessage("NewGameNativeADDidHide");
        });
    }

    public void OnCloseClick() {
        HideAD();
    }

    private IEnumerator Countdown(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        int countDownTime = 3;
        while (countDownTime > 0) {
            countDownText.text = (countDownTime--).ToString();
            yield return new WaitForSeconds(1.0f);
        }
        countDownText.text = string.Empty;
        closeButton.SetActive(true);
    }
}
