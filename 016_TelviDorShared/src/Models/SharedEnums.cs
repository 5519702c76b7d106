namespace TelviDor.Shared.Models
{
    public enum TableMessageType
    {
        TableIsFree,
        TableIsBusy,
        OrderCreatedAndTableBusy,
        ClientDevice,
        MessageAnyWay
    }

    /// <summary>
    /// Application a patch is meant for (Patch.SoftwareType "client", "server", "vcr", "kds").
    /// </summary>
    public enum Software
    {
        Unknown,
        Client,
        Server,
        VCR,
        Kds
    }

    /// <summary>
    /// Where the licence state came from: the local store only, the stored value kept after a
    /// failed remote check, or the remote check.
    /// </summary>
    public enum ResultSourceType
    {
        Local,
        LocalRepo,
        Remote
    }

    /// <summary>
    /// Kind of an ingredient movement row; the numbers are fixed by IngredientMovementQuery.SQLPerOne.
    /// </summary>
    public enum ReportIngredientHistoryType
    {
        Income = 0,
        Sale = 1,
        InventoryWriteoff = 2,
        IngredientWriteoff = 3,
        MovementIn = 4,
        MovementOut = 5,
        SemiProductCreated = 6,
        SemiProductUsed = 7,
        OrderReturn = 8
    }
}
