/*
 * Empty plain C# class that declares no fields, methods or behavior.
 */
using EntitySystem;
using FactorySystem;
using UnityEngine;

public class MenuItemHelper
{
    
}
