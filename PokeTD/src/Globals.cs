/*
 * What the game's parts share: the content manager, the data of the running map, the message and
 * particle systems, and whether the menu music plays.
 */
using Microsoft.Xna.Framework.Content;

namespace PokeTD
{
    static class Globals
    {
        public static ContentManager Content;
        public static PokeData.TilesetDS tilesetDS;
        public static PokeData.WavesDS waveDS;
        public static MessageSystem MessageSystem;
        public static ParticleSystem ParticleSystem;
        public static bool mediaPlaying;
    }
}
