/*
 * Options for which tables automatic navigation covers; AllOpenTable is the default value.
 */
namespace TelviDor.WPF.Models.Infrastructure
{
    public enum AutoNavigateTableMethod
    {
        AllOpenTable,
        All,
        LastTable,
        MyTables,
    }
}
