/*
 * Hall layout summary, built through a constructor that sets every field.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class GetHallLayoutDto
{
    /// <summary>
    /// Replaces a null excludedTerminals with an empty list, so a freshly built object can be
    /// enumerated without a null check. The public setter can still put null back later.
    /// </summary>
    public GetHallLayoutDto(int id, int hallId, string hall, string comment, DateTime createdAt, DateTime? lastUpdatedAt, double height, double width, bool isActive, IEnumerable<int> excludedTerminals)
    {
        Id = id;
        HallId = hallId;
        Hall = hall;
        Comment = comment;
        CreatedAt = createdAt;
        LastUpdatedAt = lastUpdatedAt;
        Height = height;
        Width = width;
        IsActive = isActive;
        ExcludedTerminals = excludedTerminals ?? new List<int>();
    }
    public int Id { get; set; }
    public int HallId { get; set; }
    public string Hall { get; set; }
    public string Comment { get; set; }
    public bool IsActive { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? LastUpdatedAt { get; set; }
    public double Height { get; set; }
    public double Width { get; set; }
    public IEnumerable<int> ExcludedTerminals { get; set; }
}
