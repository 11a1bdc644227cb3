/*
 * Lists fifteen languages; implicit values run from zero in declaration order, so reordering
 * changes later members' numbers.
 */
namespace Core.ScriptableObjects
{
    public enum Language
    {
        Arabic,
        ChineseSimp,
        ChineseTrad,
        Dutch,
        English,
        French,
        FrenchCanadian,
        German,
        Italian,
        Japanese,
        Korean,
        Spanish,
        PortugueseBrazilian,
        Russian,
        Turkish
    }
}
