/*
 * A message box with a title, a message and up to three buttons (yes, no, and on the lose dialog
 * magic) plus a close button. The level sets the texts and the action each button runs; the
 * actions themselves take the dialog down.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour {
    public Text titleText;
    public Text messageText;
    public Text positiveText;
    public Text negtiveText;
    public Text magicText;

    private DialogAction positiveAction;
    private DialogAction negtiveAction;
    private DialogAction magicAction;
    private DialogAction closeAction;

    void SetTitle(string title) {
        titleText.text = title;
    }

    void SetMessage(string message) {
        messageText.text = message;
    }

    void SetPositiveText(string text) {
        positiveText.text = text;
    }

    void SetNegtiveText(string text) {
        negtiveText.text = text;
    }

    void SetMagicText(string text) {
        magicText.text = text;
    }

    void SetPositiveAction(DialogAction action) {
        positiveAction = action;
    }

    void SetNegtiveAction(DialogAction action) {
        negtiveAction = action;
    }

    void SetMagicAction(DialogAction action) {
        magicAction = action;
    }

    void SetCloseAction(DialogAction action) {
        closeAction = action;
    }

    public void OnPositiveClick() {
        Run(positiveAction);
    }

    public void OnNegtiveClick() {
        Run(negtiveAction);
    }

    public void OnMagicClick() {
        Run(magicAction);
    }

    public void OnCloseClick() {
        Run(closeAction);
    }

    private void Run(DialogAction action) {
        if (action != null) {
            action();
        }
    }
}
