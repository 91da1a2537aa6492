/*
 * Holds one row read from the system setup values table: a description, a name, three number and
 * text pairs, and a sequence number.
 */
namespace CALVAREN.Common.Settings;

public class ParameterStructure
{
    public string Description { get; set; }

    public string Name { get; set; }

    public int Number1 { get; set; }

    public string Text1 { get; set; }

    public int Number2 { get; set; }

    public string Text2 { get; set; }

    public int Number3 { get; set; }

    public string Text3 { get; set; }

    public int SequenceNo { get; set; }
}
