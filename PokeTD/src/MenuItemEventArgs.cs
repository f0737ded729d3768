/*
 * Delegate signature for handlers of menu item events.
 */
namespace PokeTD
{
    public delegate void MenuItemEventHandler(object Sender, MenuItemEventArgs e);
}
