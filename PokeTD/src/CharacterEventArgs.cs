/*
 * Event arguments carrying one typed character, together with the delegate type for handlers that
 * receive them.
 */
namespace PokeTD
{
    public delegate void CharEnteredHandler(object sender, CharacterEventArgs e);

    public class CharacterEventArgs : System.EventArgs
    {
        private readonly char character;

        public CharacterEventArgs(char character)
        {
            this.character = character;
        }

        public char Character
        {
            get { return character; }
        }
    }
}
