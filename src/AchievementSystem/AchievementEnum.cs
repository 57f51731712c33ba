/*
 * Lists the achievement identifiers; no member has an explicit value, so each takes its
 * declaration position starting at 0.
 */
namespace AchievementSystem
{
  public enum AchievementEnum
  {
    /// <summary>
    /// Perfection is 0 and FirstTimer, the last of 23 members, is 22; inserting or reordering
    /// members shifts later values.
    /// </summary>
    Perfection,
    
    Hunter,
    
    Destroyer,
    
    Annihilator,
    
    ConstructionSite,
    
    FastestManAlive,
    
    OneGoldenRun,
    
    SkillMastering,
    
    MasterofArms,
    
    HighRoll,
    
    CanYouFeelMyHealth,
    
    IsThisALootBox,
    
    TheFirstStage,
    
    KeepThemComin,
    
    WhackedHell,
    
    Overflow,
    
    MultipleFaces,
    
    TheWayofZen,
    
    TheArmoury,
    
    SkillLearning,
    
    GettingStronger,
    
    MaximumPotential,
    
    FirstTimer
  }
}
