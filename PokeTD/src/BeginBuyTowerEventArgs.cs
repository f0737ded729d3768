/*
 * Delegate signature for handlers of the event raised when buying a tower begins.
 */
namespace PokeTD
{
    public delegate void BeginBuyTowerEventHandler(object Sender, BeginBuyTowerEventArgs e);
}
