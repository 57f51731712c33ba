/*
 * Declares CreateData, a class with no members or behaviour.
 */
using FactorySystem;
using ItemSystem;
using MenuSystem;
using PlayerSystem;
using UnityEngine;

namespace Utilities
{
    public class CreateData
    {}
}
