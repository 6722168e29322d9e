/*
 * Computes one suggested move for a solitaire layout from the tableau columns, stock, waste and
 * foundation stacks, and never changes them. GetNextHintAction runs a fixed series of searches in
 * priority order and returns the first CardAction any of them produces. GetMagicMoveAction instead
 * looks for any card that could go straight onto a foundation, even a face-down card or one buried
 * in the stock or waste. All searches share two rules. CanAppendCard covers tableau building:
 * alternating colour, one rank lower, and only a king on an empty column. MoveToFoundationIndex
 * covers foundation building: same suit, one rank higher, and an ace on an empty stack. Each
 * CardIndex pairs a position inside a pile with the pile number, and a destination position is the
 * pile's current count. Null means no move was found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayStrategy {
    // Get next game magic action
    public static CardAction GetMagicMoveAction(List<Card>[] tableauStacks, List<Card> stockCards, List<Card> wasteCards, Stack<Card>[] foundationStacks) {
        // Magic Move to Foundation from hidden tableau cards
        for(int rowID = 0; rowID < tableauStacks.Length; rowID ++) {
            List<Card> rowCards = tableauStacks[rowID];

            for(int cardID = 0; cardID < rowCards.Count; cardID ++) {
                Card card = rowCards[cardID];

                // Face-down cards lie below the face-up run, so the first revealed card ends this
                // column's scan. Only hidden cards are tried in this first pass.
                if(card.revealed) {
                    break;
                } else {
                    CardIndex index = MoveToFoundationIndex(foundationStacks, card);
                    
                    if(index != null) {
                        // The source is the hidden card's own position, so position 2 in column 4
                        // gives CardIndex(2, 4).
                        return new CardAction(CardPlaceType.Tableau, new CardIndex(cardID, rowID), CardPlaceType.Foundation, index, CardActionType.MagicMove);
                    }
                }
            }
        }

        // Magic Move to Foundation from stock
        for(int drawID = 0; drawID < stockCards.Count; drawID ++) {
            // Any stock card qualifies, not just the next one to be drawn. The pile number is
            // always 0 because there is a single stock.
            Card card = stockCards[drawID];
            CardIndex index = MoveToFoundationIndex(foundationStacks, card);
            if(index != null) {
                return new CardAction(CardPlaceType.Stock, new CardIndex(drawID, 0), CardPlaceType.Foundation, index, CardActionType.MagicMove);
            }
        }

        // Magic Move to Foundation from waste
        for(int wasteID = 0; wasteID < wasteCards.Count; wasteID ++) {
            // Any waste card qualifies here, not only the top one.
            Card card = wasteCards[wasteID];
            CardIndex index = MoveToFoundationIndex(foundationStacks, card);
            if(index != null) {
                return new CardAction(CardPlaceType.Waste, new CardIndex(wasteID, 0), CardPlaceType.Foundation, index, CardActionType.MagicMove);
            }
        } 

        // Magic Move to Foundation
        for(int rowID = 0; rowID < tableauStacks.Length; rowID ++) {
            List<Card> rowCards = tableauStacks[rowID];
            // Exposed column tops are tried last, so one is chosen only when no hidden, stock or
            // waste card fits a foundation.
            int lastIndex = rowCards.Count - 1;
            
            // An empty column has lastIndex -1 and is skipped.
            if(lastIndex >= 0) {
                Card card = rowCards[lastIndex];
                CardIndex index = MoveToFoundationIndex(foundationStacks, card);
                CardActionType type = CardActionType.MagicMove;
                // If the card beneath is face-down, the move is tagged MagicMoveAndReveal so the
                // caller knows a card will be exposed.
                if(rowCards.Count >= 2) {
                    if(rowCards[rowCards.Count - 2].revealed == false) {
                        type = CardActionType.MagicMoveAndReveal;
                    }
                }

                if(index != null) {
                    return new CardAction(CardPlaceType.Tableau, new CardIndex(lastIndex, rowID), CardPlaceType.Foundation, index, type);
                }
            }
        }

        // Reached only when no card anywhere fits a foundation.
        return null;
    }

    // Get next game hint    
    public static CardAction GetNextHintAction(List<Card>[] tableauStacks, List<Card> stockCards, List<Card> wasteCards, Stack<Card>[] foundationStacks) {
        // Searches run in this order: a move that reveals a face-down card directly; a preparatory
        // move that makes such a reveal possible; moving an all-face-up column; a column top to a
        // foundation; the waste top to a foundation; the waste top to a column; and finally a
        // same-colour swap that frees a card a foundation needs. The first non-null result wins.
        CardAction unvealHintAction = GetUnvealHintAction(tableauStacks, foundationStacks);
        if(unvealHintAction != null) {
            return unvealHintAction;
        }
        
        unvealHintAction = GetIndirectUnvealHintAction(tableauStacks, foundationStacks, wasteCards);
        if(unvealHintAction != null) {
            return unvealHintAction;
        }

        unvealHintAction = GetEmptyTableauHintAction(tableauStacks, foundationStacks);
        if(unvealHintAction != null) {
            return unvealHintAction;
        }

        // Tableau -> Foundation
        for(int rowID = 0; rowID < tableauStacks.Length; rowID ++) {
            List<Card> rowCards = tableauStacks[rowID];

            if(rowCards.Count > 0) {
                Card card = rowCards[rowCards.Count - 1];

                // The move is tagged MoveAndReveal when the card left on top would be face-down.
                CardActionType type = CardActionType.MoveCard;
                if(rowCards.Count > 1) {
                    if(rowCards[rowCards.Count - 2].revealed == false) {
                        type = CardActionType.MoveAndReveal;
                    }
                }

                // Only the top card of each column is considered, since foundations take single
                // cards.
                CardIndex index = MoveToFoundationIndex(foundationStacks, card);
                if(index != null) {
                    return new CardAction(CardPlaceType.Tableau, new CardIndex(rowCards.Count - 1, rowID), CardPlaceType.Foundation, index, type);
                }
            }
        }

        // Waste -> Foundation
        if(wasteCards.Count > 0) {
            // Only the top waste card is playable, so it is the only one checked.
            Card card = wasteCards[wasteCards.Count - 1];
            CardIndex index = MoveToFoundationIndex(foundationStacks, card);
            if(index != null) {
                return new CardAction(CardPlaceType.Waste, new CardIndex(wasteCards.Count - 1, 0), CardPlaceType.Foundation, index, CardActionType.MoveCard);
            }

            // Waste -> Tableau
            for(int rowID = 0; rowID < tableauStacks.Length; rowID ++) {
                List<Card> rowCards = tableauStacks[rowID];
                // A null lastCard stands for an empty column, where CanAppendCard accepts only a
                // king.
                Card lastCard = null;
                if(rowCards.Count > 0) {
                    lastCard = rowCards[rowCards.Count - 1]; 
                }
                if(CanAppendCard(lastCard, card)) {
                    // The destination position is rowCards.Count, the slot just past the column's
                    // current top.
                    return new CardAction(CardPlaceType.Waste, new CardIndex(wasteCards.Count - 1, 0), CardPlaceType.Tableau, new CardIndex(rowCards.Count, rowID), CardActionType.MoveCard);
                }
            }
        }

        // Indirect
        unvealHintAction = GetMoveToFoundationIndirect(tableauStacks, foundationStacks);
        if(unvealHintAction != null) {
            return unvealHintAction;
        }

        // Null tells the caller that no hint exists.
        return null;
    }

    // Check card can connect
    public static bool CanAppendCard(Card c, Card a) {
        // c is the top card of the target pile (null when the pile is empty), and a is the card
        // being placed. For example, a revealed red 8 accepts a black 7 because the colours differ
        // and 8 == 7 + 1. A face-down target always rejects.
        if(c == null) {
            return a.IsKing();
        } else {
            return c.revealed && c.IsBlack() != a.IsBlack() && c.value == a.value + 1;
        }
    }

    // Get frist foundation stack can connect
    public static CardIndex MoveToFoundationIndex(Stack<Card>[] foundationStacks, Card card) {
        // The first foundation that accepts the card wins. If several stacks are empty, an ace
        // goes to the lowest-numbered one.
        for(int foundationID = 0; foundationID < foundationStacks.Length; foundationID ++) {
            Stack<Card> foundationCards = foundationStacks[foundationID];
            bool isValid = false;
            if(foundationCards.Count > 0) {
                Card peak = foundationCards.Peek();
                isValid = (peak.suit == card.suit) && (peak.value + 1 == card.value);
            } else {
                isValid = card.IsAce();
            }
            if(isValid) {
                // The position is the stack's count, the slot the card would fill. For example,
                // foundation 2 holding three cards returns CardIndex(3, 2).
                return new CardIndex(foundationCards.Count, foundationID);
            }
        }
        return null;
    }

    // Get tableau -> tableau and foundation action
    private static CardAction GetUnvealHintAction(List<Card>[] tableauStacks, Stack<Card>[] foundationStacks) {
        // Only columns whose bottom card is face-down are considered, because only they still have
        // something to reveal.
        for(int rowID = 0; rowID < tableauStacks.Length; rowID ++) {
            List<Card> rowCards = tableauStacks[rowID];
            
            if(rowCards.Count > 0) {
                if(rowCards[0].revealed == false) {
                    int firstOtherCardIndex = 0;
                    // Finds the first face-up card, which is the root of the run that would move
                    // as a unit.
                    for(int cardID = 0; cardID < rowCards.Count; cardID ++) {
                        if(rowCards[cardID].revealed) {
                            firstOtherCardIndex = cardID;
                            break;
                        }
                    }
                    Card movingCard = rowCards[firstOtherCardIndex];

                    // tableau -> card on top foundation stack
                    if(firstOtherCardIndex == (rowCards.Count - 1)) {
                        for(int foundationID = 0; foundationID < foundationStacks.Length; foundationID ++) {
                            Stack<Card> foundationCards = foundationStacks[foundationID];
                            bool isValid = false;
                            if(foundationCards.Count > 0) {
                                Card peak = foundationCards.Peek();
                                isValid = (peak.suit == movingCard.suit) && (peak.value + 1 == movingCard.value);
                            } else {
                                isValid = movingCard.IsAce();
                            }
                            
                            if(isValid) {
                                return new CardAction(CardPlaceType.Tableau, new CardIndex(rowCards.Count - 1, rowID), CardPlaceType.Foundation, new CardIndex(foundationCards.Count, foundationID), CardActionType.MoveAndReveal);
                            }
                        }            
                    }

                    // tableau -> card connect tableau
                    for(int destID = 0; destID < tableauStacks.Length; destID ++) {
                        // The run's own column is never its destination.
                        if(destID == rowID) {
                            continue;
                        }
                        List<Card> destCards = tableauStacks[destID];
                        Card lastCard = null;
                        if(destCards.Count > 0) {
                            lastCard = destCards[destCards.Count - 1]; 
                        }
                        // The whole run, starting at its root, moves onto any other column whose
                        // top accepts the root. An empty column accepts only a king root.
                        if(CanAppendCard(lastCard, movingCard)) {
                            return new CardAction(CardPlaceType.Tableau, new CardIndex(firstOtherCardIndex, rowID), CardPlaceType.Tableau, new CardIndex(destCards.Count, destID), CardActionType.MoveAndReveal);
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same run-root search as GetUnvealHintAction. Here it looks for a move that gives
    /// the run root somewhere to go, so that a later move can expose the hidden card beneath it.
    /// </summary>
    private static CardAction GetIndirectUnvealHintAction(List<Card>[] tableauStacks, Stack<Card>[] foundationStacks, List<Card> wasteCards) {
        for(int rowID = 0; rowID < tableauStacks.Length; rowID ++) {
            List<Card> rowCards = tableauStacks[rowID];

            if(rowCards.Count > 0) {
                if(rowCards[0].revealed == false) {
                    int firstOtherCardIndex = 0;
                    for(int cardID = 0; cardID < rowCards.Count; cardID ++) {
                        if(rowCards[cardID].revealed) {
                            firstOtherCardIndex = cardID;
                            break;
                        }
                    }
                    Card movingCard = rowCards[firstOtherCardIndex];

                    // waste -> card connect tableau
                    if(wasteCards.Count > 0) {
                        Card card = wasteCards[wasteCards.Count - 1];
                        // The waste top is checked as a target: if it could hold the run root, the
                        // hint moves it onto another column where it fits, and the run can follow
                        // onto it afterwards.
                        if(CanAppendCard(card, movingCard)) {
                            for(int destID = 0; destID < tableauStacks.Length; destID ++) {
                                if(destID == rowID) {
                                    continue;
                                }
                                List<Card> destCards = tableauStacks[destID];
                                Card lastCard = null;
                                if(destCards.Count > 0) {
                                    lastCard = destCards[destCards.Count - 1]; 
                                }
                                if(CanAppendCard(lastCard, card)) {
                                    return new CardAction(CardPlaceType.Waste, new CardIndex(wasteCards.Count - 1, 0), CardPlaceType.Tableau, new CardIndex(destCards.Count, destID), CardActionType.MoveCard);
                                }
                            }
                        }
                    }

                    // foundation -> card connect tableau
                    for(int foundationID = 0; foundationID < foundationStacks.Length; foundationID ++) {
                        Stack<Card> foundationCards = foundationStacks[foundationID];
                        // The same idea applies to a foundation's top card. Pulling it back onto a
                        // column gives the run root a place to land.
                        if(foundationCards.Count > 0 && CanAppendCard(foundationCards.Peek(), movingCard)) {
                            Card peak = foundationCards.Peek();
                            for(int destID = 0; destID < tableauStacks.Length; destID ++) {
                                if(destID == rowID) {
                                    continue;
                                }
                                List<Card> destCards = tableauStacks[destID];
                                Card lastCard = null;
                                if(destCards.Count > 0) {
                                    lastCard = destCards[destCards.Count - 1]; 
                                }
                                if(CanAppendCard(lastCard, peak)) {
                                    return new CardAction(CardPlaceType.Foundation, new CardIndex(foundationCards.Count - 1, foundationID), CardPlaceType.Tableau, new CardIndex(destCards.Count, destID), CardActionType.MoveCard);
                                }
                            }
                        }
                    }

                    // card up used to connect tableau -> card connect tableau
                    if(firstOtherCardIndex + 1 < rowCards.Count) {
                        Card nextCard = rowCards[firstOtherCardIndex + 1];
                        CardIndex foundIndex = MoveToFoundationIndex(foundationStacks, movingCard);
                        if(foundIndex != null) {
                            for(int destID = 0; destID < tableauStacks.Length; destID ++) {
                                if(destID == rowID) {
                                    continue;
                                }
                                List<Card> destCards = tableauStacks[destID];
                                // Only non-empty destinations are allowed here, so this case never
                                // suggests a move onto an empty column.
                                if(destCards.Count > 0 && CanAppendCard(destCards[destCards.Count - 1], nextCard)) {
                                    return new CardAction(CardPlaceType.Tableau, new CardIndex(firstOtherCardIndex + 1, rowID), CardPlaceType.Tableau, new CardIndex(destCards.Count, destID), CardActionType.MoveCard);
                                }
                            }
                        }
                    }
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// Handles columns that hold no hidden cards at all, so moving all of their cards leaves the
    /// column empty.
    /// </summary>
    private static CardAction GetEmptyTableauHintAction(List<Card>[] tableauStacks, Stack<Card>[] foundationStacks) {
        for(int rowID = 0; rowID < tableauStacks.Length; rowID ++) {
            List<Card> rowCards = tableauStacks[rowID];
            if(rowCards.Count > 0) {
                Card firstCard = rowCards[0];
                if(firstCard.revealed == false) {
                    continue;
                }

                // A lone card goes to a foundation when one accepts it.
                if(rowCards.Count == 1) {
                    for(int foundationID = 0; foundationID < foundationStacks.Length; foundationID ++) {
                        Stack<Card> cards = foundationStacks[foundationID];
                        bool isValid = false;
                        if(cards.Count > 0) {
                            Card peak = cards.Peek();
                            isValid = (peak.suit == firstCard.suit) && (peak.value + 1 == firstCard.value);
                        } else {
                            isValid = firstCard.IsAce();
                        }
                        
                        if(isValid) {
                            return new CardAction(CardPlaceType.Tableau, new CardIndex(rowCards.Count - 1, rowID), CardPlaceType.Foundation, new CardIndex(cards.Count, foundationID), CardActionType.MoveCard);
                        }
                    }
                }

                // Otherwise the whole column, from position 0, moves onto another column. Empty
                // destinations are skipped because the check sits inside the Count > 0 branch, so
                // a king-rooted column is never shifted from one empty space to another.
                for(int destID = 0; destID < tableauStacks.Length; destID ++) {
                    if(destID == rowID) {
                        continue;
                    }
                    List<Card> destCards = tableauStacks[destID];
                    Card lastCard = null;
                    if(destCards.Count > 0) {
                        lastCard = destCards[destCards.Count - 1]; 
                        if(CanAppendCard(lastCard, firstCard)) {
                            return new CardAction(CardPlaceType.Tableau, new CardIndex(0, rowID), CardPlaceType.Tableau, new CardIndex(destCards.Count, destID), CardActionType.MoveCard);
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// For each non-empty foundation, looks for the next rank it needs, buried under other cards,
    /// plus the same-colour card of that rank from another suit lying on top of a column. Moving
    /// the covering cards onto that twin frees the needed card.
    /// </summary>
    private static CardAction GetMoveToFoundationIndirect(List<Card>[] tableauStacks, Stack<Card>[] foundationStacks) {
        for(int foundationID = 0; foundationID < foundationStacks.Length; foundationID ++) {
            Stack<Card> cards = foundationStacks[foundationID];
            if(cards.Count == 0) {
                continue;
            }

            Card lastCard = cards.Peek();
            int selectedValue = lastCard.value + 1;

            CardIndex sameSuitFrom = null;
            CardIndex diffSuitTo = null;

            for(int rowID = 0; rowID < tableauStacks.Length; rowID ++) {
                List<Card> rowCards = tableauStacks[rowID];

                // Scans each column's face-up cards from the top down.
                for(int cardID = rowCards.Count - 1; cardID >= 0; cardID --) {
                    Card card = rowCards[cardID];
                    if(card.revealed == false) {
                        break;
                    } else if(card.value == selectedValue) {
                        if(card.IsBlack() == lastCard.IsBlack()) {
                            // sameSuitFrom points at the first card covering the needed card.
                            // diffSuitTo is the slot above an exposed twin. Example: the
                            // foundation top is hearts 5, hearts 6 is at position 4 of column 1
                            // with a black 5 on it, and diamonds 6 tops column 3 at position 2.
                            // The hint then moves CardIndex(5, 1) to CardIndex(3, 3).
                            if(card.suit == lastCard.suit && cardID < rowCards.Count - 1) {
                                sameSuitFrom = new CardIndex(cardID + 1, rowID);
                            } else if(card.suit != lastCard.suit && cardID == rowCards.Count - 1) {
                                diffSuitTo = new CardIndex(cardID + 1, rowID);
                            }
                        }
                        // Only the first card of the wanted rank in each column is examined,
                        // whether or not it qualifies.
                        break;
                    }
                }

                // Stops scanning columns once both ends of the move are known.
                if(sameSuitFrom != null && diffSuitTo != null) {
                    break;
                }
            }

            if(sameSuitFrom != null && diffSuitTo != null) {
                return new CardAction(CardPlaceType.Tableau, sameSuitFrom, CardPlaceType.Tableau, diffSuitTo, CardActionType.MoveCard);
            }
        }

        return null;
    }
}
