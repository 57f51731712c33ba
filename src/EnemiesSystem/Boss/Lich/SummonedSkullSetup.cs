/*
 * Fades a summoned skull's Live2D model in and applies the stats chosen by the summoner. Setup
 * sets opacity to 0, tweens it to 1 over the given duration, and passes summonStat to the
 * EnemyMockingStatusController on the parent object. OnEnable restores full opacity for skulls
 * spawned without Setup, and OnDisable cancels the fade.
 */
using EntitySystem;
using Utilities;
using Live2D.Cubism.Rendering;

namespace EnemiesSystem.Boss.Lich
{
    public class SummonedSkullSetup : UnityEngine.MonoBehaviour
    {
        private int _leanTweenSetupId;
        
        public void OnEnable()
        {
            GetComponent<CubismRenderController>().Opacity = 1;
            
        }

        public void Setup(float duration, EnemyStatStruct summonStat)
        {
            CubismRenderController rendererController = GetComponent<CubismRenderController>();
            rendererController.Opacity = 0;
            _leanTweenSetupId = LeanTween.value(0, 1, duration)
                .setOnUpdate((float opacity) =>
                {
                    rendererController.Opacity = opacity;
                })
                .id;
            // The stats live on the parent, so this component must sit on a child of the enemy
            // root, which is where the summoner looks with GetComponentInChildren.
            transform.parent.GetComponent<EnemyMockingStatusController>().SetStat(summonStat);
        }

        public void OnDisable()
        {
            // Stops an unfinished fade from writing opacity after the skull is disabled.
            LeanTweenHelper.CheckAndCancelLeanTween(_leanTweenSetupId);
            LeanTween.alpha(gameObject, 0f,0f);
        }
    }
}
