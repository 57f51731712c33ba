/*
 * Puppeteer animation identifiers; the teleport animations come in forward and Reverse pairs, and
 * the blank lines group members without changing values.
 */
namespace EnemiesSystem.Boss.Puppeteer
{
    public enum PuppeteerAnimationEnum
    {
        Idle,
        Dead,

        StageLiner,

        Teleport,
        TeleportReverse,

        TeleportShootStart,
        TeleportShootStartReverse,
        TeleportShootTp,
        TeleportShootTpReverse,


        SummonPuppet,

        DollRushStart,
        DollRushAction,
    }
}
