/*
 * Delegate signature for handlers of a click event.
 */
namespace PokeTD
{
    public delegate void ClickedEventArgsHandler(object sender, ClickedEventArgs e);
}
