/*
 * Loads Address records for a set of dimension values into the data carrier and maps related
 * Address master-file rows onto AddressEntity rows. The RetrieveValues overloads turn one id or an
 * id array into a quoted list, and SetAllValues selects the matching addresses for the chosen
 * client and attribute. RetrieveRelatedEntity finds the existing row by attribute, dim value,
 * address type, sequence number and client, or creates a default one, and MapToRelatedEntity then
 * copies the keys and fields onto it.
 */
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;
using System;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Shared
{
    /// <summary>
    /// The class reads the "Address" master file from the temp table and applies relevant methods.
    /// </summary>
    internal sealed class AddressService : BaseMultipleRelationService<IAddress, AddressEntity>
    {
        /// <summary>
        /// Client used for every query, filter and mapped row; set once in the constructor.
        /// </summary>
        internal string OverrideClient;

        public AddressService(CalvarenServiceContext ctx, DataCarrier carrier, string overridenClient = null) : base(ctx, carrier) 
        {
            // A null or empty overridenClient falls back to the context's client.
            this.OverrideClient = string.IsNullOrEmpty(overridenClient) == true ? Ctx.Client : overridenClient;
        }
        public override void RetrieveValues(IMasterFile masterFile)
        {
            var idFilter = "('";
            // Single quotes are doubled so the id can sit inside the quoted list, e.g. it's gives
            // ('it''s').
            idFilter += string.Join("','", masterFile.Id?.Replace("'", "''"));
            idFilter += "')";
            SetAllValues(idFilter);
        }

        public override void RetrieveValues(string[] idValues)
        {
            var idFilter = "('";
            // Each id is escaped the same way and joined, e.g. a and b give ('a','b').
            idFilter += string.Join("','", idValues.Select(id => id?.Replace("'", "''")));
            idFilter += "')";
            SetAllValues(idFilter);
        }

        protected override string RelatedMasterFileName => "Address";

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, AddressEntity entity)
        {
            entity.AttributeId = relatedMasterFile.ParentMasterFile.AttributeId;
            entity.Client = this.OverrideClient;
            entity.DimValue = relatedMasterFile.Id;
            entity.AddressType = relatedMasterFile.GetFieldValue<string>("AddressType");
            entity.SequenceNo = relatedMasterFile.GetFieldValue<int>("SequenceNo");
            MapEntityFromMasterFile(entity, relatedMasterFile);
            // RowAdded is set by RetrieveRelatedEntity when it returns a new default entity.
            if (RowAdded == true)
            {
                entity.IsPersisted = true;
            }
        }

        protected override AddressEntity RetrieveRelatedEntity(IRelatedMasterFile relatedMasterFile)
        {
            var returnValue = CalvarenDataCarrier.SelectOne<AddressEntity>(this.GetFilterQuery(relatedMasterFile));

            if (returnValue != null)
            {
                RowExists = true;
            }
            // An Insert operation always gets a fresh default entity, even when a matching row was
            // found; in that case both RowExists and RowAdded end up true.
            if (returnValue == null || relatedMasterFile.Operation == Common.Operation.Insert)
            {
                RowAdded = true;
                return CalvarenDataCarrier.CreateDefault<AddressEntity>();
            }
            return returnValue;
        }

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile) 
            => new TempTableQuery()
            .AppendExpression("attribute_id", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.AttributeId).And()
            .AppendExpression("dim_value", TempTableOperator.Equals, relatedMasterFile.Id).And()
            .AppendExpression("address_type", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("AddressType")).And()
            .AppendExpression("sequence_no", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<int>("SequenceNo")).And()
            .AppendExpression("client", TempTableOperator.Equals, this.OverrideClient);

        void SetAllValues(string idFilter)
        {
            EntityQuery q = new EntityQuery(typeof(Agresso.Interface.Fundamentals.Attributes.AddressEntity));
            q.AddFilter("client", OverrideClient);
            q.AddFilter("attribute_id", BinOpType.Equals, AttributeId);
            // Matches dim_value against the list built by RetrieveValues.
            q.AddFilter("dim_value", BinOpType.in_, idFilter);
            try
            {
                // Select failures are recorded on the context instead of being thrown, so
                // RetrieveValues returns normally after an error.
                UseCase.Select(OverrideClient, q, CalvarenDataCarrier);
            }
            catch (Exception ex)
            {
                Ctx.AddError(ex);
            }
        }
    }
}
