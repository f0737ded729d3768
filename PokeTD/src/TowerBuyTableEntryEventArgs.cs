/*
 * Delegate signature for handlers of tower buy table entry events.
 */
namespace PokeTD
{
    public delegate void TowerBuyTableEntryEventHandler(object Sender, TowerBuyTableEntryEventArgs e);
}
