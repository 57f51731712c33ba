/*
 * Spawns a ring of pooled knife objects around a pivot and spins that pivot every frame. Setup
 * stores the owner handed to each knife's damage controller. UpdateAttribute stores the skill
 * attribute and rebuilds the ring only when the knife count differs from its Amount. HandleOrbit
 * rotates the pivot by the stored Speed, so UpdateAttribute must run before it.
 */
using System.Collections.Generic;
using UnityEngine;
using SkillSystem;
using QFSW.MOP2;

public class KnifeOrbitController : PoolableMonoBehaviour
{
    [SerializeField]
    private GameObject centerRotate;
    [SerializeField]
    private GameObject knifeGameObject;
    [SerializeField]
    private float knifeDistance;
    [SerializeField]
    private float baseRotateAngle = 15;
    [SerializeField]
    private List<GameObject> _currentKnifeList = new List<GameObject>();

    private bool _isUpdating;
    private Utilities.IBulletOwner _bulletOwner;
    private SkillAttribute _skillAttribute;

    public void Setup(Utilities.IBulletOwner bulletOwner)
    {
        _bulletOwner = bulletOwner;
    }

    public void UpdateAttribute(SkillAttribute skillAttribute)
    {
        _skillAttribute = skillAttribute;
        CheckUpdateOrbit();
    }

    public void HandleOrbit()
    {
        if (_isUpdating)
        {
            return;
        }
        // Degrees per second are baseRotateAngle times Speed; with 15 and a speed of 2 the pivot
        // turns 30 degrees each second.
        centerRotate.transform.Rotate(0, 0, baseRotateAngle * _skillAttribute.MainAttribute.Speed * Time.deltaTime, Space.World);
    }

    private void CheckUpdateOrbit()
    {
        if (_isUpdating)
        {
            return;
        }
        if (_currentKnifeList.Count != _skillAttribute.MainAttribute.Amount)
        {
            UpdateOrbit();
        }
    }

    private void UpdateOrbit()
    {
        _isUpdating = true;
        ClearOldOrbit();
        var numberOfKnives = _skillAttribute.MainAttribute.Amount;
        // Integer division: 5 knives give a 72-degree step, while 7 give 51, leaving a slightly
        // wider gap before the first knife.
        int step = 360 / numberOfKnives;
        for (int i = 0; i < numberOfKnives; i++)
        {
            var knife = MasterObjectPooler.Instance.GetObject(knifeGameObject.name);
            knife.transform.SetParent(centerRotate.transform);
            knife.transform.localPosition = Vector3.zero;
            knife.transform.rotation = Quaternion.Euler(new Vector3(0, 0, step * i));
            // Translate works in the knife's own rotated axes, so this controller's up vector
            // scaled by knifeDistance becomes an outward offset along the knife's angle.
            knife.transform.Translate(transform.up * knifeDistance);
            knife.GetComponent<DamageEffectController>().Setup(_bulletOwner, 0, true);
            _currentKnifeList.Add(knife);
        }
        _isUpdating = false;
    }

    public void ClearOldOrbit()
    {
        foreach (var o in _currentKnifeList)
        {
            if (!CombatSystem.CombatHelper.GetIsHavePlayer())
            {
                Utilities.MaterialManager.Instance.SpawnParticleEffect(Utilities.ParticleEnum.Dust, o.transform.position);
            }
            o.GetComponent<PoolableMonoBehaviour>().Release();
        }
        // A new list replaces the old one so the released knives no longer count toward
        // CheckUpdateOrbit's comparison.
        _currentKnifeList = new List<GameObject>();
    }
}
