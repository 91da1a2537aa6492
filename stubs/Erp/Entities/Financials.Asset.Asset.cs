// Stand-in for the ERP SDK (see README): the Asset entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.Financials.Asset.Asset
{
    public class AssetBookEntity : EntityBase
    {
        public AssetBookEntity(IRow row) : base(row) { }
    }

    public class AssetEntity : EntityBase
    {
        public AssetEntity(IRow row) : base(row) { }
    }

    public class AssetRelvalueEntity : EntityBase
    {
        public AssetRelvalueEntity(IRow row) : base(row) { }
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
}
