/*
 * Exposes a custom attribute use case by forwarding every member to the CustomAttributeManager
 * created in the constructor. The context, the attribute id and the optimistic concurrency flag
 * all live on that manager, so this class keeps no state of its own.
 */
using Agresso.Foundation;
using Agresso.ObjectModel;
using Agresso.Server.Foundation;
using Agresso.Types;
using CALVAREN.Service.Base;
using System;

namespace CALVAREN.Service.AgressoServices.Attribute.Custom {
    sealed class CustomAttribute : UseCase<CustomAttributeManager>, ICustomAttribute {

        #region constructors
		public CustomAttribute() {
            // Each instance builds its own manager, so settings made through one instance do not
            // reach another.
            this.Manager = new CustomAttributeManager();
		}
        #endregion constructors
    
        #region properties

        /// <summary>
        /// Reading or assigning Ctx acts directly on the manager's context.
        /// </summary>
        public CalvarenServiceContext Ctx {
            get {
                
                return Manager.Ctx;
            }

            set {
                
                Manager.Ctx = value;
            }
        }
        #endregion properties

        #region methods

        public void SetAttributeId(string attributeId) {
            Manager.SetAttributeId(attributeId);
        }

        #endregion methods

        #region services

        /// <summary>
        /// The manager's getter and setter methods back this flag, so reads return whatever the
        /// manager currently reports.
        /// </summary>
        public bool UseOptimisticConcurrency {
            get {
                return Manager.GetUseOptimisticConcurrency();
            }

            set {
                Manager.SetUseOptimisticConcurrency(value);
            }
        }

        #endregion services
    }
}
