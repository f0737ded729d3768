/*
 * Delegate signature for handlers of key events carrying KeyEventArgs.
 */
namespace PokeTD
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}
