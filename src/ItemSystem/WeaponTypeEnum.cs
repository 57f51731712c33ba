/*
 * Five weapon kinds, from Bow at 0 to Knife at 4.
 */
namespace ItemSystem
{
    public enum WeaponTypeEnum {
        Bow,
        Sword,
        Wand,
        Shield,
        Knife
    }
}
