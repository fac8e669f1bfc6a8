/*
 * Turns settings into a dictionary keyed by Name, returning null for null input.
 */
using DataProvider.Security;
using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace DataProvider
{
    public static class GenericSettingsHelper
    {
        public static Dictionary<String, GenericSetting> ToSettingsByName(this IEnumerable<GenericSetting> genericSettings)
        {
            if (genericSettings == null) return null;
            var result = new Dictionary<String, GenericSetting>();
            foreach (var genericSetting in genericSettings)
                result.Add(genericSetting.Name, genericSetting);
            return result;
        }
    }
}
