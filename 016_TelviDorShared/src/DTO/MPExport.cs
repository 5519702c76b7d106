/*
 * Holds an export title and its categories; the constructor stores both references as given,
 * without copying them or checking for null.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class MPExport
    {
        public MPExport(string title, IEnumerable<MPExportCategory> categories)
        {
            Categories = categories;
            Title = title;
        }

        public string Title { get; set; }
        public IEnumerable<MPExportCategory> Categories { get; set; }
    }
}
