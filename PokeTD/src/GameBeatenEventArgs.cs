/*
 * Delegate signature for handlers of the game-beaten event.
 */
namespace PokeTD
{
    public delegate void GameBeatenEventHandler(object sender, GameBeatenEventArgs e);
}
