namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// A card's own cost, HP and ATK, kept by DeckValidator before a deck type's rules change
    /// them and put back afterwards.
    /// </summary>
    public class BackUpCard
    {
        public int Cost { get; set; }
        public int HP { get; set; }
        public int ATK { get; set; }
    }
}
