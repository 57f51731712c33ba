/*
 * Five Puppeteer attack kinds, chosen through PuppeteerAttackPatternDetail.AttackEnum.
 */
namespace EnemiesSystem.Boss.Puppeteer
{
  public enum PuppeteerAttackEnum
    {
        StagePlay,
        StageLiner,
        PuppetSpawn,
        ControlShot,
        DollRush
    }
}
