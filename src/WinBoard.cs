/*
 * The win banner on the game over panel. Show pops it in, holds it, then hides it and tells the
 * GameOverScript, which goes on with the result panel.
 */
using UnityEngine;
using DG.Tweening;

public class WinBoard : MonoBehaviour {
    public GameObject gameOver;

    void Show() {
        transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.2f));
        sequence.Append(transform.DOScale(Vector3.one, 0.1f));
        sequence.AppendInterval(1.2f);
        sequence.AppendCallback(() => {
            gameObject.SetActive(false);
            gameOver.SendMessage("WinBoardDidHide");
        });
    }
}
