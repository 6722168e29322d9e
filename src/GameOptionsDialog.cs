/*
 * Options panel whose switch buttons toggle the shared GameOptions flags. Start syncs each switch
 * to the stored options and binds press handlers through EventTriggerListener. Each handler
 * ignores presses on other objects and flips its flag; OptionsChanged then saves to disk and
 * messages the GameController-tagged object, after which the switch art is redrawn and the new
 * state is reported to analytics. The level object is found only in Start, so the handlers depend
 * on Start having run and on a tagged object existing.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOptionsDialog : MonoBehaviour
{

    public Sprite switchOn;
    public Sprite switchOff;

    public Button shareButton;
    public Button draw3Button;
    public Button hintButton;
    public Button soundButton;
    public Button musicButton;
    public Button scoreAnimButton;

    private GameObject level;

    /// <summary>
    /// Holds the last instance whose Start ran.
    /// </summary>
    public static GameOptionsDialog gameoptionsdialog;

    void Start()
    {
        gameoptionsdialog = this;
        level = GameObject.FindGameObjectWithTag("GameController");

        AdjustDraw();
        AdjustSound();
        AdjustHint();
        AdjustScoreAnim();
        AdjustMusic();

        // Each assignment replaces any earlier onDown handler on the same button.
        EventTriggerListener.Get(draw3Button.gameObject).onDown = OnDraw3Click; ;
        EventTriggerListener.Get(shareButton.gameObject).onDown = OnShareClick; ;
        EventTriggerListener.Get(hintButton.gameObject).onDown = OnHintClick;
        EventTriggerListener.Get(soundButton.gameObject).onDown = OnSoundClick;
        EventTriggerListener.Get(musicButton.gameObject).onDown = OnMusicClick;
        EventTriggerListener.Get(scoreAnimButton.gameObject).onDown = OnScoreAnimatinClick;
    }

    public void OnDraw3Click(GameObject go)
    {
        if (draw3Button.gameObject != go) {
	    	return;
	    }
        
        // Under Vegas scoring the flag is not flipped here; instead the level is asked to show its
        // draw-3 dialog, so the status reported below is the unchanged value.
        if(GameOptions.options.IsVegasScore()) {
            level.SendMessage("ShowDraw3Dialog");
        } else {
            Draw3Change();
        }

        var status = "off";
        if (GameOptions.options.draw3)
        {
            status = "on";
        }
        AnalyticsHelper.ReportPDEvent("ui_options", "draw3", status);
    }

    public void Draw3Change()
    {
        // The only place the draw-3 flag flips. OnDraw3Click calls it directly outside Vegas
        // scoring, and because it is public it can also be called from elsewhere.
        GameOptions.options.draw3 = !GameOptions.options.draw3;
        OptionsChanged();
        AdjustDraw();
    }

    public void OnShareClick(GameObject go)
    {
        if(shareButton.gameObject != go) {
	    	return;
	    }
        
        // Sharing works only on Android, by calling the static shareApp method on the activity
        // class named here; on other platforms the press does nothing.
        if(Application.platform == RuntimePlatform.Android) {
        	AndroidJavaClass jc = new AndroidJavaClass("com.puzzlegame.card.solitaireseasons.UnityPlayerActivity");
            if(jc != null) {
        		jc.CallStatic("shareApp");
                AnalyticsHelper.ReportPDEvent("ui_options", "share_app", string.Empty);
        	}
        }
    }
    
    public void OnSoundClick(GameObject go)
    {
        if(soundButton.gameObject != go) {
	    	return;
	    }
        
        GameOptions.options.soundOff = !GameOptions.options.soundOff;
        OptionsChanged();
        AdjustSound();

        var status = "on";
        if (GameOptions.options.soundOff)
        {
            status = "off";
        }
        AnalyticsHelper.ReportPDEvent("ui_options", "sound", status);
    }

    public void OnHintClick(GameObject go)
    {
        if (hintButton.gameObject != go) {
	    	return;
	    }

        GameOptions.options.autoHintOff = !GameOptions.options.autoHintOff;
        OptionsChanged();
        AdjustHint();

        var status = "on";
        if (GameOptions.options.autoHintOff)
        {
            status = "off";
        }
        AnalyticsHelper.ReportPDEvent("ui_options", "auto_hint", status);
    }
    
    public void OnMusicClick(GameObject go)
    {
        if(musicButton.gameObject != go) {
	    	return;
	    }

        GameOptions.options.musicOff = !GameOptions.options.musicOff;
        OptionsChanged();
        // Music is the only switch that also sends its own message, and it does so after the save,
        // so the level sees the flag already flipped.
        level.SendMessage("MusicOptionChange");
        AdjustMusic();
        
        var status = "on";
        if (GameOptions.options.musicOff)
        {
            status = "off";
        }
        AnalyticsHelper.ReportPDEvent("ui_options", "music", status);
    }

    public void OnScoreAnimatinClick(GameObject go)
    {
        if (scoreAnimButton.gameObject != go) {
            return;
        }

        GameOptions.options.scoreAnimationOff = !GameOptions.options.scoreAnimationOff;
        OptionsChanged();
        AdjustScoreAnim();

        var status = "on";
        if (GameOptions.options.scoreAnimationOff) {
            status = "off";
        }
        AnalyticsHelper.ReportPDEvent("ui_options", "score_anim", status);
    }

    public void OnHowToPlayClick()
    {   
        gameObject.SetActive(false);
        AnalyticsHelper.ReportPDEvent("ui_options", "how_to_play", string.Empty);
        level.SendMessage("ShowHowToPlayPanel");
    }
    
    /// <summary>
    /// Draw-3 is stored as an on-flag while the other switches store off-flags, so only here is the
    /// flag used without negation for the sprite and the check mark.
    /// </summary>
    private void AdjustDraw()
    {
        draw3Button.image.sprite = GameOptions.options.draw3 ? switchOn : switchOff;
        SwitchCheckImage(draw3Button, GameOptions.options.draw3);
    }

    private void AdjustSound()
    {
        soundButton.image.sprite = GameOptions.options.soundOff ? switchOff : switchOn;
        SwitchCheckImage(soundButton, !GameOptions.options.soundOff);
    }

    private void AdjustHint()
    {
        hintButton.image.sprite = GameOptions.options.autoHintOff ? switchOff : switchOn;
        SwitchCheckImage(hintButton, !GameOptions.options.autoHintOff);
    }

    private void AdjustScoreAnim()
    {
        scoreAnimButton.image.sprite = GameOptions.options.scoreAnimationOff ? switchOff : switchOn;
        SwitchCheckImage(scoreAnimButton, !GameOptions.options.scoreAnimationOff);
    }
    
    private void AdjustMusic()
    {
        musicButton.image.sprite = GameOptions.options.musicOff ? switchOff : switchOn;
        SwitchCheckImage(musicButton, !GameOptions.options.musicOff);
    }

    private void OptionsChanged(Boolean vegasModeChanged = false)
    {
        // Writes the whole options file first, then passes vegasModeChanged (false from every
        // caller here) to the level's OptionsChanged method. By default, SendMessage reports an
        // error if no receiver has that method.
        GameOptions.Save();
        level.SendMessage("OptionsChanged", vegasModeChanged);
    }

    private void SwitchCheckImage(Button button, bool open)
    {
        // Requires a child named CheckImage directly under the button; otherwise Find returns null
        // and SetActive throws.
        button.transform.Find("CheckImage").gameObject.SetActive(open);
    }
}
