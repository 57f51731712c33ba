/*
 * On each enable, fetches the Animator and restarts its current base-layer state at a random
 * normalized time from 0 to 1; without an Animator nothing plays.
 */
using UnityEngine;

/*
 * 애니메이션과 상관없이 모두 랜덤 프레임으로 플레이한다.
 */
public class AnimationFrameRandomizer : MonoBehaviour
{
    private Animator _animator = null;
    private string _animationName = null;

    private void OnEnable()
    {
        _animator = gameObject.GetComponent<Animator>();
        PlayAnimation();
    }

    private void PlayAnimation()
    {
        if (_animator != null)
        {
            _animator.Play(_animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, Random.Range(0f, 1f));
        }
    }
}
