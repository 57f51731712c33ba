/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

namespace Assets.Scripts.NintendoSystem
{
    public class NintendoInputHandler : MonoBehaviour
    {
    }
}
