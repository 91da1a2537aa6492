// Stand-in for the ERP SDK (see README): the Foundation entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Foundation
{
    public interface ICustomAttribute : IUseCase
    {
        void SetAttributeId(string attributeId);
        bool UseOptimisticConcurrency { get; set; }
    }

    internal sealed class CustomAttributeUseCase : EntityUseCase, ICustomAttribute
    {
        public CustomAttributeUseCase() : base(typeof(Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity)) { }
        private string _attributeId;
        public void SetAttributeId(string attributeId) => _attributeId = attributeId;
        public bool UseOptimisticConcurrency { get; set; }
    }
}
