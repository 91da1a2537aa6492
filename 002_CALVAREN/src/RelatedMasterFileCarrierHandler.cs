/*
 * Default carrier handling that subclasses can override: every row may be applied, each carrier is
 * a newly constructed DataCarrier, and processing does nothing.
 */
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Exceptions;

internal class RelatedMasterFileCarrierHandler
{
    internal virtual bool CanApplyRow(IMasterFileBase masterFile, IRelatedMasterFile relatedMasterFile, DataCarrier dataCarrier, string tableName, string name)
    {
        return true;
    }

    internal virtual DataCarrier CreateCarrier(string name)
    {
        return new DataCarrier();
    }

    internal virtual void ProcessCarrier(DataCarrier carrier)
    {
    }
}
