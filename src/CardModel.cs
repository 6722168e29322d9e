/*
 * Declares the card action callback and enums for colour, suit, pile location and move kind.
 */
using UnityEngine;

public delegate void CardActionCallback ();

public enum CardColor
{
	Black,
	Red
}

public enum CardSuit
{
	Heart,
	Diamond,
	Club,
	Spade
	}

public enum CardPlaceType {
	Tableau,
	Waste,
	Foundation,
	Stock
	}

public enum CardActionType {
	MoveCard,
	MoveAndReveal,
	UseStock,
	MagicMove,
	MagicMoveAndReveal
	}
