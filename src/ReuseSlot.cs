/*
 * The empty stock's slot: it shows whether the waste can still be turned over (Vegas limits it).
 */
using UnityEngine;

public class ReuseSlot : MonoBehaviour {
    public Sprite enabledSprite;
    public Sprite disabledSprite;

    void SetEnabled(bool value) {
        GetComponent<SpriteRenderer>().sprite = value ? enabledSprite : disabledSprite;
    }
}
