/*
 * Plain data carrier for a kiosk modifier group, with group settings, titles and its
 * KioskModifierDto entries.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class KioskModifierGroupDto
    {
        public string MenuGroupId { get; set; }
        public KioskModifierGroupType Type { get; set; }
        public int Priority { get; set; }
        public int MinAmount { get; set; }
        public int MaxAmount { get; set; }
        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new group's Modifiers is non-null unless a caller assigns
        /// null.
        /// </summary>
        public List<KioskModifierDto> Modifiers { get; set; } = new List<KioskModifierDto>();
    }
}
