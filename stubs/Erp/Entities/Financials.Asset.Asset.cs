// Stand-in for the ERP SDK (see README): the Asset entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.Financials.Asset.Asset
{
    [Table("aatassetbook", "client", "asset_id", "depr_book_id")]
    public class AssetBookEntity : EntityBase
    {
        public AssetBookEntity(IRow row) : base(row) { }
        public string AssetAttributeId { get => Get<string>(); set => Set(value); }
        public string AssetId { get => Get<string>(); set => Set(value); }
        public string Att1Id { get => Get<string>(); set => Set(value); }
        public string Att2Id { get => Get<string>(); set => Set(value); }
        public string Att3Id { get => Get<string>(); set => Set(value); }
        public string Att4Id { get => Get<string>(); set => Set(value); }
        public string Att5Id { get => Get<string>(); set => Set(value); }
        public string Att6Id { get => Get<string>(); set => Set(value); }
        public string Att7Id { get => Get<string>(); set => Set(value); }
        public DateTime CapDateFrom { get => Get<DateTime>(); set => Set(value); }
        public bool CapitaliseFlag { get => Get<bool>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public string DeprBookId { get => Get<string>(); set => Set(value); }
        public string DeprMethod { get => Get<string>(); set => Set(value); }
        public string DeprTableId { get => Get<string>(); set => Set(value); }
        public string Frequency { get => Get<string>(); set => Set(value); }
        public int LifeTime { get => Get<int>(); set => Set(value); }
    }

    [Table("aatasset", "client", "asset_id")]
    public class AssetEntity : EntityBase
    {
        public AssetEntity(IRow row) : base(row) { }
        public string AssetAttributeId { get => Get<string>(); set => Set(value); }
        public string AssetGroup { get => Get<string>(); set => Set(value); }
        public string AssetId { get => Get<string>(); set => Set(value); }
        public DateTime CapDateFrom { get => Get<DateTime>(); set => Set(value); }
        public string Client { get => Get<string>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public DateTime LastUpdate { get => Get<DateTime>(); set => Set(value); }
    }

    [Table("aatrelvalue", "client", "asset_id", "rel_attr_id", "rel_value", "date_from")]
    public class AssetRelvalueEntity : EntityBase
    {
        public AssetRelvalueEntity(IRow row) : base(row) { }
        public string AssetId { get => Get<string>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public double Percentage { get => Get<double>(); set => Set(value); }
        public string RelAttrId { get => Get<string>(); set => Set(value); }
        public string RelValue { get => Get<string>(); set => Set(value); }
        public double Value1 { get => Get<double>(); set => Set(value); }
    }

    public interface IAsset : IUseCase
    {
    }

    internal sealed class AssetUseCase : EntityUseCase, IAsset
    {
        public AssetUseCase() : base(typeof(Agresso.Interface.Financials.Asset.Asset.AssetBookEntity)) { }
    }

    public interface IAssetMasterFile : IUseCase
    {
    }

    internal sealed class AssetMasterFileUseCase : EntityUseCase, IAssetMasterFile
    {
        public AssetMasterFileUseCase() : base(typeof(Agresso.Interface.Financials.Asset.Asset.AssetEntity)) { }
    }

    public interface IAssetRelationValue
    {
    }

    internal sealed class ErpAssetRelationValue : IAssetRelationValue
    {
    }
}
