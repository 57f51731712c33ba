/*
 * Five Lich attack kinds, chosen through LichAttackPatternDetail.AttackEnum.
 */
namespace EnemiesSystem.Boss.Lich
{
  public enum LichAttackEnum
    {
        CurveShot,
        DelayShot,
        Shotgun,
        SummonSkull,
        Teleport
    }
}
