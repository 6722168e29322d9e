/*
 * Fades a sprite highlight in and out with DOTween. Awake makes it invisible at once.
 * ShineAndDestroy runs a 0.6 s fade-in, a 0.4 s hold and a 0.4 s fade-out, then destroys the
 * object, 1.4 s in all.
 */
using UnityEngine;
using DG.Tweening;

public class Highlight : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.DOFade(0f, 0f);
    }

    void ShineAndDestroy()
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(spriteRenderer.DOFade(1f, 0.6f));
        mySequence.AppendInterval(0.4f);
        mySequence.Append(spriteRenderer.DOFade(0f, 0.4f));
        mySequence.AppendCallback(() =>
        {
            Destroy(gameObject);
        });
    }

    void FadeIn(float duration)
    {
        spriteRenderer.DOFade(1f, duration);
    }

    void FadeAway(float duration)
    {
        spriteRenderer.DOFade(0f, duration);
    }

    void SetSortingOrder(int order)
    {
        spriteRenderer.sortingOrder = order;
    }
}
