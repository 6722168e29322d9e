/*
 * Shows a score change ("+10", "-15") where it happened: after the delay a copy of the effect
 * prefab appears there, rises and fades away. Nothing shows while the score animation option is
 * off.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScoreEffectShow : MonoBehaviour {
    public static ScoreEffectShow score;

    public GameObject scoreEffectPrefab;

    void Awake() {
        score = this;
    }

    public void ShowScoreEffect(int value, Vector3 position, float delay) {
        if (GameOptions.options.scoreAnimationOff) {
            return;
        }
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(delay);
        sequence.AppendCallback(() => {
            GameObject effect = Instantiate(scoreEffectPrefab, position, Quaternion.identity);
            Text text = effect.GetComponent<Text>();
            text.text = value > 0 ? "+" + value : value.ToString();
            effect.transform.DOMoveY(position.y + 1f, 0.8f);
            text.DOFade(0f, 0.8f).OnComplete(() => {
                Destroy(effect);
            });
        });
    }
}
