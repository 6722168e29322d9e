/*
 * On Start, sets the attached Text component to the localized string for localizedID. LocalizeText
 * can be called again to refresh the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
	public string localizedID = string.Empty;

    // Use this for initialization
    void Start() {
        LocalizeText();
    }

    public void LocalizeText() {
        Text textComponent = this.GetComponent<Text>();

        // Objects without a Text component are left unchanged.
        if(textComponent != null) {
            textComponent.text = LanguageManager.Instance.Get(localizedID);
        }
    }
}
