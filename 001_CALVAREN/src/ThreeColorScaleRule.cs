/*
 * Represents a three-color scale rule of conditional formatting with a low, a middle and a high
 * value. Built from an existing XML node, its constructor sets none of the three values; built
 * without one, it sets up a new rule whose minimum and maximum take the Min and Max types and
 * whose midpoint sits at 50 percent.
 */
using System.Runtime.InteropServices;
using System.Xml;
using CALVAREN.Common.Interface.Structures.Conditional_Formatting;

[ComVisible(true)]
public sealed class ThreeColorScaleRule : MasterFileConditionalFormattingTree, IDescriptiveColorScale
{
  #region Fields

  private ColorScaleValue minimum;
  private ColorScaleValue midpoint;
  private ColorScaleValue maximum;

  #endregion Fields

  #region Constructors

  internal ThreeColorScaleRule(ReportSource parent, int level, ExcelWorksheet definition, XmlNode xmlNode, XmlNamespaceManager nsManager)
      : base(DateRange.ThreeColorScale, parent, level, definition, xmlNode, nsManager == null ? definition.GetReader() : nsManager)
  {
    // With an XML node the constructor stops here, so the three values stay null until set.
    if (xmlNode != null) return;
    SetXmlReaderProperty(CastToReadablePath(), "output/context");
    // Each value gets the rule kind, parent, level and definition of this rule and its current
    // reader; only the midpoint takes the percent type with 50.0.
    SetMinimum(new ColorScaleValue(
                                   ColorScalePosition.Low,
                                   ValueType.Min,
                                   ConditionalFormattingMessages.Conform_Cfvo_DescriptionMin,
                                   DateRange.ThreeColorScale, parent, level, definition, GetReader()));
    SetMidpoint(new ColorScaleValue(
                                    ColorScalePosition.Middle,
                                    ValueType.Percent,
                                    ConditionalFormattingMessages.Conform_Cfvo_DescriptionPercentile,
                                    50.0,
                                    string.Empty,
                                    DateRange.ThreeColorScale, parent, level, definition, GetReader()));
    SetMaximum(new ColorScaleValue(
                                   ColorScalePosition.High,
                                   ValueType.Max,
                                   ConditionalFormattingMessages.Conform_Cfvo_DescriptionMax,
                                   DateRange.ThreeColorScale, parent, level, definition, GetReader()));
  }

  /// <summary>
  /// Both shorter constructors pass null for the namespace manager, and the last one also for the
  /// node, so it builds the default three values.
  /// </summary>
  internal ThreeColorScaleRule(ReportSource parent, int level, ExcelWorksheet definition, XmlNode xmlNode)
    : this(parent, level, definition, xmlNode, null) { }

  internal ThreeColorScaleRule(ReportSource parent, int level, ExcelWorksheet definition)
    : this(parent, level, definition, null, null) { }

  #endregion Constructors

  #region Properties

  /// <summary>
  /// Gets the minimum value.
  /// </summary>
  /// <returns>The minimum value.</returns>
  public ColorScaleValue GetMinimum()
  {
    return minimum;
  }

  /// <summary>
  /// Sets the minimum value.
  /// </summary>
  /// <param name="value">The minimum value.</param>
  public void SetMinimum(ColorScaleValue value)
  {
    // Only the field changes; this setter writes the value nowhere else.
    minimum = value;
  }

  /// <summary>
  /// Gets the midpoint value.
  /// </summary>
  /// <returns>The midpoint value.</returns>
  public ColorScaleValue GetMidpoint()
  {
    return midpoint;
  }

  /// <summary>
  /// Sets the midpoint value.
  /// </summary>
  /// <param name="value">The midpoint value.</param>
  public void SetMidpoint(ColorScaleValue value)
  {
    midpoint = value;
  }

  /// <summary>
  /// Gets the maximum value.
  /// </summary>
  /// <returns>The maximum value.</returns>
  public ColorScaleValue GetMaximum()
  {
    return maximum;
  }

  /// <summary>
  /// Sets the maximum value.
  /// </summary>
  /// <param name="value">The maximum value.</param>
  public void SetMaximum(ColorScaleValue value)
  {
    maximum = value;
  }

  #endregion Properties
}
