/*
 * The hint and magic searches of PlayStrategy, its two placement rules, and the deals that the
 * game's own strategy wins. Piles are written as deck strings (rank, then suit digit: 1 heart,
 * 2 diamond, 3 club, 4 spade); in a column, the cards before '|' lie face down.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

[Collection("Game state")]
public class StrategyTests
{
    private static List<Card> Pile(string deck, bool revealed)
    {
        List<Card> cards = Card.GetCardsFromDeck(deck);
        cards.ForEach(c => c.revealed = revealed);
        return cards;
    }

    private static List<Card>[] Tableau(params string[] columns)
    {
        return columns.Select(c => c.Contains('|') ? Pile(c.Split('|')[0], false).Concat(Pile(c.Split('|')[1], true)).ToList() : Pile(c, true)).ToArray();
    }

    private static Stack<Card>[] Foundations(params string[] stacks)
    {
        return stacks.Concat(Enumerable.Repeat("", 4 - stacks.Length)).Select(s => new Stack<Card>(Pile(s, true))).ToArray();
    }

    private static string Hint(List<Card>[] tableau, string waste, params string[] foundations)
    {
        return Text(PlayStrategy.GetNextHintAction(tableau, new List<Card>(), Pile(waste, true), Foundations(foundations)));
    }

    private static string Text(CardAction a)
    {
        return a == null ? "none" : $"{a.origin} {a.originIndex.row},{a.originIndex.col} > {a.target} {a.targetIndex.row},{a.targetIndex.col} {a.type}";
    }

    // The hint searches run in their order: reveal, make room for a reveal, empty a column, column
    // to foundation, waste to foundation, waste to column, free a card a foundation needs.
    [Fact]
    public void HintTakesTheFirstSearchThatFindsAMove()
    {
        Assert.Equal("Tableau 1,0 > Tableau 1,1 MoveAndReveal", Hint(Tableau("53|72", "84", "11"), "12"));
        Assert.Equal("Waste 0,0 > Tableau 1,1 MoveCard", Hint(Tableau("53|61", "81", "7362"), "74"));
        Assert.Equal("Tableau 0,2 > Tableau 1,1 MoveCard", Hint(Tableau("53|61", "81", "7362"), "12"));
        Assert.Equal("Tableau 1,0 > Foundation 1,1 MoveCard", Hint(Tableau("3422"), "11", "", "12"));
        Assert.Equal("Waste 1,0 > Foundation 1,0 MoveCard", Hint(Tableau("34"), "9322", "12"));
        Assert.Equal("Waste 1,0 > Tableau 1,0 MoveCard", Hint(Tableau("34"), "9322"));
        Assert.Equal("Tableau 1,0 > Tableau 1,1 MoveCard", Hint(Tableau("6154", "62"), "", "1121314151"));
        Assert.Equal("none", Hint(Tableau("6154", "63"), "", "1121314151"));
    }

    // Tableau building: alternating colour, one rank lower, a face-up target, only a king on an
    // empty column. Foundations: same suit one higher, an ace on the first empty stack.
    [Fact]
    public void CardsFitColumnsAndFoundationsByTheRules()
    {
        Card redEight = new Card(CardSuit.Heart, 8, true);
        Assert.True(PlayStrategy.CanAppendCard(redEight, new Card(CardSuit.Spade, 7, true)));
        Assert.False(PlayStrategy.CanAppendCard(redEight, new Card(CardSuit.Diamond, 7, true)));
        Assert.False(PlayStrategy.CanAppendCard(redEight, new Card(CardSuit.Club, 6, true)));
        Assert.False(PlayStrategy.CanAppendCard(new Card(CardSuit.Heart, 8, false), new Card(CardSuit.Spade, 7, true)));
        Assert.True(PlayStrategy.CanAppendCard(null, new Card(CardSuit.Club, 13, true)));
        Assert.False(PlayStrategy.CanAppendCard(null, new Card(CardSuit.Club, 12, true)));

        Stack<Card>[] foundations = Foundations("1121", "", "");
        Assert.Equal("2,0", Where(PlayStrategy.MoveToFoundationIndex(foundations, new Card(CardSuit.Heart, 3, true))));
        Assert.Equal("0,1", Where(PlayStrategy.MoveToFoundationIndex(foundations, new Card(CardSuit.Club, 1, true))));
        Assert.Null(PlayStrategy.MoveToFoundationIndex(foundations, new Card(CardSuit.Diamond, 3, true)));
    }

    private static string Where(CardIndex index)
    {
        return index.row + "," + index.col;
    }

    // The wand takes a face-down column card first, then any stock card, then any waste card, and
    // last a column's top card (revealing the one beneath).
    [Fact]
    public void MagicTakesHiddenThenStockThenWasteThenTopCards()
    {
        string Magic(string hidden, string stock, string waste)
        {
            return Text(PlayStrategy.GetMagicMoveAction(Tableau(hidden + "|72", "53|14"), Pile(stock, false), Pile(waste, true), Foundations()));
        }

        Assert.Equal("Tableau 1,0 > Foundation 0,0 MagicMove", Magic("5313", "9212", "1374"));
        Assert.Equal("Stock 1,0 > Foundation 0,0 MagicMove", Magic("53", "9212", "1374"));
        Assert.Equal("Waste 0,0 > Foundation 0,0 MagicMove", Magic("53", "92", "1374"));
        Assert.Equal("Tableau 1,1 > Foundation 0,0 MagicMoveAndReveal", Magic("53", "92", "74"));
        Assert.Equal("none", Text(PlayStrategy.GetMagicMoveAction(Tableau("53|72"), Pile("92", false), Pile("74", true), Foundations())));
    }

    // A winning deal is 52 face-down cards that the hint strategy plays to a win; the QUICK deal
    // lays it out as dealt, every tableau card face up, with the rest in the stock.
    [Fact]
    public void WinningDealsAreWonAndQuickDealsStartFaceUp()
    {
        List<Card> cards = Card.SovableCards(true);
        Assert.Equal(52, cards.Select(c => (c.suit, c.value)).Distinct().Count());
        Assert.All(cards, c => Assert.False(c.revealed));
        Assert.True(GameModeStrategy.PlayToWin(cards));

        GameState quick = GameModeStrategy.GenerateQuickModeGameState(cards);
        Assert.Equal(GameMode.Quick, quick.gameMode);
        Assert.Empty(quick.actions);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, quick.tableauStacks.Select(c => c.Count));
        Assert.Same(cards[27], quick.tableauStacks[6][6]);
        Assert.All(quick.tableauStacks.SelectMany(c => c), c => Assert.True(c.revealed));
        Assert.Equal(cards.Skip(28), quick.stockCards);
        Assert.All(quick.stockCards, c => Assert.False(c.revealed));
        Assert.Empty(quick.wasteCards);
        Assert.All(quick.foundationStacks, Assert.Empty);
    }
}
