/*
 * Seventeen creature types numbered 0 to 16; Creep casts its type1 and type2 columns to this enum.
 */
namespace PokeTD
{
    public enum Typ
    {
        Normal = 0,
        Feuer = 1,
        Wasser = 2,
        Pflanze = 3,
        Elektro = 4,
        Eis = 5,
        Kampf = 6,
        Gift = 7,
        Boden = 8,
        Flug = 9,
        Psycho = 10,
        Käfer = 11,
        Gestein = 12,
        Geist = 13,
        Drache = 14,
        Unlicht = 15,
        Stahl = 16,
    }
}
