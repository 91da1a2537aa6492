/*
 * Extends the work order manager so that an empty work order from GetEmpty gains an ID header row
 * when an autonumber series exists for this manager's attribute and the session client. The
 * generator is created and initialised lazily, on first use inside GetEmpty.
 */
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Module.Fundamentals.Attributes;
using Agresso.Module.PCB.Project;

namespace CALVAREN.Service.AgressoServices.WorkOrder.Custom
{
    /// <summary>
    /// Custom WorkOrderManager that adds an ID header row to empty work orders when auto numbering is used
    /// </summary>
    internal sealed class CustomWorkOrderManager : WorkOrderManager
    {
        private readonly System.Lazy<IAutoNumberGenerator> _autoNumGen;

        public CustomWorkOrderManager()
        {
            // Deferring Init means the table name and the request's menu id are read at first use,
            // not when the manager is constructed.
            _autoNumGen = new System.Lazy<IAutoNumberGenerator>(() =>
            {
                var autoNumber = ObjectFactory.CreateInstance<IAutoNumberGenerator>();
                autoNumber.Init("work_order", ManagedEntity.TableName, AppContext.Request.MenuId);
                return autoNumber;
            });
        }

        private IAutoNumberGenerator AutoNumGenerator
        {
            get { return _autoNumGen.Value; }
        }
        #region Public-functions

        public override Agresso.Meta.DataCarrier GetEmpty(Agresso.Foundation.ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            Agresso.Meta.DataCarrier dc2 = base.GetEmpty(client, dc);
            if (IsAutoNumbering())
            {
                // Adding a row only when no aagidheader row exists keeps a header already returned
                // by the base call from being duplicated.
                if (dc2.Count("aagidheader") < 1)
                {
                    dc2.CreateTable<IdHeaderEntity>().CreateEntity<IdHeaderEntity>(true).Attach();
                }
            }
            return dc2;
        }

        private bool IsAutoNumbering()
        {
            // The attribute id pairs the session's client with this manager's AttributeId.
            return AutoNumGenerator.HasAutonumberSerie(new Agresso.Types.TAttId(AppContext.Session.Client, AttributeId));
        }
        #endregion
    }
}
