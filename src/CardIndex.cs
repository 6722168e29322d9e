/*
 * A place in a pile: row is the position inside the pile, col the pile's number (tableau column,
 * foundation stack, or 0 for the single waste and stock).
 */
using System;

[Serializable]
public class CardIndex {
    public int row;
    public int col;

    public CardIndex(int row, int col) {
        this.row = row;
        this.col = col;
    }
}
