/*
 * Plays a deal the way the hint button would: the deal is laid out as LevelController lays it
 * out, then each turn takes PlayStrategy's next hint, and draws from the stock (one card, or three
 * with the draw-3 option; the waste goes back once the stock is empty) when there is none. Play
 * stops at a win, when a whole pass through the stock brings no hint, or after MAX_MOVES turns;
 * SovableCards keeps only the deals it wins. The QUICK mode deal is the same layout with every
 * tableau card face up, so that LevelController's own dealing loop shows it.
 */
using System;
using System.Collections.Generic;

public class GameModeStrategy {
    private const int MAX_MOVES = 1000;

    public static GameState GenerateQuickModeGameState(List<Card> cards) {
        GameState state = Deal(cards);
        foreach (List<Card> column in state.tableauStacks) {
            foreach (Card card in column) {
                card.revealed = true;
            }
        }
        state.actions = new Stack<CardAction>();
        state.gameMode = GameMode.Quick;
        return state;
    }

    public static bool PlayToWin(List<Card> cards) {
        return IsWon(Play(cards));
    }

    private static GameState Play(List<Card> cards) {
        GameState state = Deal(cards);
        int turnsWithoutHint = 0;
        for (int move = 0; move < MAX_MOVES && !IsWon(state); move++) {
            CardAction action = PlayStrategy.GetNextHintAction(state.tableauStacks, state.stockCards, state.wasteCards, state.foundationStacks);
            if (action != null) {
                RunMove(state, action);
                turnsWithoutHint = 0;
            } else if (turnsWithoutHint > state.stockCards.Count + state.wasteCards.Count) {
                break;
            } else {
                Draw(state);
                turnsWithoutHint++;
            }
        }
        return state;
    }

    private static GameState Deal(List<Card> cards) {
        GameState state = new GameState();
        state.cards = cards;
        state.tableauStacks = new List<Card>[7];
        for (int i = 0; i < 7; i++) {
            state.tableauStacks[i] = new List<Card>();
        }
        int dealt = 0;
        for (int j = 0; j < 7; j++) {
            for (int k = j; k < 7; k++) {
                Card card = cards[dealt++];
                card.revealed = k == j;
                state.tableauStacks[k].Add(card);
            }
        }
        state.stockCards = cards.GetRange(dealt, cards.Count - dealt);
        foreach (Card card in state.stockCards) {
            card.revealed = false;
        }
        state.wasteCards = new List<Card>();
        state.foundationStacks = new Stack<Card>[4];
        for (int i = 0; i < 4; i++) {
            state.foundationStacks[i] = new Stack<Card>();
        }
        return state;
    }

    private static void RunMove(GameState state, CardAction action) {
        List<Card> moving = new List<Card>();
        if (action.origin == CardPlaceType.Tableau) {
            List<Card> column = state.tableauStacks[action.originIndex.col];
            moving = column.GetRange(action.originIndex.row, column.Count - action.originIndex.row);
            column.RemoveRange(action.originIndex.row, moving.Count);
            if (column.Count > 0) {
                column[column.Count - 1].revealed = true;
            }
        } else if (action.origin == CardPlaceType.Waste) {
            moving.Add(state.wasteCards[state.wasteCards.Count - 1]);
            state.wasteCards.RemoveAt(state.wasteCards.Count - 1);
        } else if (action.origin == CardPlaceType.Foundation) {
            moving.Add(state.foundationStacks[action.originIndex.col].Pop());
        }

        if (action.target == CardPlaceType.Tableau) {
            state.tableauStacks[action.targetIndex.col].AddRange(moving);
        } else {
            state.foundationStacks[action.targetIndex.col].Push(moving[0]);
        }
    }

    private static void Draw(GameState state) {
        if (state.stockCards.Count > 0) {
            int count = GameOptions.options.draw3 ? Math.Min(3, state.stockCards.Count) : 1;
            for (int i = 0; i < count; i++) {
                state.stockCards[i].revealed = true;
                state.wasteCards.Add(state.stockCards[i]);
            }
            state.stockCards.RemoveRange(0, count);
        } else {
            foreach (Card card in state.wasteCards) {
                card.revealed = false;
            }
            state.stockCards = state.wasteCards;
            state.wasteCards = new List<Card>();
            state.reuseStockTimes++;
        }
    }

    private static bool IsWon(GameState state) {
        foreach (Stack<Card> stack in state.foundationStacks) {
            if (stack.Count != 13) {
                return false;
            }
        }
        return true;
    }
}
