/*
 * Three flags that choose whether ingredients, recipes and unit types are synchronized.
 */
namespace TelviDor.Shared.DTO;

public class WarehouseItemSyncParam
{
    public bool SyncIngredients { get; set; }

    public bool SyncRecipes { get; set; }

    public bool SyncUnitTypes { get; set; }
}
