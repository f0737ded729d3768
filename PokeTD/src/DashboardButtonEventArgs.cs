/*
 * Delegate signature for handlers of dashboard button events.
 */
namespace PokeTD
{
    public delegate void DashboardButtonEventHandler(object Sender, DashboardButtonEventArgs e);
}
