/*
 * A paged how-to-play dialog. Start marks a dialog as showing on the level controller, pops the
 * panel in with sound and a mask fade, and wires the arrow and close buttons. Arrow clicks and
 * horizontal swipes detected in Update both go through the same step handlers. Each step swaps the
 * sprite and refreshes the arrows, the counter and the localized text. Closing is passed to the
 * level controller through SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HowToPlay : MonoBehaviour {

    public Sprite[] TeachingImageList;
    /// <summary>
    /// Starts at 0. Start never assigns a sprite, so page 0 shows whatever sprite the Image already
    /// holds.
    /// </summary>
    private int currentTeachingImageNum;
    private Image teachingImage;
    private GameObject rightArrow;
    private GameObject leftArrow;
    private Button closeButton;
    private Text teachingText;
    private Text currentNumText;

    private Vector3 startPosition;
    private Vector3 endPosition;
    private float touchTime;

    private void Start() {
        LevelController.level.SendMessage("SetIsShowingDialog", true);
        // ポップアップアニメーション
        transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        // The panel overshoots to 1.1 in 0.1s, then settles back to 1 over 0.2s.
        transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).OnComplete(() => { transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f); });
        LevelController.level.SendMessage("PlayPopAudio");
        LevelController.level.SendMessage("MaskFadeIn");

        teachingImage = transform.Find("TeachImage").GetComponent<Image>();
        teachingText = transform.Find("teachingText").GetComponent<Text>();

        // 右矢印ボタン処理
        rightArrow = transform.Find("RightArrow").gameObject;
        rightArrow.GetComponent<Button>().onClick.AddListener(OnRightArrowClick);

        // 左矢印ボタン処理
        leftArrow = transform.Find("LeftArrow").gameObject;
        leftArrow.GetComponent<Button>().onClick.AddListener(OnLeftArrowClick);

        closeButton = transform.Find("BarImage/CloseButton").GetComponent<Button>();
        closeButton.onClick.AddListener(CloseTeachingPanel);

        currentNumText = transform.Find("currentNumText").GetComponent<Text>();

        // Sets up the arrows, counter and text for page 0 before any input.
        ChangeArrowButton();
    }


    private void Update() {
        // シングルタップで遷移
        if (Input.GetMouseButtonDown(0)) {
            startPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        if (Input.GetMouseButtonUp(0)) {
            // 一定時間より長かったらタップにしない
            if (touchTime > 1f) {
                touchTime = 0f;
                return;
            }
            touchTime = 0f;

            endPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float moveStartToEndXAxis = endPosition.x - startPosition.x;
            float moveStartToEndYAxis = endPosition.y - startPosition.y;
            // A swipe needs more than 0.5 world units of horizontal movement and no more than 3
            // vertical. Dragging from x=2 to x=1 moves to the next page, because swiping left
            // advances.
            if (moveStartToEndXAxis > 0.5f || moveStartToEndXAxis < -0.5f) {
                if (moveStartToEndYAxis >= -3f && moveStartToEndYAxis <= 3f) {
                    if (startPosition.x < endPosition.x) {
                        OnLeftArrowClick();
                    }
                    else {
                        OnRightArrowClick();
                    }
                }
            }
        }
        if (Input.GetMouseButton(0)) {
            touchTime += Time.deltaTime;
        }
    }

    // 右矢印クリック時の処理
    private void OnRightArrowClick() {
        // The last index, 4, is fixed and matches the "/ 5" counter, so TeachingImageList needs at
        // least five sprites.
        if (currentTeachingImageNum >= 4) {
            return;
        }
        currentTeachingImageNum++;
        teachingImage.sprite = TeachingImageList[currentTeachingImageNum];
        ChangeArrowButton();
    }

    // 左矢印クリック時の処理

    private void OnLeftArrowClick() {
        if (currentTeachingImageNum <= 0) {
            return;
        }
        currentTeachingImageNum--;
        teachingImage.sprite = TeachingImageList[currentTeachingImageNum];
        ChangeArrowButton();
    }

    // 矢印ボタンの表示制御 一番右と左はボタンを表示しない
    private void ChangeArrowButton() {
        // Only one branch runs. At page 0 only the left arrow is hidden, and the right arrow keeps
        // its earlier state.
        if (currentTeachingImageNum <= 0) {
            leftArrow.SetActive(false);
        }
        else if (currentTeachingImageNum >= 4) {
            rightArrow.SetActive(false);
        }
        else {
            leftArrow.SetActive(true);
            rightArrow.SetActive(true);
        }
        currentNumText.text = string.Format(currentTeachingImageNum + 1 + " / 5");
        // Text keys run from teaching_0 to teaching_4.
        teachingText.text = LanguageManager.Instance.Get("teaching_" + currentTeachingImageNum);
    }

    private void CloseTeachingPanel() {
        LevelController.level.SendMessage("HideHowToPlayPanel");
    }

}
