namespace PokeTD
{
    public delegate void CharEnteredHandler(object sender, CharacterEventArgs e);
}
