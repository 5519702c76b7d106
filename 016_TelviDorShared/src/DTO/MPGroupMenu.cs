/*
 * Bundles one menu, by id, as four flat collections: categories, products, modifier groups and
 * modifiers. The constructor stores each sequence reference as passed, so a lazy LINQ query handed
 * in runs again each time a reader enumerates it, not once here.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class MPGroupMenu
    {
        public MPGroupMenu(int id, IEnumerable<MPCategoryDto> categories, IEnumerable<MPProductDto> products, IEnumerable<MPProductModifierGroupDto> modifierGroups, IEnumerable<MPProductModifierDto> modifiers)
        {
            Id = id;
            Categories = categories;
            Products = products;
            ModifierGroups = modifierGroups;
            Modifiers = modifiers;
        }

        public int Id { get; set; }
        public IEnumerable<MPCategoryDto> Categories { get; set; }
        public IEnumerable<MPProductDto> Products { get; set; }
        public IEnumerable<MPProductModifierGroupDto> ModifierGroups { get; set; }
        public IEnumerable<MPProductModifierDto> Modifiers { get; set; }
    }
}
