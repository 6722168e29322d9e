/*
 * One move of the game, kept on the undo stack: cards go from origin at originIndex to target at
 * targetIndex, or the stock is used, popping popCount cards (RunStockAction records how many it
 * really drew).
 */
using System;

[Serializable]
public class CardAction {
    public CardPlaceType origin;
    public CardIndex originIndex;
    public CardPlaceType target;
    public CardIndex targetIndex;
    public CardActionType type;
    public int popCount;

    public CardAction(CardPlaceType origin, CardIndex originIndex, CardPlaceType target, CardIndex targetIndex)
        : this(origin, originIndex, target, targetIndex, CardActionType.MoveCard) {
    }

    public CardAction(CardPlaceType origin, CardIndex originIndex, CardPlaceType target, CardIndex targetIndex, CardActionType type) {
        this.origin = origin;
        this.originIndex = originIndex;
        this.target = target;
        this.targetIndex = targetIndex;
        this.type = type;
    }

    public CardAction(CardActionType type, int popCount) {
        this.type = type;
        this.popCount = popCount;
    }
}
