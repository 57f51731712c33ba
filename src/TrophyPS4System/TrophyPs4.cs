/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using ItemSystem;
using MenuSystem;
using SaveSystem;
using UnityEngine;
using Utilities;

namespace TrophyPS4System
{
    public class TrophyPs4 : MonoBehaviour
    {

    }
}
