/*
 * One playing card: its suit, its value from 1 (ace) to 13 (king), whether it lies face up, and
 * the GameObject that shows it. The GameObject is not saved with the card, so GameState can store
 * cards with BinaryFormatter. The view on that object is reached by messages: SetCard redraws the
 * face, SetSortingOrder orders it, Flip turns it over. The static helpers make decks: from a deck
 * string, a fresh shuffle, or a shuffle that the game's own hint strategy plays to a win.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Card {
    private const string RANKS = "123456789TJQK";

    public CardSuit suit;
    public int value;
    public bool revealed;
    [NonSerialized]
    public GameObject obj;

    public Card(CardSuit suit, int value, bool revealed) {
        this.suit = suit;
        this.value = value;
        this.revealed = revealed;
    }

    public bool IsAce() {
        return value == 1;
    }

    public bool IsKing() {
        return value == 13;
    }

    public bool IsBlack() {
        return suit == CardSuit.Club || suit == CardSuit.Spade;
    }

    public void SetSortingOrder(int order) {
        obj.SendMessage("SetSortingOrder", order);
    }

    public int GetSortingOrder() {
        return obj.GetComponent<SpriteRenderer>().sortingOrder;
    }

    public void SetReveal(bool reveal) {
        revealed = reveal;
        obj.SendMessage("SetCard", this);
    }

    public void FlipAndReveal() {
        revealed = true;
        obj.SendMessage("Flip", this);
    }

    public void FlipAndUnreveal() {
        revealed = false;
        obj.SendMessage("Flip", this);
    }

    // Parses a deck string: each card is a rank (1-9, T, J, Q, K) followed by a suit digit 1-4,
    // so "K4" is the king of spades.
    public static List<Card> GetCardsFromDeck(string deck) {
        List<Card> cards = new List<Card>();
        for (int i = 0; i + 1 < deck.Length; i += 2) {
            int value = RANKS.IndexOf(deck[i]) + 1;
            CardSuit suit = (CardSuit) (deck[i + 1] - '1');
            cards.Add(new Card(suit, value, false));
        }
        return cards;
    }

    public static List<Card> RandomCards() {
        List<Card> cards = new List<Card>();
        for (int suit = 0; suit < 4; suit++) {
            for (int value = 1; value <= 13; value++) {
                cards.Add(new Card((CardSuit) suit, value, false));
            }
        }
        for (int i = cards.Count - 1; i > 0; i--) {
            int j = UnityEngine.Random.Range(0, i + 1);
            Card card = cards[i];
            cards[i] = cards[j];
            cards[j] = card;
        }
        return cards;
    }

    // Shuffles until the hint strategy wins the deal. Every deal handed out is winnable, whether
    // or not the last one was won.
    public static List<Card> SovableCards(bool win) {
        while (true) {
            List<Card> cards = RandomCards();
            if (GameModeStrategy.PlayToWin(cards)) {
                foreach (Card card in cards) {
                    card.revealed = false;
                }
                return cards;
            }
        }
    }
}
