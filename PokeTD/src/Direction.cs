/*
 * Four movement directions with fixed numeric values; Creep stores one.
 */
namespace PokeTD
{
    public enum Direction
    {
        Left = 0,
        Right = 1,
        Up = 2,
        Down = 3,
    }
}
