// Stand-in for the ERP's own managers and use cases that the plug-in's custom managers wrap or
// derive from (see README): the attribute-value master file, work orders and the report-order setup.
// They do the ERP's plain work on the entity stand-in; the plug-in loads the first and the last by
// assembly and type name (the assembly names are answered with this assembly, see Assemblies.cs).
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using Agresso.Server.Foundation;
using Agresso.Types;

namespace Agresso.Module.Fundamentals.Attributes
{
    /// <summary>Names the handler of relation values a manager uses.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RelValueHandlerAttribute : Attribute
    {
        public RelValueHandlerAttribute(string interfaceName, string assemblyName) { InterfaceName = interfaceName; AssemblyName = assemblyName; }
        public string InterfaceName { get; }
        public string AssemblyName { get; }
    }

    /// <summary>The values of one attribute (agldimvalue), with their addresses, flexi-fields and relations.</summary>
    public class AttributeValueMasterFileManager : MasterFileManagerBase
    {
        private string _attributeId;
        private bool _useOptimisticConcurrency;

        public override string AttributeId => _attributeId;
        protected override bool UseOptimisticConcurrency => _useOptimisticConcurrency;
        public override IEntityDefinition ManagedEntity => EntityDefinitionFactory.Get<AttributeValueMasterFileEntity>();
        public override bool HasAddress => true;
        public override bool HasFlexiFields => true;
        public override bool HasRelation => true;

        protected override IRow OnAddRow(ClientContext client, DataCarrier dc, string tableName, IRow parentRow)
        {
            var row = base.OnAddRow(client, dc, tableName, parentRow);
            if (tableName == ManagedEntity.TableName && _attributeId != null) row.SetString("attribute_id", _attributeId);
            return row;
        }
    }
}

namespace Agresso.Module.PCB.Project
{
    /// <summary>Work orders (atsworkorder): values of the work-order attribute.</summary>
    public class WorkOrderManager : MasterFileManagerBase
    {
        public override string AttributeId => "BF";
        public override IEntityDefinition ManagedEntity => EntityDefinitionFactory.Get<WorkOrderEntity>();
    }

    /// <summary>The work-order use case, over the manager MyManager gives.</summary>
    public class WorkOrder : Agresso.ObjectModel.ManagedUseCase
    {
        private WorkOrderManager _mgr;
        protected override ManagerBase MyManager => _mgr ??= new WorkOrderManager();
    }
}

namespace Agresso.Interface.CoreServices
{
    /// <summary>The report order being set up: its server queue.</summary>
    public interface IReportOrdering
    {
        string ServerQueue { get; set; }
    }

    public class ReportOrdering : IReportOrdering
    {
        public string ServerQueue { get; set; }
    }
}

namespace Agresso.Module.Fundamentals.Reporting
{
    /// <summary>
    /// Sets up a report order: the variant's parameters are read into the carrier, and the report of
    /// the menu is ordered through the report-order tables with those parameters, on the server queue.
    /// </summary>
    public class RepOrderSetupManager : ManagerBase
    {
        private int _variant;

        public IReportOrdering ReportOrderMgr { get; } = new ReportOrdering();

        public void SetVariantId(int variant) => _variant = variant;

        public void SetProperties(ClientContext client) { }

        /// <summary>The order's parameters are taken as set; the stand-in has no parameter rules.</summary>
        public void SetValidatedParameters(ClientContext client) { }

        /// <summary>The parameters of the report's variant (aagrepparam) as rows of "reportdata".</summary>
        public DataCarrier GetVariantData(ClientContext client, int variant, bool bUseRepCntMacro)
        {
            var dc = new DataCarrier();
            if (ErpTables.Exists("aagrepparam"))
                EntityStore.LoadTable(dc, "reportdata", new Sql("SELECT * FROM aagrepparam WHERE variant = @variant AND report_name = @report_name")
                    { ["variant"] = variant, ["report_name"] = client.MenuArgument?.Split(';')[0] ?? string.Empty });
            return dc;
        }

        public DataCarrier GetVariantData(ClientContext client, int variant, bool bUseRepCntMacro, bool increaseCounter) =>
            GetVariantData(client, variant, bUseRepCntMacro);

        public bool LoadReport(ClientContext client, int variant, string officeMenuId, bool bUseRepCntMacro)
        {
            _variant = variant;
            return GetVariantData(client, variant, bUseRepCntMacro).Count("reportdata") > 0;
        }

        /// <summary>The report's parameters as one "repparamdata" row, one column per variant parameter.</summary>
        public DataCarrier GetRepParamData(ClientContext client, DataCarrier dc)
        {
            var row = dc.Get("repparamdata") ?? dc.AddRow("repparamdata");
            foreach (var parameter in dc.GetRows("reportdata"))
                row[parameter.GetString("param_id")] = parameter.GetString("param_def");
            return dc;
        }

        /// <summary>Orders the menu's report with the repparamdata values as its parameters.</summary>
        public bool OrderReport(ClientContext client, ref int orderNo, DataCarrier dc)
        {
            orderNo = -1;
            var menuId = client.MenuArgument?.Split(';').Last();
            var order = new ReportOrder();
            if (!order.Load(Agresso.Foundation.AppContext.Session.UserId, client.Client, menuId, _variant)) return false;
            var parameters = dc.GetRows("repparamdata").FirstOrDefault();
            if (parameters != null)
                foreach (var column in parameters.Columns)
                    order.SetParam(column, parameters.GetString(column));
            if (ReportOrderMgr.ServerQueue != null) order.SetParam("server_queue", ReportOrderMgr.ServerQueue);
            if (!order.Order(ref orderNo)) return false;
            // The order goes on the server queue, where the report server takes it.
            Agresso.ServerExtension.ReportServer.Run(orderNo);
            return true;
        }
    }
}
