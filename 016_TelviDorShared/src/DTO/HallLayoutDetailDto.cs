/*
 * Hall layout request and response shapes: duplicate and create inputs, global table colours and a
 * detail view with elements.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class CreateHallLayoutDuplicateDto
{
    public int HallLayoutId { get; set; }
}

public class CreateOrUpdateHallLayoutDto
{
    public int HallId { get; set; }
    public string Comment { get; set; }
}

/// <summary>
/// Nine colour strings, one for each of three table states (busy, empty, has order) and three brush
/// roles (background, foreground, border). They are strings, and nothing here checks their format.
/// </summary>
public class GetHallLayoutGlobalSettingDto
{
    public string BusyBackgroundColor { get; set; }
    public string EmptyBackgroundColor { get; set; }
    public string HasOrderBackgroundColor { get; set; }

    public string BusyForegroundColor { get; set; }
    public string EmptyForegroundColor { get; set; }
    public string HasOrderForegroundColor { get; set; }

    public string BusyBorderBrushColor { get; set; }
    public string EmptyBorderBrushColor { get; set; }
    public string HasOrderBorderBrushColor { get; set; }
}

public class GetHallLayoutDetailDto
{
    public int Id { get; set; }
    public int HallId { get; set; }
    public string Hall { get; set; }
    public double Height { get; set; }
    public double Width { get; set; }
    /// <summary>
    /// Element list with sizes in double, matching Height and Width.
    /// </summary>
    public ICollection<GetLayoutElementDto> Elements { get; set; }
}
