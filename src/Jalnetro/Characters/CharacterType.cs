namespace Jalnetro.Characters
{
    public enum CharacterType
    {
        Salsa,
    }

    /// <summary>
    /// The greet effect's path is cut from an animation path ending _male or _female by the length of these names,
    /// so they must stay 4 and 6 letters long.
    /// </summary>
    public enum CharacterSex
    {
        male,
        female,
    }
}
