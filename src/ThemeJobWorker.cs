/*
 * Cuts a card-face sprite sheet into per-card sprites, spread over several frames, and maps a card
 * to its position in that sheet. The sheet is a 13 by 4 grid of 144 by 218 pixel tiles, one suit
 * per row from the top: spade, club, diamond, heart. SetupAllSpriteFrames creates sprites in that
 * same order, so a sprite's list index equals GetCardIndex. Instance is assigned in Awake, so the
 * component must be in the scene before SplitCardfacesAsync is called through it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThemeJobWorker : MonoBehaviour {
	/// <summary>
	/// Tile size in texture pixels.
	/// </summary>
	private const int TILE_UNIT_WIDTH = 144;
	private const int TILE_UNIT_HEIGHT = 218;
	private const int NUM_FRAMES_X = 13;
	private const int NUM_FRAMES_Y = 4;

	private static ThemeJobWorker instance = null;

    public static ThemeJobWorker Instance {
        get {
            return instance;
        }
    }

    void Awake() {
        // If several instances exist, the last one to wake becomes Instance.
        instance = this;
    }

	// Split images
    public void SplitCardfacesAsync(Texture2D tilesTexture, ThemeLoaderCardfacesCallback callback) {
        // The result arrives later through the callback, once the coroutine has run for four
        // frames.
        StartCoroutine(SetupAllSpriteFrames(tilesTexture, callback));
    }

    // Slit images
    IEnumerator SetupAllSpriteFrames(Texture2D tilesTexture, ThemeLoaderCardfacesCallback callback) {
        Vector2 pivot = new Vector2(0.5f, 0.5f);
        List<Sprite> sprites = new List<Sprite>();
        for (int y = 0; y < NUM_FRAMES_Y; y++) {
			for (int x = 0; x < NUM_FRAMES_X; x++) {
				float left = x * TILE_UNIT_WIDTH;
				// Unity texture rectangles are measured from the bottom edge, so row y counts down
				// from the top. y = 0 gives bottom 3 * 218 = 654, and y = 3 gives 0.
				float bottom = (NUM_FRAMES_Y - (y + 1)) * TILE_UNIT_HEIGHT;
				Rect frameRect = new Rect(left, bottom, TILE_UNIT_WIDTH, TILE_UNIT_HEIGHT);

				// The pivot is centred, with 100 pixels per world unit.
				Sprite sprite = Sprite.Create(tilesTexture, frameRect, pivot, 100.0f, 0, SpriteMeshType.FullRect);

				sprites.Add(sprite); 
			}
			// Yields once per suit row to spread the slicing across frames.
			yield return null;
		}

        if (callback != null) {
            callback(sprites);
        }
	}

    // Get spite index in theme images
    public static int GetCardIndex(Card card) {
        // Example: a club of value 3 maps to 3 - 1 + 13 = 15, the third tile of the second row. A
        // suit not listed maps to 0.
        int result = 0;
        switch(card.suit) {
            case CardSuit.Spade:
                result = card.value - 1;
                break;
            case CardSuit.Club:
                result = card.value - 1 + NUM_FRAMES_X;
                break;
            case CardSuit.Diamond:
                result = card.value - 1 + 2 * NUM_FRAMES_X;
                break;
            case CardSuit.Heart:
                result = card.value - 1 + 3 * NUM_FRAMES_X;
                break;
        }

        return result;
    }
}
