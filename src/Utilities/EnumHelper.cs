/*
 * Builds a List of every value of an enum type, or of their names from ToString, in the order that
 * Enum.GetValues returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    
    public static class EnumHelper
    {
        public static List<TEnum> CreateListFromEnum<TEnum>()
            where TEnum: Enum => new(Enum.GetValues(typeof(TEnum)).Cast<TEnum>());
        
        public static List<string> CreateStringListFromEnum<TEnum>()
            where TEnum : Enum => new(Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Select(v => v.ToString()).ToList());
    }
}
