/*
 * Serializable pairing of a GameObject with a ParentConstraint component.
 */
using System;
using UnityEngine;
using UnityEngine.Animations;

namespace Utilities
{
    [Serializable]
    public struct RefStruct
    {
        public GameObject refGameObject;
        public ParentConstraint parentConstraint;
    }
}
