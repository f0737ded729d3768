/*
 * Four states of a screen: transitioning on, active, transitioning off, hidden.
 */
namespace PokeTD
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
