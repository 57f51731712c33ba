/*
 * Gathers the player's skill controllers and drives them as one list. Awake adds each serialized
 * controller to _playerSkillList, and a controller's position in that list is treated as its
 * SkillTypeEnum value. UpdateSkillAttribute, TrySkillAttack and ConstantData.OwnSkillLevels all
 * index by that number. TrySkillAttack asks each owned skill to fire when enemies are near and
 * leaves cooldowns to each controller; ResetVariable clears them all. Two helpers pass
 * damage-prevention checks on to the mana shield and dark vile controllers.
 */
using System.Collections.Generic;
using System.Linq;
using MagicSystem;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;
using WeaponSystem;
using ConstantData = Utilities.ConstantData;

namespace SkillSystem
{
    public class PlayerSkillController : MonoBehaviour
    {
        /// <summary>
        /// Skill types that fire even when no enemy is in attack range.
        /// </summary>
        [SerializeField]
        private SkillTypeEnum[] ignoreCheckEnemyList;

        /// <summary>
        /// Each controller field must be assigned in the inspector. Awake adds them without checks,
        /// so an unassigned field becomes a null entry at its index.
        /// </summary>
        [SerializeField]
        private SwordAttackController swordAttackController;
        [SerializeField]
        private BowAttackController bowAttackController;
        [SerializeField]
        private WandAttackController wandAttackController;
        [SerializeField]
        private ShieldAttackController shieldAttackController;
        [SerializeField]
        private KnifeAttackController knifeAttackController;
        [SerializeField]
        private ThunderStrikeController thunderStrikeController;
        [SerializeField]
        private IceBlastController iceBlastController;
        [SerializeField]
        private WindCutterController windCutterController;
        [SerializeField]
        private FireBallController fireBallController;
        [SerializeField]
        private StoneBulletController stoneBulletController;
        [SerializeField]
        private ManaOrbController manaOrbController;
        [SerializeField]
        private AcidFieldController acidFieldController;
        [SerializeField]
        private StarFallController starFallController;
        [SerializeField]
        private LifeSeedController lifeSeedController;
        [SerializeField]
        private LightMissileController lightMissileControllerController;
        [SerializeField]
        private GroundShakeController groundShakeController;
        [SerializeField]
        private LightRayController lightRayController;
        [SerializeField]
        private ManaShieldController manaShieldController;
        [SerializeField]
        private DarkVileController darkVileController;
        [SerializeField]
        private StoneGazeController stoneGazeController;
        [SerializeField]
        private SparkArrowController sparkArrowController;
        [SerializeField]
        private SummonMeleeController summonMeleeController;
        [SerializeField]
        private SummonProjectileController summonProjectileController;
        [SerializeField]
        private AlchemistController alchemistController;
        [SerializeField]
        private LightningFieldController lightningFieldController;
        [SerializeField]
        private TornadoController tornadoController;
        [SerializeField]
        private GravityFieldController gravityFieldController;
        [SerializeField]
        private CompassWindController compassWindController;
        [SerializeField]
        private WindBoomerangController windBoomerangController;
        [SerializeField]
        private GarlicController garlicController;
        [SerializeField]
        private ShardController shardController;
        [SerializeField]
        private WhirlwindController whirlwindController;
        [SerializeField]
        private WispController wispController;
        [SerializeField]
        private BurningBulletController burningBulletController;
        [SerializeField]
        private LeafBladeController leafBladeController;
        [SerializeField]
        private DeathBladeController deathBladeController;
        [SerializeField]
        private MetalBladeController metalBladeController;
        [SerializeField]
        private SpiritController spiritController;
        [SerializeField]
        private BeamShotController beamShotController;
        [SerializeField]
        private StormController stormController;
        [SerializeField]
        private FlamethrowerController flamethrowerController;
        [SerializeField]
        private SlashController slashController;
        [SerializeField]
        private AbsoluteZeroController absoluteZeroController;
        [SerializeField]
        private ReverseCurveController reverseCurveController;
        [SerializeField]
        private FireRunController fireRunController;

        /// <summary>
        /// Filled once in Awake; index i holds the controller for skill type i.
        /// </summary>
        private List<IPlayerSkill> _playerSkillList = new List<IPlayerSkill>();

