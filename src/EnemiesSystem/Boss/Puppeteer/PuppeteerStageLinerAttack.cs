/*
 * Runs the boss's multi-round beam attack. Each round picks a pattern from the arena's current
 * group, stretches a line renderer between paired link points, spawns a rotated, stretched damage
 * area between them, and fires aimed bullets on a repeating timer until the round ends. The
 * coroutine StartAttackingSequence drives the timeline, while LeanTween callbacks animate the link
 * growth and fade and keep the bullet loop going. Hits reported through OnHitTarget hurt the
 * player only during the damage window and outside the damageFrequency cooldown.
 * _currentLinkStruct holds the current round's spawned links and is emptied by
 * ClearCurrentPattern, which StopExecute also calls, so an interrupted attack leaves no areas
 * behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BulletSystem;
using CombatSystem;
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using QFSW.MOP2;
using UnityEngine;
using UnityEngine.AI;
using FactorySystem;
using AudioSystem;
using Utilities;
using Random = System.Random;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerStageLinerAttack : MonoBehaviour,IAttackBehavior
    {
        /// <summary>
        /// Fraction of the StageLiner animation to wait before spawning the areas. With a 1 s
        /// animation the areas appear at 0.56 s, while the delayed call switches back to Idle at
        /// the full 1 s.
        /// </summary>
        private const float _scaleAnimation = 0.56f;
        /// <summary>
        /// Links, areas and line renderers spawned for the current round. HandleSpawnArea fills it,
        /// the link tweens read it and ClearCurrentPattern empties it.
        /// </summary>
        private List<PuppeteerArenaCurrentlyLink> _currentLinkStruct = new List<PuppeteerArenaCurrentlyLink>();
        
        [Header("Round")]
        [SerializeField] private float delayBeforeAttack;
        [SerializeField] private float delayBeforeDealDamage;
        [SerializeField] private float delayAfterDealDamage;
        /// <summary>
        /// Cooldown in seconds between two area hits on the player.
        /// </summary>
        [SerializeField] private float damageFrequency;
        /// <summary>
        /// Number of rounds played. When it exceeds the pattern count, patterns are reused in the
        /// same random order.
        /// </summary>
        [SerializeField] private int roundCount;
        [SerializeField] private float roundDuration;
        [SerializeField] private float delayBetweenRound;
        
        [Header("Area")]
        [SerializeField] private float areaDamage;
        [SerializeField] private GameObject areaPrefab;
        [SerializeField] private Vector2 areaScale;
        [SerializeField] private GameObject particlePrefab;
        
        [Header("Bullet")]
        [SerializeField] private GameObject refSpawnPosition;
        [SerializeField] private GameObject bulletPrefab;
        [SerializeField] private float bulletDamage;
        /// <summary>
        /// Seconds between bullets; each shot schedules the next one.
        /// </summary>
        [SerializeField] private float bulletFrequency;

        private PuppeteerAttackController _attackController;
        private PuppeteerAnimationController _animationController;
        private PuppeteerArenaController _arenaController;
        private Coroutine _attackingSequence;
        
        /// <summary>
        /// _isAttacking and _isDealDamge must both be true, and _isOnCooldown false, for DealDamage
        /// to apply.
        /// </summary>
        private bool _isAttacking;
        private bool _isDealDamge;
        private bool _isOnCooldown;
        private NavMeshAgent _navMeshAgent;
        
        private int _damageLeanTweenId;
        private bool _isPlayerTouchArea;
        
        private int _animationLeanTweenId;
        
        private int _linkLeanTweenId;
        /// <summary>
        /// Gradient of the particle prefab. It is restored on each pooled line renderer before
        /// release, so a faded alpha does not carry into that renderer's next use.
        /// </summary>
        private Gradient _defaultLinkGradient;

        private int _shootLeanTweenId;
        
        private void Awake()
        {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            // Read from the prefab rather than a pooled instance, so the baseline is the unfaded
            // gradient.
            _defaultLinkGradient = particlePrefab.GetComponent<LineRenderer>().colorGradient;
        }

        /// <summary>
        /// Must be called before Execute, since StartAttackingSequence and StopExecute use these
        /// controllers. OnDisable only tears down once _attackController is set.
        /// </summary>
        public void Setup(PuppeteerAttackController attackController, PuppeteerAnimationController animationController, 
            PuppeteerArenaController arenaController)
        {
            _attackController = attackController;
            _animationController = animationController;
            _arenaController = arenaController;
        }

        public void Execute()
        {
            _isAttacking = true;

            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            // The agent stays disabled for the whole attack and is turned back on in StopExecute.
            _navMeshAgent.enabled = false;
            yield return new WaitForSeconds(delayBeforeAttack);

            var currentStruct = _arenaController.GetGroupStruct();
            var patternListLength = currentStruct.patternStructList.Length;

            // Never asks for more indices than there are patterns: with 5 rounds and 3 patterns, 3
            // indices are drawn.
            var itemCount = roundCount;
            if (patternListLength < roundCount)
            {
                itemCount = patternListLength;
            }
            
            // RandomHelper supplies itemCount pattern indices from the range bounded by 0 and
            // patternListLength, and each round looks up its pattern through this list.
            var randomIndexList = RandomHelper.GetRandomIntList(0, patternListLength, itemCount);
            
            for (var roundIndex = 0; roundIndex < roundCount; roundIndex++)
            {
                SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxPuppeteerBossFirebeam,ConstantData.player.transform);
                
                var animLength = _animationController.GetAnimationLength(PuppeteerAnimationEnum.StageLiner);
                _animationController.PlayAnimation(PuppeteerAnimationEnum.StageLiner);
                // The id is kept so StopExecute can cancel the return to Idle if the attack is
                // interrupted mid-animation.
                _animationLeanTweenId = LeanTween.delayedCall(animLength, () =>
                {
                    _animationController.PlayAnimation(PuppeteerAnimationEnum.Idle);
                }).id;

                yield return new WaitForSeconds(animLength * _scaleAnimation);

                // Rounds beyond the list wrap around. With 3 drawn indices, round 3 uses entry 0
                // and round 4 uses entry 1.
                var index = roundIndex;
                if (roundIndex >= patternListLength)
                {
                    index = roundIndex % patternListLength;
                }

                // Areas and line renderers are created before HandleLinkBase, so its tween has
                // entries in _currentLinkStruct to stretch. The bullet loop starts at the same
                // moment.
                HandleSpawnArea(currentStruct.patternStructList[randomIndexList[index]], randomIndexList[index]);
                HandleLinkBase();
                
                StartShootBullet();
                
                // During this wait the links grow to full length, because HandleLinkBase tweens
                // over the same delayBeforeDealDamage.
                yield return new WaitForSeconds(delayBeforeDealDamage);
                
                // Damage window: DealDamage ignores hits outside these roundDuration seconds.
                _isDealDamge = true;
                yield return new WaitForSeconds(roundDuration);
                _isDealDamge = false;
                
                // The fade tween runs for delayBeforeAttack seconds, while bullets keep firing for
                // delayAfterDealDamage.
                HandleFadeOutLink();
                
                yield return new WaitForSeconds(delayAfterDealDamage);
                
                StopShootBullet();
                
                // ClearCurrentPattern cancels whatever link tween is still running before
                // releasing the pooled objects.
                ClearCurrentPattern();
                yield return new WaitForSeconds(delayBetweenRound);
                
                // Each round ends with the stage-play move. It then waits the duration the attack
                // controller reports before the next round begins.
                _attackController.UseStagePlay();
                yield return new WaitForSeconds(_attackController.GetStagePlayDuration());
            }
            // Reached only if the coroutine was not stopped. StopExecute then tears down, and the
            // controller picks the next attack.
            OnFinishAttack();
        }

        private void StartShootBullet()
        {
            // Each call aims one bullet from the current spawn point at the player's position at
            // that moment, with a duration of 3.
            var spawnPos = refSpawnPosition.transform.position;
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxPuppeteerBossShoots,transform);
            
            var objPooler = MasterObjectPoolerHelper.GetNewObject(bulletPrefab.name, spawnPos);
            var script = objPooler.GetComponent<EnemyBulletController>();

            // Damage is bulletDamage times 1 plus the BossDamage corruption value over 100, so a
            // corruption value of 100 doubles it.
            script.SetupEnemyBullet(bulletDamage * (1 + 
                              ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage)
                                  .GetCurrentCorruptionValue() / 100),spawnPos,
                CombatHelper.GetPlayerPositionVector2(),duration:3);
                
            // Reschedules itself, forming a loop that ends only when StopShootBullet cancels the
            // stored id. Each call overwrites that id with the newest pending call.
            _shootLeanTweenId = LeanTween.delayedCall(bulletFrequency,StartShootBullet).id;
        }

        private void StopShootBullet()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_shootLeanTweenId);
        }

        private void DealDamage()
        {
            // Hits are ignored when there is no player, outside an attack, outside the damage
            // window, or during cooldown.
            if(!CombatHelper.GetIsHavePlayer() || _isAttacking == false || _isDealDamge == false || _isOnCooldown){return;}
            
            // Set before the damage is applied, so several overlapping areas in the same round
            // deal one hit per damageFrequency.
            _isOnCooldown = true;
            
            var playerActor = ConstantData.player.GetComponent<IActor>();
            playerActor.ReceiveDamage(areaDamage * (1 + 
                              ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage)
                                  .GetCurrentCorruptionValue() / 100));

            // The cooldown lifts after damageFrequency seconds. StopExecute cancels this call and
            // clears the flag directly.
            _damageLeanTweenId = LeanTween.delayedCall(damageFrequency, () =>
            {
                _isOnCooldown = false;
            }).id;
        }

        /// <summary>
        /// For each link pair in the pattern, reveals both link groups, spawns a damage area and a
        /// line renderer, and records them in _currentLinkStruct.
        /// </summary>
        private void HandleSpawnArea(PuppeteerArenaGroupPatternStruct patternStruct, int index)
        {
            var links = patternStruct.groupLinkStruct;

            foreach (var t in links)
            {
                var baseManager1 = t.linkGameObject1;
                var baseManager2 = t.linkGameObject2;
                
                baseManager1.GetLinkGroupGameObject().SetActive(true);
                baseManager2.GetLinkGroupGameObject().SetActive(true);

                var linkPos1 = baseManager1.GetLinkRefPosition();
                var linkPos2 = baseManager2.GetLinkRefPosition();

                // The area sits at the midpoint, is rotated from the first point toward the
                // second, and has its y scale multiplied by the gap. Points at (0,0) and (4,0)
                // give position (2,0) and 4 times the y scale.
                var areaPos = (linkPos1 + linkPos2) / 2;
                var gameObjPooler = MasterObjectPoolerHelper.GetNewObject(areaPrefab.name, areaPos);

                gameObjPooler.transform.rotation =
                    CombatHelper.GetRotationToTarget(linkPos1, linkPos2);
                gameObjPooler.transform.localScale = new Vector3(gameObjPooler.transform.localScale.x * areaScale.x,
                    gameObjPooler.transform.localScale.y * areaScale.y * Vector2.Distance(linkPos1, linkPos2),gameObjPooler.transform.localScale.z);
                
                var gameObjParticle = MasterObjectPoolerHelper.GetNewObject(particlePrefab.name, Vector2.zero);
                // The line starts with both ends on the first point, so it shows nothing until
                // OnLinkLengthChange extends it.
                gameObjParticle.GetComponent<LineRenderer>().SetPositions(new Vector3[]{linkPos1,linkPos1});

                var areaScript = gameObjPooler.GetComponent<PuppeteerStageLineController>();
                // Hands the area a reference to this behavior.
                areaScript.Setup(this);

                _currentLinkStruct.Add(new PuppeteerArenaCurrentlyLink
                {
                    linkGameObject1 = baseManager1,
                    linkGameObject2 = baseManager2,
                    areaGameObject = areaScript,
                    particleGameObject = gameObjParticle.GetComponent<LineRenderer>(),
                });
            }
        }

        private void HandleLinkBase()
        {
            // Tweens from 0 to 1 over delayBeforeDealDamage, growing every line from its first
            // point to its second.
            _linkLeanTweenId = LeanTween.value(0, 1, delayBeforeDealDamage).setOnUpdate(OnLinkLengthChange).id;
        }

        private void OnLinkLengthChange(float value)
        {
            foreach (var t in _currentLinkStruct)
            {
                // Endpoints are read again on each update, so the lines follow link points that
                // move while the tween runs.
                var pos1 = t.linkGameObject1.GetLinkRefPosition();
                var pos2 = t.linkGameObject2.GetLinkRefPosition();

                var linerDistance = pos2 - pos1;
        
                t.particleGameObject.SetPosition(0,pos1);
                // At value 0.5 the end sits halfway: pos1 (0,0) and pos2 (4,2) give (2,1).
                t.particleGameObject.SetPosition(1,pos1 + linerDistance * value);
            }
        }
        
        private void HandleFadeOutLink()
        {
            // Reuses _linkLeanTweenId, so ClearCurrentPattern cancels whichever link tween was
            // started last.
            _linkLeanTweenId = LeanTween.value(1, 0, delayBeforeAttack).setOnUpdate(OnLinkAlphaChange).id;
        }

        private void OnLinkAlphaChange(float value)
        {
            foreach (var t in _currentLinkStruct)
            {
                // A new Gradient is built and assigned on each update. It keeps the default colour
                // keys and sets both alpha keys to value, so the whole line fades evenly.
                var gradient = new Gradient();
                gradient.colorKeys = _defaultLinkGradient.colorKeys;
                gradient.alphaKeys = new[] { new GradientAlphaKey(value, 0.0f), new GradientAlphaKey(value, 1.0f) };
                
                t.particleGameObject.colorGradient = gradient;
            }
        }
        
        private void ClearCurrentPattern()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_linkLeanTweenId);
            
            foreach (var t in _currentLinkStruct)
            {
                t.linkGameObject1.GetLinkGroupGameObject().SetActive(false);
                t.linkGameObject2.GetLinkGroupGameObject().SetActive(false);
                t.areaGameObject.Release();
                // The area goes back to the pool and is also removed from the factory's bullet
                // list.
                FactoryController.instance.RemoveBulletFromList(t.areaGameObject);
                // Restoring the default gradient before release returns the pooled line renderer
                // at full opacity.
                t.particleGameObject.colorGradient = _defaultLinkGradient;
                t.particleGameObject.GetComponent<PoolableMonoBehaviour>().Release();
            }
            // Emptied so a later round or StopExecute does not touch released objects.
            _currentLinkStruct.Clear();
        }

        private void OnFinishAttack()
        {
            // StopExecute runs first, so state is reset before SetNextAttack hands control back.
            StopExecute();
            _attackController.SetNextAttack();
        }

        /// <summary>
        /// Can run with no attack in progress: the coroutine check skips the stop, and
        /// ClearCurrentPattern loops over an empty list.
        /// </summary>
        public void StopExecute()
        {
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }
            
            LeanTweenHelper.CheckAndCancelLeanTween(_damageLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_animationLeanTweenId);

            StopShootBullet();
            
            ClearCurrentPattern();

            _isPlayerTouchArea = false;
            _isAttacking = false;
            _isDealDamge = false;
            _isOnCooldown = false;
            // Re-enables the agent that was turned off at the start of StartAttackingSequence.
            _navMeshAgent.enabled = true;
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }
        
        /// <summary>
        /// Every reported hit is routed to DealDamage; the target and bullet arguments are not
        /// read.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            DealDamage();
        }
        
        /// <summary>
        /// The _attackController check skips teardown for an instance that was never set up.
        /// </summary>
        private void OnDisable()
        {
            if (_attackController != null)
            {
                StopExecute();
            }
        }
    }
}
