/*
 * Plays a looping loading animation: rotateObject turns 180 degrees per second without end, and
 * each loop continues from the angle where the last one stopped.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour {
    public GameObject rotateObject;
    public Image item1;
    public Image item2;
    public Image item3;
    public Image item4;

    void Start() {
        rotateObject.transform.DORotate(new Vector3(0, 0, 180), 1).SetLoops(-1, LoopType.Incremental);

        foreach (var item in new List<Image>{item1, item2, item3, item4}) {
            Sequence transformSequence = DOTween.Sequence();
            // Each image moves out to twice its starting local position in 0.5 s and back in 0.5
            // s, repeating forever.
            transformSequence.Append(item.transform.DOLocalMove(item.transform.localPosition * 2, 0.5f));
            transformSequence.Append(item.transform.DOLocalMove(item.transform.localPosition, 0.5f));
            transformSequence.SetLoops(-1);
        }
    }
}
