/*
 * Runs the new-game menu overlay: it fades in its backdrop, asks the level controller to animate
 * the dialog, forwards native ads to the menu ad tile and keeps a loading icon spinning. While
 * enabled, the new-deal button pulses on a repeating cycle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using IxriTra;

public class NewGameMenu : MonoBehaviour
{
    public GameObject menuDialog;
    public GameObject menuAD;
    public GameObject loadingIcon;
    public GameObject shareButton;
    public GameObject cornerADImage;

    private const float DLG_Y = -294;
    private const float AD_Y = -643;
    private const float DISTANCE = 1500;
    private Sequence sequence;
    private Transform newDealButton;
    private Image image;
    private float loadRotateTime;

    void Awake()
    {
        image = GetComponent<Image>();
        newDealButton = transform.Find("MenuDialog/NewButton");
    }

    void FixedUpdate() {
        // Turns the icon 45 degrees per 0.1 s of built-up time, without checking whether the icon
        // is shown.
        loadRotateTime += Time.deltaTime;
        if (loadRotateTime >= 0.1f) {
            loadRotateTime = 0;
            loadingIcon.transform.Rotate(new Vector3(0, 0, -45));
        }
    }

    void OnEnable() {
        // Pulse cycle: wait 0.5 s, squeeze to 0.95, swell to 1.05, settle at 1, then idle for 9.5
        // s, about 10.35 s per loop.
        Sequence scaleSequence = DOTween.Sequence();
        scaleSequence.AppendInterval(0.5f);
        scaleSequence.Append(newDealButton.DOScale(Vector3.one * 0.95f, 0.1f));
        scaleSequence.Append(newDealButton.DOScale(Vector3.one * 1.05f, 0.15f));
        scaleSequence.Append(newDealButton.DOScale(Vector3.one, 0.1f));
        scaleSequence.AppendInterval(9.5f);
        scaleSequence.SetLoops(-1);
        scaleSequence.Play();
        sequence = scaleSequence;
    }

    void OnDisable() {
        if (sequence != null) {
            // Completing before killing leaves the button at its final scale of 1 if the menu is
            // disabled mid-pulse.
            sequence.Kill(true);
            sequence = null;
        }
    }

    public void ShowMenu() {
        image.DOFade(0f, 0);
        image.DOFade(0.6f, 0.3f);
        LevelController.level.SendMessage("PlayPanelAnim", menuDialog);
    }

    public void ShowMenuAD(NativeAD nativeAD) {
        if (nativeAD != null) {
            menuAD.SendMessage("ShowMenuAD", nativeAD);
        }
    }

    public void HideMenu() {
        gameObject.SetActive(false);
    }
} 
