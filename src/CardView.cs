/*
 * The card prefab's view. SetCard shows the theme's sprite for the card (its face, or the back
 * while it lies face down), and is sent again after a theme change. The sorting order keeps cards
 * stacked; dragged cards get 100 added. Flip squeezes the card, changes its face and opens it
 * again; the fades serve the hint's ghost cards.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(SpriteRenderer))]
public class CardView : MonoBehaviour {
    private const float FLIP_DURATION = 0.1f;

    private SpriteRenderer spriteRenderer;

    void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void SetCard(Card card) {
        spriteRenderer.sprite = ThemeManager.Instance.GetCardSprite(card);
    }

    void AddSortingOrder(int order) {
        spriteRenderer.sortingOrder += order;
    }

    void SetSortingOrder(int order) {
        spriteRenderer.sortingOrder = order;
    }

    void Flip(Card card) {
        transform.DOScaleX(0f, FLIP_DURATION).OnComplete(() => {
            SetCard(card);
            transform.DOScaleX(1f, FLIP_DURATION);
        });
    }

    void FadeAway(float duration) {
        spriteRenderer.DOFade(0f, duration);
    }

    void FadeAndDestroy(float duration) {
        spriteRenderer.DOFade(0f, duration).OnComplete(() => {
            Destroy(gameObject);
        });
    }
}
