/*
 * Pause dialog with sound and music toggles: each press flips the option in GameOptions, saves it,
 * swaps the switch sprite and reports the new state to analytics. Music changes also notify the
 * object tagged GameController, which also receives the continue request.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseDialog : MonoBehaviour
{
    public Sprite switchOn;
    public Sprite switchOff;
    public Button soundButton;
    public Button musicButton;

    private GameObject level;

    void Start()
    {
        level = GameObject.FindGameObjectWithTag("GameController");
        AdjustSound();
        AdjustMusic();
        // The toggles react on pointer down through EventTriggerListener rather than on click.
        EventTriggerListener.Get(soundButton.gameObject).onDown = this.OnSoundClick;
        EventTriggerListener.Get(musicButton.gameObject).onDown = this.OnMusicClick;
    }

    void OnEnable()
    {
        // Sprites are refreshed on every enable so they match options changed elsewhere while the
        // dialog was hidden.
        AdjustSound();
        AdjustMusic();
    }

    public void OnSoundClick(GameObject go) {
        // Ignores events from any other object sharing the listener.
        if (soundButton.gameObject != go) {
            return;
        }
        GameOptions.options.soundOff = !GameOptions.options.soundOff;
        OptionsChanged();
        AdjustSound();
        // The reported value is the state after the toggle.
        string soundValue = "on";
        if (GameOptions.options.soundOff) {
            soundValue = "off";
        }
        AnalyticsHelper.ReportPDEvent("ui_pause", "sound", soundValue);
    }

    public void OnMusicClick(GameObject go) { 
        if (musicButton.gameObject != go) {
            return;
        }
        GameOptions.options.musicOff = !GameOptions.options.musicOff;
        OptionsChanged();
        level.SendMessage("MusicOptionChange");
        AdjustMusic();
        string musicValue = "on";
        if (GameOptions.options.musicOff) {
            musicValue = "off";
        }
        AnalyticsHelper.ReportPDEvent("ui_pause", "music", musicValue);
    }

    public void OnContinueButtonClick() {
        level.SendMessage("HidePausePanel");
    }

    private void AdjustSound() {
        soundButton.image.sprite = GameOptions.options.soundOff ? switchOff : switchOn;
    }

    private void AdjustMusic() { 
        musicButton.image.sprite = GameOptions.options.musicOff ? switchOff : switchOn;
    }

    private void OptionsChanged() {
        GameOptions.Save();
    }
}
