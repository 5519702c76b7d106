/*
 * Pairs an enum value with a display title, and both are fixed at construction.
 */
using System;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class EnumItem<T> where T : Enum
    {
        public string Title { get; }

        public T Type { get; }

        public EnumItem(string title, T type)
        {
            Title = title;
            Type = type;
        }
    }
}
