/*
 * Shows a native ad as a small menu tile: it stays scaled to zero until ShowMenuAD receives an ad
 * whose IsValid reports true, then fills the title and social text and shows the red dot.
 */
using UnityEngine;
using UnityEngine.UI;
using IxriTra;

public class MenuAD : MonoBehaviour {
    NativeAD menuAD;
    [Header("Text:")]
    public Text title;
    public Text socialContext;

    [Header("Images:")]
    public Image iconImage;

    [Header("Buttons:")]
    public Button actionButton;
    public GameObject cornerADImage;
    public GameObject redDotImage;
    void Awake() {
        transform.localScale = Vector3.zero;
    }

    void OnGUI() {
        // The icon is polled on each GUI event, so it appears once the ad's image becomes
        // available.
        if (menuAD != null && menuAD.IconImage() != null) {
            iconImage.sprite = menuAD.IconImage();
        }
    }

    public void ShowMenuAD(NativeAD nativeAD) {
        Debug.Log("show menu AD");
        menuAD = nativeAD;
        LoadAd();
    }

    public void HideMenuAD() {
        iconImage.sprite = null;
        title.text = string.Empty;
        socialContext.text = string.Empty;
        transform.localScale = Vector3.zero;
    }

    public void LoadAd() {
        if (menuAD != null && menuAD.IsValid()) {
            transform.localScale = new Vector3(1, 1);
            title.text = menuAD.Title();
            socialContext.text = menuAD.SocialContext();
            redDotImage.SetActive(true);
        }
    }
}
