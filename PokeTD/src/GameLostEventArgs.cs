/*
 * Delegate signature for handlers of the game-lost event.
 */
namespace PokeTD
{
    public delegate void GameLostEventHandler(object sender, GameLostEventArgs e);
}
