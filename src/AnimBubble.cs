/*
 * Makes a gift bubble pop every four seconds and flashes its child Light sprite twice every four
 * seconds. The first pop comes after two seconds and the first flash after three. Start caches the
 * resting height and mirror sign, which the countdowns and tweens in FixedUpdate then reuse.
 */
using DG.Tweening;
using UnityEngine;
public class AnimBubble : MonoBehaviour
{
    SpriteRenderer lightGift;
    float posY;
    int scaleX;
    float waitTime = 2;
    float lightTime = 3;
    private void Start()
    {
        lightGift = gameObject.transform.Find("Light").GetComponent<SpriteRenderer>();
        posY = gameObject.transform.localPosition.y;

        scaleX = 1;
        // Matches a horizontally flipped parent, so the scale tweens keep the bubble mirrored.
        if (gameObject.transform.parent.localScale.x < 0)
            scaleX = -1;

        gameObject.transform.DOScaleX(scaleX, 0);
    }
    private void FixedUpdate()
    {
        waitTime -= Time.deltaTime;
        lightTime -= Time.deltaTime;

        if (waitTime <= 0)
        {
            waitTime = 4;
            gameObject.transform.DOScale(new Vector3(scaleX * 1.5f, 1.5f, 1f), 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                gameObject.transform.DOScale(new Vector3(scaleX * 1f, 1f, 1f), 0.2f).SetEase(Ease.InQuad);
            });
            // The rise is relative to the resting y: with posY 2 it tweens to 2.6 and back, and
            // with posY 0 it does not move.
            gameObject.transform.DOLocalMoveY(posY * 1.3f, 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                gameObject.transform.DOLocalMoveY(posY, 0.2f).SetEase(Ease.InQuad);
            });
        }

        if(lightTime <= 0)
        {
            lightTime = 4;
            lightGift.DOFade(1f, 0.3f).OnComplete(() =>
            {
                lightGift.DOFade(0f, 0.3f).OnComplete(() =>
                {
                    lightGift.DOFade(1f, 0.3f).OnComplete(() =>
                    {
                        lightGift.DOFade(0f, 0.3f).SetDelay(2f);
                    });
                });
            });
        }
    }
}