        /// <summary>
        /// The order of these Add calls sets each controller's index, so it has to follow the
        /// SkillTypeEnum order. The bow controller comes first and is index 0, ahead of the sword.
        /// Inserting or moving a line shifts every later skill to a different type.
        /// </summary>
        private void Awake()
        {
            _playerSkillList.Add(bowAttackController);
            _playerSkillList.Add(swordAttackController);
            _playerSkillList.Add(wandAttackController);
            _playerSkillList.Add(shieldAttackController);
            _playerSkillList.Add(knifeAttackController);
            
            // Magic skills follow the five weapon controllers, starting at index 5.
            _playerSkillList.Add(thunderStrikeController);
            _playerSkillList.Add(iceBlastController);
            _playerSkillList.Add(windCutterController);
            _playerSkillList.Add(fireBallController);
            _playerSkillList.Add(stoneBulletController);
            _playerSkillList.Add(manaOrbController);
            _playerSkillList.Add(acidFieldController);
            _playerSkillList.Add(starFallController);
            _playerSkillList.Add(lifeSeedController);
            _playerSkillList.Add(lightMissileControllerController);
            _playerSkillList.Add(groundShakeController);
            _playerSkillList.Add(lightRayController);
            _playerSkillList.Add(manaShieldController);
            _playerSkillList.Add(darkVileController);
            _playerSkillList.Add(stoneGazeController);
            _playerSkillList.Add(sparkArrowController);
            _playerSkillList.Add(summonMeleeController);
            _playerSkillList.Add(summonProjectileController);
            _playerSkillList.Add(alchemistController);
            _playerSkillList.Add(lightningFieldController);
            _playerSkillList.Add(tornadoController);
            _playerSkillList.Add(gravityFieldController);
            _playerSkillList.Add(compassWindController);
            _playerSkillList.Add(windBoomerangController);
            _playerSkillList.Add(garlicController);
            _playerSkillList.Add(shardController);
            _playerSkillList.Add(whirlwindController);
            _playerSkillList.Add(wispController);
            _playerSkillList.Add(burningBulletController);
            _playerSkillList.Add(leafBladeController);
            _playerSkillList.Add(deathBladeController);
            _playerSkillList.Add(metalBladeController);
            _playerSkillList.Add(spiritController);
            _playerSkillList.Add(beamShotController);
            _playerSkillList.Add(stormController);
            _playerSkillList.Add(flamethrowerController);
            _playerSkillList.Add(slashController);
            _playerSkillList.Add(absoluteZeroController);
            _playerSkillList.Add(reverseCurveController);
            _playerSkillList.Add(fireRunController);
        }

        /// <summary>
        /// Looks up the attribute for one skill type in ItemDataManager by its integer value and
        /// passes it to the controller at the same index. For the skills shown, the first such call
        /// also starts their initial delay.
        /// </summary>
        public void UpdateSkillAttribute(SkillTypeEnum skillTypeEnum)
        {
            var skillIndex = (int)skillTypeEnum;
            var skillAttribute = DataManagerSystem
                .ItemDataManager.Instance.GetSkillAttribute(skillIndex);
            _playerSkillList[skillIndex].UpdateSkillAttribute(skillAttribute);
        }
        
        /// <summary>
        /// Tries every skill in list order. OwnSkillLevels needs an entry for every list index.
        /// </summary>
        public void TrySkillAttack()
        {
            for (var i = 0; i < _playerSkillList.Count; i++)
            {
                // Level 0 means the skill is not owned, so it is skipped.
                if (ConstantData.OwnSkillLevels[i] == 0)
                {
                    continue;
                }
                
                // Types in the ignore list fire regardless. The rest need an enemy to exist and
                // one within attack range of the player's current position, and this check runs
                // again for each skill. The controllers shown return early from ExecuteSkill while
                // on cooldown, so calling them every time is harmless.
                if (ignoreCheckEnemyList.Contains((SkillTypeEnum) i) 
                    || (CombatSystem.CombatHelper.GetIsHaveEnemy() 
                        && CombatSystem.CombatHelper.GetIsHaveEnemyInAttackRange(CombatSystem.CombatHelper.GetPlayerPositionVector2())))
                    _playerSkillList[i].ExecuteSkill();
            }
        }
        
        /// <summary>
        /// Clears every controller, owned or not.
        /// </summary>
        public void ResetVariable()
        {
            foreach (var playerSkill in _playerSkillList)
            {
                playerSkill.ResetVariable();
            }
        }

        /// <summary>
        /// Returns whatever the mana shield controller reports.
        /// </summary>
        public bool HandleManaShieldPreventDamage()
        {
            return manaShieldController.HandleShieldPreventDamage();
        }

        /// <summary>
        /// Returns whatever the dark vile controller reports.
        /// </summary>
        public bool HandleDarkVilePreventDamage()
        {
            return darkVileController.HandleShieldPreventDamage();
        }
    }
}
