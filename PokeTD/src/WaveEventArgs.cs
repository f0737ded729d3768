/*
 * Delegate signature for handlers of wave events.
 */
namespace PokeTD
{
    public delegate void WaveEventHandler(object Sender, WaveEventArgs e);
}
