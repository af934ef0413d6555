/// <summary>
/// Lists ways an attack can land; DEFAULT is 0 and the rest follow as 1 to 4.
/// </summary>
public enum AttackMethod
{
    DEFAULT = 0,
    FALL,
    EXPLOSION,
    MINE,
    TURRET,
}
