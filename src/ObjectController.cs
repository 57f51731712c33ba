/*
 * Fades a sprite and its child sprites and particle systems to a partial alpha while the player
 * touches the collider manager and this sprite draws in front of the player, then fades them back
 * to full. Awake caches every renderer colour and particle start colour. Update starts a tween
 * only when the fade state changes, and ChangeAlpha applies each tweened value over the cached
 * colours. OnDisable cancels the tween and restores those colours, so a re-enabled object starts
 * opaque.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectController : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private ColliderManager colliderManager;
    [SerializeField]
    private float alpha;

    /// <summary>
    /// True while the object is at full opacity or fading toward it; Update checks it so it starts
    /// a tween only on a change of state.
    /// </summary>
    private bool _isFadeIn;
    private float _fadeDuration = 0.25f;
    /// <summary>
    /// Id of the running fade tween. It is cancelled before a new one starts, so a new fade
    /// replaces the old one instead of both writing the alpha.
    /// </summary>
    private int _fadeLeanTweenId;
    private List<SpriteRenderer> _spriteRendererList = new List<SpriteRenderer>();
    private List<ParticleSystem> _particleSystemList = new List<ParticleSystem>();
    /// <summary>
    /// Parallel to _spriteRendererList: the colour at index i was read from the renderer at index
    /// i.
    /// </summary>
    private List<Color> _spriteDefaultColor = new List<Color>();
    private List<Color> _particleDefaultColor = new List<Color>();
    private Color _parentSpriteDefaultColor;

    private void Awake()
    {
        // GetComponentsInChildren also returns spriteRenderer itself, so the parent is in this
        // list and its cached alpha is scaled by the loop in ChangeAlpha as well.
        _spriteRendererList = spriteRenderer.GetComponentsInChildren<SpriteRenderer>().ToList();
        _particleSystemList = spriteRenderer.GetComponentsInChildren<ParticleSystem>().ToList();
        _parentSpriteDefaultColor = spriteRenderer.color;
        foreach (var item in _spriteRendererList)
        {
            _spriteDefaultColor.Add(item.color);
        }
        foreach (var item in _particleSystemList)
        {
            _particleDefaultColor.Add(item.main.startColor.color);
        }
        _isFadeIn = true;

        // A serialized alpha of 0 is treated as unset and replaced by 0.65.
        if (alpha == 0)
        {
            alpha = .65f;
        }
    }

    private void Update()
    {
        if (colliderManager == null)
        {
            return;
        }

        if (colliderManager.GetIsPlayerHit())
        {
            // A higher sorting order than the player's check point means this sprite draws over
            // the player, so it fades out to reveal them.
            if (spriteRenderer.sortingOrder > Utilities.ConstantData.playerCheckPosition.sortingOrder)
            {
                if (_isFadeIn)
                {
                    FadeOut();
                }
            }
            else
            {
                if (!_isFadeIn)
                {
                    FadeIn();
                }
            }
        }
        else
        {
            if (!_isFadeIn)
            {
                FadeIn();
            }
        }
    }

    private void FadeOut()
    {
        _isFadeIn = false;
        Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_fadeLeanTweenId);
        _fadeLeanTweenId = LeanTween.value(1, alpha, _fadeDuration).setOnUpdate(ChangeAlpha).id;
    }

    private void ChangeAlpha(float value)
    {
        spriteRenderer.color = new Color(_parentSpriteDefaultColor.r, _parentSpriteDefaultColor.g, _parentSpriteDefaultColor.b, value);
        for (int i = 0; i < _spriteRendererList.Count; i++)
        {
            var color = _spriteDefaultColor[i];
            // Child alphas are multiplied by the tween value rather than replaced, so a child
            // cached at 0.5 ends at 0.325 when fading to 0.65.
            _spriteRendererList[i].color = new Color(color.r,
                color.g,
                color.b,
                color.a * value);
        }
        for (int i = 0; i < _particleSystemList.Count; i++)
        {
            var color = _particleDefaultColor[i];
            // The start colour has to be copied out, changed and assigned back through main for
            // the particle system to use the new colour.
            var main = _particleSystemList[i].main;
            var startColor = main.startColor;
            startColor.color = new Color(color.r,
                color.g,
                color.b,
                color.a * value);
            main.startColor = startColor;
        }
    }

    private void FadeIn()
    {
        _isFadeIn = true;
        Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_fadeLeanTweenId);
        _fadeLeanTweenId = LeanTween.value(alpha, 1, _fadeDuration).setOnUpdate(ChangeAlpha).id;
    }

    private void OnDisable()
    {
        spriteRenderer.color = _parentSpriteDefaultColor;
        Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_fadeLeanTweenId);
        for (int i = 0; i < _spriteRendererList.Count; i++)
        {
            var color = _spriteDefaultColor[i];
            _spriteRendererList[i].color = new Color(color.r,
                color.g,
                color.b,
                color.a);
        }
        for (int i = 0; i < _particleSystemList.Count; i++)
        {
            var color = _particleDefaultColor[i];
            var main = _particleSystemList[i].main;
            var startColor = main.startColor;
            startColor.color = new Color(color.r,
                color.g,
                color.b,
                color.a);
            main.startColor = startColor;
        }
        // Reset so that, after the object is re-enabled, Update does not start a fade-in on
        // colours that are already opaque.
        _isFadeIn = true;
    }
}
