/*
 * Style settings for a TV order display with three areas (waiting, current and ready orders), each
 * with its own colors, padding, font sizes and font attributes, plus counts, column numbers,
 * header texts, an order lifetime in minutes, and a sound. Map copies the layout fields into a new
 * TvControlsStyle entity. SoundBytes and SoundChanged are not part of that copy, so they travel
 * only on this DTO.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO;

public class TvControlStyleDto
{
    public int Id { get; set; }
    /// <summary>
    /// Colors are kept as strings and copied by Map unchanged; their format is not checked here.
    /// </summary>
    public string WaitingOrdersBackgroundColorRGB { get; set; }
    /// <summary>
    /// Padding values are plain strings that Map copies without parsing or validation.
    /// </summary>
    public string WaitingOrderNumberPaddingLTRB { get; set; }
    public FontAttributesForXamarin WaitingOrderNumberFontAttribute { get; set; }
    public int WaitingOrderNumberFontSize { get; set; }
    public string WaitingOrderNumberTextColorRGB { get; set; }
    public string ReadyOrderNumberPaddingLTRB { get; set; }
    public FontAttributesForXamarin ReadyOrderNumberFontAttribute { get; set; }
    public int ReadyOrderNumberFontSize { get; set; }
    public string ReadyOrderNumberTextColorRGB { get; set; }
    public string ReadyOrderNumberBackgroundColorRGB { get; set; }
    public string CurrentOrderNumberBackgroundColorRGB { get; set; }
    public string CurrentOrderNumberTextColorRGB { get; set; }
    public string CurrentOrderNumberPaddingLTRB { get; set; }
    public int CurrentOrderNumberFontSize { get; set; }
    public FontAttributesForXamarin CurrentOrderNumberFontAttribute { get; set; }
    /// <summary>
    /// The display counts and column counts are plain ints with no range check, so zero or negative
    /// values pass through Map as they are.
    /// </summary>
    public int WaitingOrdersDisplayCount { get; set; }
    public int ReadyOrdersDisplayCount { get; set; }
    /// <summary>
    /// The width and height are strings, not numbers, and Map passes them on unparsed.
    /// </summary>
    public string WaitingOrdersControlWidth { get; set; }
    public string CurrentOrderControlHeight { get; set; }
    public int WaitingOrdersColumnsCount { get; set; }
    public int ReadyOrdersColumnsCount { get; set; }
    public string WaitingOrdersHeaderText { get; set; }
    public string ReadyOrdersHeaderText { get; set; }
    public string CurrentOrdersHeaderText { get; set; }
    public int WaitingOrdersHeaderTextFontSize { get; set; }
    /// <summary>
    /// The header font sizes use two name orders (HeaderTextFontSize and TextHeaderFontSize); Map
    /// pairs each one with the entity property of the same name.
    /// </summary>
    public int ReadyOrdersTextHeaderFontSize { get; set; }
    public int CurrentOrdersTextHeaderFontSize { get; set; }
    public FontAttributesForXamarin WaitingOrdersTextHeaderFontAttribute { get; set; }
    public FontAttributesForXamarin ReadyOrdersTextHeaderFontAttribute { get; set; }
    public FontAttributesForXamarin CurrentOrderNumberTextHeaderFontAttribute { get; set; }
    public string WaitingOrderNumberTextHeaderColorRGB { get; set; }
    public string CurrentOrderNumberTextHeaderColorRGB { get; set; }
    public string ReadyOrderNumberTextHeaderColorRGB { get; set; }
    /// <summary>
    /// Whole minutes, copied by Map as they are.
    /// </summary>
    public int OrderLiveTimeInMinutes { get; set; }
    /// <summary>
    /// Raw sound data; Map copies neither this nor SoundChanged to the entity.
    /// </summary>
    public byte[] SoundBytes { get; set; }
    public bool SoundChanged { get; set; }

    /// <summary>
    /// Builds a new TvControlsStyle on each call by assigning each same-named style property; the
    /// DTO itself is not changed.
    /// </summary>
    public TvControlsStyle Map()
    {
        // If a property is added to both types, it must also be added to this initializer, or the
        // entity keeps that property's default.
        return new TvControlsStyle
        {
            CurrentOrderControlHeight = CurrentOrderControlHeight,
            CurrentOrderNumberBackgroundColorRGB = CurrentOrderNumberBackgroundColorRGB,
            CurrentOrderNumberFontAttribute = CurrentOrderNumberFontAttribute,
            CurrentOrderNumberFontSize = CurrentOrderNumberFontSize,
            CurrentOrderNumberPaddingLTRB = CurrentOrderNumberPaddingLTRB,
            CurrentOrderNumberTextColorRGB = CurrentOrderNumberTextColorRGB,
            CurrentOrderNumberTextHeaderColorRGB = CurrentOrderNumberTextHeaderColorRGB,
            CurrentOrderNumberTextHeaderFontAttribute = CurrentOrderNumberTextHeaderFontAttribute,
            CurrentOrdersHeaderText = CurrentOrdersHeaderText,
            CurrentOrdersTextHeaderFontSize = CurrentOrdersTextHeaderFontSize,
            Id = Id,
            ReadyOrderNumberBackgroundColorRGB = ReadyOrderNumberBackgroundColorRGB,
            ReadyOrderNumberFontAttribute = ReadyOrderNumberFontAttribute,
            ReadyOrderNumberFontSize = ReadyOrderNumberFontSize,
            ReadyOrderNumberPaddingLTRB = ReadyOrderNumberPaddingLTRB,
            ReadyOrderNumberTextColorRGB = ReadyOrderNumberTextColorRGB,
            ReadyOrderNumberTextHeaderColorRGB = ReadyOrderNumberTextHeaderColorRGB,
            ReadyOrdersColumnsCount = ReadyOrdersColumnsCount,
            ReadyOrdersDisplayCount = ReadyOrdersDisplayCount,
            ReadyOrdersHeaderText = ReadyOrdersHeaderText,
            ReadyOrdersTextHeaderFontAttribute = ReadyOrdersTextHeaderFontAttribute,
            ReadyOrdersTextHeaderFontSize = ReadyOrdersTextHeaderFontSize,
            WaitingOrderNumberFontAttribute = WaitingOrderNumberFontAttribute,
            WaitingOrderNumberFontSize = WaitingOrderNumberFontSize,
            WaitingOrderNumberPaddingLTRB = WaitingOrderNumberPaddingLTRB,
            WaitingOrderNumberTextColorRGB = WaitingOrderNumberTextColorRGB,
            WaitingOrderNumberTextHeaderColorRGB = WaitingOrderNumberTextHeaderColorRGB,
            WaitingOrdersBackgroundColorRGB = WaitingOrdersBackgroundColorRGB,
            WaitingOrdersColumnsCount = WaitingOrdersColumnsCount,
            WaitingOrdersControlWidth = WaitingOrdersControlWidth,
            WaitingOrdersDisplayCount = WaitingOrdersDisplayCount,
            WaitingOrdersHeaderText = WaitingOrdersHeaderText,
            WaitingOrdersHeaderTextFontSize = WaitingOrdersHeaderTextFontSize,
            WaitingOrdersTextHeaderFontAttribute = WaitingOrdersTextHeaderFontAttribute,
            OrderLiveTimeInMinutes = OrderLiveTimeInMinutes
        };
    }
}
