/*
 * Holds one set of program settings as plain read/write properties over private fields, with a
 * ToString that renders them as a readable multi-line summary. No property validates or converts
 * its value, so ranges and defaults are up to the code that fills the object. ToString reads each
 * setting from this instance except the batch sizes, which it takes from
 * SettingsManager.GetSettings().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALVAREN.Common.CommonStructures;

/// <summary>
/// The Serializable attribute lets serializers that work on fields, such as BinaryFormatter, store
/// the private fields by name, so renaming or retyping a field changes the serialized form.
/// </summary>
[Serializable]
public sealed class SettingStructure
{
    /// <summary>
    /// Each private field below backs exactly one public property and is touched only by that
    /// property's accessors.
    /// </summary>
    private int xa;

    private bool xb;

    private bool xc;

    private bool xd;

    private int xe;

    private string xg;

    private bool xh;

    private bool xi;

    private int xj;

    private bool xk;

    private bool xm;

    private bool xn;

    private bool xo;

    private bool xp;

    private Dictionary<string, BatchSizeSettingStructure> xq;

    /// <summary>
    /// Kept as a raw int; ToString prints the number itself, not a formatted date pattern.
    /// </summary>
    public int DateFormat
    {
        get
        {
            return this.xa;
        }
        set
        {
            this.xa = value;
        }
    }

    public bool TestMode
    {
        get
        {
            return this.xb;
        }
        set
        {
            this.xb = value;
        }
    }

    public bool ProtectWorkbook
    {
        get
        {
            return this.xc;
        }
        set
        {
            this.xc = value;
        }
    }

    public bool AddHelpTab
    {
        get
        {
            return this.xd;
        }
        set
        {
            this.xd = value;
        }
    }

    /// <summary>
    /// Stored as an int but shown by ToString as the CalvarenOperation enum, so a value with no matching
    /// member prints as its number.
    /// </summary>
    public int CalvarenOperation
    {
        get
        {
            return this.xe;
        }
        set
        {
            this.xe = value;
        }
    }

    /// <summary>
    /// Null until set, like every string field here, since the class gives no defaults.
    /// </summary>
    public string WorkBookPassword
    {
        get
        {
            return this.xg;
        }
        set
        {
            this.xg = value;
        }
    }

    public bool ContinueOnError
    {
        get
        {
            return this.xh;
        }
        set
        {
            this.xh = value;
        }
    }

    public bool ValidateAmount
    {
        get
        {
            return this.xi;
        }
        set
        {
            this.xi = value;
        }
    }

    /// <summary>
    /// Defaults to 0 when never set; nothing in this class checks the value against a range.
    /// </summary>
    public int MaxHelpTabItems
    {
        get
        {
            return this.xj;
        }
        set
        {
            this.xj = value;
        }
    }

    public bool StopWhenTransactionWarning
    {
        get
        {
            return this.xk;
        }
        set
        {
            this.xk = value;
        }
    }

    public bool AllowEmptyCsvFields
    {
        get
        {
            return this.xm;
        }
        set
        {
            this.xm = value;
        }
    }

    public bool DetailLog
    {
        get
        {
            return this.xn;
        }
        set
        {
            this.xn = value;
        }
    }

    public bool SkipAccRuleValidation
    {
        get
        {
            return this.xo;
        }
        set
        {
            this.xo = value;
        }
    }

    public bool SkipAttributeValidation
    {
        get
        {
            return this.xp;
        }
        set
        {
            this.xp = value;
        }
    }

    /// <summary>
    /// Null until assigned; the setter keeps the caller's dictionary reference, so later changes to
    /// that dictionary show through this property.
    /// </summary>
    public Dictionary<string, BatchSizeSettingStructure> BatchSizes
    {
        get
        {
            return this.xq;
        }
        set
        {
            this.xq = value;
        }
    }

    /// <summary>
    /// Appends one line per setting in a fixed order, with booleans printed as True or False, and
    /// ends with a single batch-size line.
    /// </summary>
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"Date format: {this.DateFormat}");
        stringBuilder.AppendLine($"Test mode: {TestMode}");
        stringBuilder.AppendLine($"Protect workbook: {ProtectWorkbook}");
        stringBuilder.AppendLine($"Add help tab: {AddHelpTab}");
        stringBuilder.AppendLine($"CalvarenOperation: {(CalvarenOperation)this.CalvarenOperation}");
        stringBuilder.AppendLine($"Continue on error: {ContinueOnError}");
        stringBuilder.AppendLine($"Validate amount: {ValidateAmount}");
        stringBuilder.AppendLine($"MaxHelpTabItems: {MaxHelpTabItems}");
        stringBuilder.AppendLine($"Stop when trans warning: {StopWhenTransactionWarning}");
        stringBuilder.AppendLine($"Allow empty CSV fields: {AllowEmptyCsvFields}");
        stringBuilder.AppendLine($"Detail Log: {DetailLog}");
        stringBuilder.AppendLine($"Skip acc rule validation: {SkipAccRuleValidation}");
        stringBuilder.AppendLine($"Skip attribute validation: {SkipAttributeValidation}");
        // Lists the batch sizes of SettingsManager.GetSettings() as "key (BatchSize)" entries
        // joined by spaces, e.g. keys A with 100 and B with 50 give "A (100) B (50)"; a null
        // BatchSizes there makes Select throw ArgumentNullException.
        stringBuilder.AppendLine(string.Join(" ", SettingsManager.GetSettings().BatchSizes.Select((KeyValuePair<string, BatchSizeSettingStructure> d) => $"{d.Key} ({d.Value.BatchSize})")));
        return stringBuilder.ToString();
    }
}
