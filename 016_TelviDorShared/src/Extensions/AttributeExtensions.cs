/*
 * Gets an enum value's DisplayAttribute name, or its member name when there is none; the
 * constraints also admit int and similar types, so IsEnum is checked at run time.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

namespace TelviDor.Shared.Extensions;

public static class AttributeExtensions
{
    public static string GetDisplayName<T>(this T enumValue) where T : IComparable, IFormattable, IConvertible
    {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException($"Argument must be of type Enum");
        }
            

        // A value with no named member, such as a combined flags value, leaves GetMember empty, so
        // First throws InvalidOperationException.
        DisplayAttribute attribute = enumValue.GetType()
            .GetMember(enumValue.ToString())
            .First()
            .GetCustomAttribute<DisplayAttribute>();

        return attribute?.GetName() ?? enumValue.ToString();
    }
}
