/*
 * Stands in for a manager type that is loaded by reflection from an assembly the subclass names.
 * Most overrides pass their arguments to the same-named member on that loaded instance through
 * CallOriginalMethod, which records any failure on Ctx and rethrows it. The loaded instance is
 * created lazily the first time OriginalManager is read, so Dll and Instance are only consulted
 * then. Base-prefixed helpers let a subclass reach the inherited ManagerBase logic instead of the
 * loaded one, and a few overrides call that base logic directly. RemoveValidation and
 * RemoveDefaulter edit private dispatch tables of the loaded instance to drop single handlers by
 * method name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Service.Base;
using Agresso.Foundation;
using Agresso.Server.Foundation;
using System.Reflection;

namespace CALVAREN.Service.AgressoServices.Base
{
    /// <summary>
    /// Subclasses supply Dll and Instance and override whichever members they want to change. From
    /// an override they can reach the default behaviour either through the loaded instance or
    /// through the Base-prefixed helpers.
    /// </summary>
    abstract class CustomManagerBase : ManagerBase
    {
        /// <summary>
        /// Holds the loaded manager. Lazy defers loading the assembly and creating the instance
        /// until OriginalManager is first read, and its default thread-safety mode runs the factory
        /// at most once even under concurrent first reads.
        /// </summary>
        readonly Lazy<ManagerBase> _originalManager;
        
        /// <summary>
        /// The first read triggers the load. If the factory throws, Lazy caches that exception and
        /// rethrows it on every later read.
        /// </summary>
        protected ManagerBase OriginalManager => _originalManager.Value;

        /// <summary>
        /// Only the bare name is used, with directory and extension stripped, so
        /// "Custom.Orders.dll" becomes "Custom.Orders". Assembly.Load then resolves that as an
        /// assembly name, not as a file path.
        /// </summary>
        internal abstract string Dll { get; }
        /// <summary>
        /// Full type name handed to Assembly.CreateInstance, which builds the object with its
        /// parameterless constructor.
        /// </summary>
        internal abstract string Instance { get; }
        /// <summary>
        /// Receives exceptions from CallOriginalMethod and the application messages collected in
        /// OnSave. It has to be assigned before either of those paths runs.
        /// </summary>
        internal CalvarenServiceContext Ctx { get; set; }

        /// <summary>
        /// The constructor only builds the Lazy. Reading the abstract Dll or Instance here would
        /// run subclass code before the subclass constructor has finished, so the factory reads
        /// them later.
        /// </summary>
        internal CustomManagerBase()
        {
            _originalManager = new Lazy<ManagerBase>(
                () =>
                {
                    // The assembly is loaded into the current application domain by name.
                    var assembly = System.Reflection.Assembly.Load(
                        System.IO.Path.GetFileNameWithoutExtension(Dll)
                    );
                    // CreateInstance returns null when the assembly has no type with this name,
                    // and that case is turned into the exception below.
                    var obj = assembly.CreateInstance(Instance);
                    if (obj == null) throw new Exception("Object: " + Instance + ". Could not be created. Contact support");
                    // The as cast yields null if the created object does not derive from
                    // ManagerBase, so OriginalManager would be null instead of this line throwing.
                    return obj as ManagerBase;
                }
            );
        }

        /// <summary>
        /// Drops one validator for a table column from the loaded manager's validation dispatcher
        /// by editing its private _validationMap field. That field maps "table%column" keys to
        /// arrays of ValidateField delegates. The validator is chosen by the name of the method its
        /// delegate targets.
        /// </summary>
        protected void RemoveValidation(string table, string column, string validatorName)
        {
            // If the dispatcher has no such field, or the field is not that dictionary type,
            // validationMap is null and nothing below changes.
            var validationMap = OriginalManager.ValidateDispatch
                .GetType().GetField("_validationMap", BindingFlags.NonPublic | BindingFlags.Instance)
                ?.GetValue(OriginalManager.ValidateDispatch) as Dictionary<string, ValidateField[]>;

            // Built in the same format as the map's keys, so table "orders" and column "status"
            // give "orders%status".
            var key = table + "%" + column;

            // When the map exists, the indexer requires the key to be present. Only the first
            // delegate with a matching method name is picked, so a second handler with the same
            // name stays registered.
            var val = validationMap?[key].FirstOrDefault(validator => validator.Method.Name == validatorName);
            
            if (val != null)
            {
                // Arrays cannot shrink, so the entries are copied into a list, the match is
                // removed, and a new, shorter array is stored under the same key.
                var list = validationMap[key].ToList();
                list.Remove(val);
                validationMap[key] = list.ToArray();
                // A key left with no validators is removed entirely instead of being kept with an
                // empty array. For example, removing the only validator on "orders%status" deletes
                // that key.
                if (!validationMap[key].Any())
                    validationMap.Remove(key);
                
                
                // Assigns the dictionary back to the private field. It is the same instance that
                // was edited above.
                OriginalManager.ValidateDispatch
                    .GetType().GetField("_validationMap", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(OriginalManager.ValidateDispatch, validationMap);
            }
        }
        
        /// <summary>
        /// Does for defaulting handlers what RemoveValidation does for validators. It reads the
        /// loaded manager's DefaultValueDispatch property, then that object's private DelegateLists
        /// dictionary keyed by "table%column". It then removes the first handler whose target
        /// method has the given name.
        /// </summary>
        protected void RemoveDefaulter(string table, string column, string defaulterName)
        {
            // The direct cast throws if the property holds some other type. When the property is
            // missing the value is null, and the GetType call on the next line fails on it.
            var defaultValueDispatch = (DefaultingHandlerDispatch)GetOriginalManagerPropertyValue("DefaultValueDispatch");
            
            // A missing field, or one of another type, leaves delegateLists null, and then nothing
            // is removed.
            var delegateLists = defaultValueDispatch.GetType().GetField("DelegateLists", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(defaultValueDispatch) as Dictionary<string, List<DefaultingHandler>>;
            
            var key = table + "%" + column;
            
            // As in RemoveValidation, the key must already be present when the dictionary was
            // found.
            var validator = delegateLists?[key].FirstOrDefault(handler => handler.Method.Name == defaulterName);
            
            // The list is referenced from the dictionary, so removing from it changes the
            // dispatcher directly, with nothing to write back.
            if (validator != null)
                delegateLists[key].Remove(validator);
        }
        
        /// <summary>
        /// Returns dynamic so callers can cast straight to the expected type. The result is null
        /// when no property has this name, and casting that null to a value type such as bool then
        /// throws.
        /// </summary>
        protected dynamic GetOriginalManagerPropertyValue(string propertyName)
        {
            var originalProperty = GetOriginalManagerProperty(propertyName);
            return originalProperty?.GetValue(OriginalManager);
        }
        
        /// <summary>
        /// Looks through public and non-public, instance and static properties of the loaded type
        /// and returns the first with exactly this name, or null.
        /// </summary>
        protected PropertyInfo GetOriginalManagerProperty(string propertyName)
        {
            return 
                OriginalManager.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault(property => property.Name == propertyName);
        }

        /// <summary>
        /// Same search as GetOriginalManagerProperty, applied to fields.
        /// </summary>
        protected FieldInfo GetOriginalManagerField(string fieldName)
        {
            return OriginalManager.GetType()
                .GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(field => field.Name == fieldName);
        }
        
        /// <summary>
        /// Returns null when no field has this name. For a static field the instance passed to
        /// GetValue is ignored.
        /// </summary>
        protected object GetOriginalManagerFieldValue(string fieldName)
        {
            var originalField = GetOriginalManagerField(fieldName);
            return originalField?.GetValue(OriginalManager);
        }
        
        /// <summary>
        /// Central forwarding helper: finds a method on the loaded type by name and exact parameter
        /// types, then invokes it on OriginalManager. Null parameterTypes means a parameterless
        /// method, and in that case parameters may also be null.
        /// </summary>
        protected dynamic CallOriginalMethod(string methodName, System.Type[] parameterTypes, object[] parameters)
        {
            // GetMethod needs a non-null types array. An empty one selects the overload taking no
            // arguments, as used by ToString and GetHashCode below.
            if (parameterTypes == null) parameterTypes = new System.Type[0];
            
            // Non-public and static flags let protected members of the loaded type be found.
            // ExactBinding stops conversions while matching, so each caller must list the exact
            // declared parameter types in the same order as its arguments.
            var method = OriginalManager.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.InvokeMethod | BindingFlags.ExactBinding, null, parameterTypes, null);
            try
            {
                // Exceptions thrown inside the invoked method arrive wrapped in
                // TargetInvocationException. If no method matched, method is null and this line
                // throws too. Both cases reach the catch below.
                return method.Invoke(OriginalManager, parameters);
            }
            catch (System.Exception e)
            {
                // Records the exception on the context, then rethrows it with its stack trace
                // intact.
                Ctx.AddError(e);
                throw;
            }
        }
        
        /// <summary>
        /// Read by reflection because the member is protected on the loaded type and cannot be
        /// called from here. Casting a null result to bool throws.
        /// </summary>
        protected override bool AutoInc
        {
            get
            {
                return (bool)GetOriginalManagerPropertyValue("AutoInc");
            }
        }
        
        /// <summary>
        /// Same reflective read as AutoInc; the result is null if the loaded type has no such
        /// property.
        /// </summary>
        protected override IAutoIncrementStrategy AutoIncrementStrategy
        {
            get
            {
                return (IAutoIncrementStrategy)GetOriginalManagerPropertyValue("AutoIncrementStrategy");
            }
        }

        /// <summary>
        /// ManagedEntity is public, so it is read directly instead of through reflection.
        /// </summary>
        public override IEntityDefinition ManagedEntity => OriginalManager.ManagedEntity;

        /// <summary>
        /// Read by reflection like AutoInc, with the same throw when the property cannot be found.
        /// </summary>
        protected override bool UseOptimisticConcurrency
        {
            get
            {
                return (bool)GetOriginalManagerPropertyValue("UseOptimisticConcurrency");
            }
        }

        /// <summary>
        /// Returns this object's own dispatcher, not the loaded manager's. RemoveValidation edits
        /// the loaded manager's dispatcher instead.
        /// </summary>
        public override IValidateDispatch ValidateDispatch => base.ValidateDispatch;

        /// <summary>
        /// Most overrides from here on follow one pattern: the types array mirrors the override's
        /// own signature so the same overload on the loaded type is selected. Results of void
        /// members are discarded.
        /// </summary>
        protected override void AcceptManagedData(IEntityDefinition root, Agresso.Meta.DataCarrier dc)
        {
            CallOriginalMethod("AcceptManagedData",
                new System.Type[] { typeof(IEntityDefinition), typeof(Agresso.Meta.DataCarrier) },
                new object[] { root, dc });
        }

        /// <summary>
        /// The dynamic result of this void call is held in a local but not used.
        /// </summary>
        protected override void AddLinkedEntities(ILinkedEntityDefinitionCollection linkedEntities)
        {
            var result = CallOriginalMethod("AddLinkedEntities",
                new System.Type[] { typeof(ILinkedEntityDefinitionCollection) }, new object[] { linkedEntities });
        }

        protected override void AfterSave(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            CallOriginalMethod("AfterSave",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier) },
                new object[] { client, dc });
        }

        /// <summary>
        /// The boxed result is unboxed to bool, so a null return would throw here.
        /// </summary>
        protected override bool BeforeSave(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return (bool)CallOriginalMethod("BeforeSave", new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier) },
                new object[] { client, dc });
        }

        /// <summary>
        /// Runs the inherited ManagerBase BeforeSave on this object, bypassing the loaded manager.
        /// It is meant for subclasses that override BeforeSave and still want the framework
        /// default.
        /// </summary>
        protected bool BaseBeforeSave(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return base.BeforeSave(client, dc);
        }

        /// <summary>
        /// Returns the loaded manager's result, unboxed to bool.
        /// </summary>
        protected override bool CommitRowChanges(ClientContext client, Agresso.Meta.EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            var result = CallOriginalMethod("CommitRowChanges",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.EntityBase), typeof(IEntityDefinition), typeof(bool) },
                new object[] { client, entity, entityDef, doChildren });
            return (bool)result;
        }

        /// <summary>
        /// Inherited counterpart of CommitRowChanges, with the same purpose as BaseBeforeSave.
        /// </summary>
        protected bool BaseCommitRowChanges(ClientContext client, Agresso.Meta.EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return base.CommitRowChanges(client, entity, entityDef, doChildren);
        }
        protected override EntityDescriptionFiller CreateDescriptionFiller(IEntityDefinition definition)
        {
            return (EntityDescriptionFiller)CallOriginalMethod("CreateDescriptionFiller",
                new System.Type[] { typeof(IEntityDefinition) }, new object[] { definition });
        }
        
        protected override Agresso.Driver.Database.IEntityPersister CreateEntityPersister(IEntityDefinition definition)
        {
            return (Agresso.Driver.Database.IEntityPersister)CallOriginalMethod("CreateEntityPersister",
                new System.Type[] { typeof(IEntityDefinition) }, new object[] { definition });
        }
        
        /// <summary>
        /// Gives subclasses the inherited persister, as an alternative to the one the loaded
        /// manager creates.
        /// </summary>
        protected Agresso.Driver.Database.IEntityPersister BaseCreateEntityPersister(IEntityDefinition definition)
        {
            return base.CreateEntityPersister(definition);
        }
        
        /// <summary>
        /// Remoting members are forwarded as well, so the object reference comes from the loaded
        /// instance.
        /// </summary>
        public override System.Runtime.Remoting.ObjRef CreateObjRef(System.Type requestedType)
        {
            return (System.Runtime.Remoting.ObjRef)CallOriginalMethod("CreateObjRef",
                new System.Type[] { typeof(System.Type) }, new object[] { requestedType });
        }
        
        protected override bool CreateRow(Agresso.Meta.EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return (bool)CallOriginalMethod("CreateRow", new System.Type[] { typeof(Agresso.Meta.EntityBase), typeof(IEntityDefinition), typeof(bool) },
                new object[] { entity, entityDef, doChildren });
        }
        
        public override Agresso.Meta.DataCarrier CreateStructure(Agresso.Meta.DataCarrier dc, IEntityDefinition definition)
        {
            return (Agresso.Meta.DataCarrier)CallOriginalMethod("CreateStructure", new System.Type[] { typeof(Agresso.Meta.DataCarrier), typeof(IEntityDefinition) },
                new object[] { dc, definition });
        }
        
        /// <summary>
        /// Public, unlike most Base helpers, so code outside the subclass hierarchy can also get
        /// the inherited structure.
        /// </summary>
        public Agresso.Meta.DataCarrier BaseCreateStructure(Agresso.Meta.DataCarrier dc, IEntityDefinition definition)
        {
            return base.CreateStructure(dc, definition);
        }
        
        protected override bool DeleteChildRows(Agresso.Meta.EntityBase entity, IEntityDefinition entityDef)
        {
            return (bool)CallOriginalMethod("DeleteChildRows",
                new System.Type[] { typeof(Agresso.Meta.EntityBase), typeof(IEntityDefinition) }, new object[] { entity, entityDef });
        }
        
        protected override bool DeleteRow(Agresso.Meta.EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return (bool)CallOriginalMethod("DeleteRow",
                new System.Type[] { typeof(Agresso.Meta.EntityBase), typeof(IEntityDefinition), typeof(bool) }, new object[] { entity, entityDef, doChildren });
        }
        
        /// <summary>
        /// Equality comes from the loaded instance, so this wrapper's Equals answers as that
        /// instance's Equals does for the same argument.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (bool)CallOriginalMethod("Equals", new System.Type[] { typeof(object) }, new object[] { obj });
        }
        
        /// <summary>
        /// The select hooks are forwarded, so the loaded manager adds its own extra selects.
        /// </summary>
        protected override void ExtraSelects(ClientContext client, Agresso.Meta.DataCarrier dc, string where, ISql sql, string[] selectTables)
        {
            CallOriginalMethod("ExtraSelects",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier), typeof(string), typeof(ISql), typeof(string[]) },
                new object[] { client, dc, where, sql, selectTables });
        }
        
        /// <summary>
        /// Inherited counterpart of ExtraSelects for subclasses that replace the forwarded version.
        /// </summary>
        protected void BaseExtraSelects(ClientContext client, Agresso.Meta.DataCarrier dc, string @where, ISql sql, string[] selectTables)
        {
            base.ExtraSelects(client, dc, @where, sql, selectTables);
        }
        
        public override void FilterSelect(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            CallOriginalMethod("FilterSelect", new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier) }, new object[] { client, dc });
        }
        
        protected override void FilterWithDataControl(ClientContext client, Agresso.Meta.DataCarrier dc, IEntityDefinition def)
        {
            CallOriginalMethod("FilterWithDataControl", new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier), typeof(IEntityDefinition) },
                new object[] { client, dc, def });
        }
        
        public override string GetAttributeIdForField(ClientContext client, Agresso.Types.IRow row, string field, string attId)
        {
            return (string)CallOriginalMethod("GetAttributeIdForField",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Types.IRow), typeof(string), typeof(string) }, new object[] { client, row, field, attId });
        }
        
        public override object GetDefault(ClientContext client, string tableName, string columnName, IEntityDefinition definition)
        {
            return (object)CallOriginalMethod("GetDefault", new System.Type[] { typeof(ClientContext), typeof(string), typeof(string), typeof(IEntityDefinition) },
                new object[] { client, tableName, columnName, definition });
        }

        public override Agresso.Meta.DataCarrier GetEmpty(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return (Agresso.Meta.DataCarrier)CallOriginalMethod("GetEmpty",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier) }, new object[] { client, dc });
        }
        
        /// <summary>
        /// Public helper that runs the inherited GetEmpty.
        /// </summary>
        public Agresso.Meta.DataCarrier BaseGetEmpty(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return base.GetEmpty(client, dc);
        }

        /// <summary>
        /// Null types select the parameterless GetHashCode. The boxed int is unboxed, which keeps
        /// it consistent with the forwarded Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)CallOriginalMethod("GetHashCode", null, null);
        }

        public override Agresso.Meta.DataCarrier GetListBoxes(ClientContext client)
        {
            return (Agresso.Meta.DataCarrier)CallOriginalMethod("GetListBoxes",
                new System.Type[] { typeof(ClientContext) }, new object[] { client });
        }

        public override Agresso.Meta.DataCarrier GetNew(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return (Agresso.Meta.DataCarrier)CallOriginalMethod("GetNew",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier) }, new object[] { client, dc });
        }

        /// <summary>
        /// The boxed result is unboxed to long. Both auto-increment counters come from the loaded
        /// manager.
        /// </summary>
        protected override long GetNextAutoInc(string tableName, string autoIncFieldName, Agresso.Types.IRow headerRow, Agresso.Meta.AndQuery filter)
        {
            return (long)CallOriginalMethod("GetNextAutoInc",
                new System.Type[] { typeof(string), typeof(string), typeof(Agresso.Types.IRow), typeof(Agresso.Meta.AndQuery) },
                new object[] { tableName, autoIncFieldName, headerRow, filter });
        }

        protected override long GetNextGlobalAutoInc(string tableName, string autoIncFieldName, Agresso.Types.IRow currentRow, Agresso.Meta.AndQuery filter)
        {
            return (long)CallOriginalMethod("GetNextGlobalAutoInc",
                new System.Type[] { typeof(string), typeof(string), typeof(Agresso.Types.IRow), typeof(Agresso.Meta.AndQuery) },
                new object[] { tableName, autoIncFieldName, currentRow, filter });
        }

        protected override string GetParentJoin(IRelationDefinition relation, string parentprefix, string childprefix)
        {
            return (string)CallOriginalMethod("GetParentJoin",
                new System.Type[] { typeof(IRelationDefinition), typeof(string), typeof(string) }, new object[] { relation, parentprefix, childprefix });
        }

        /// <summary>
        /// Null types and arguments select the parameterless overload on the loaded instance.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return CallOriginalMethod("InitializeLifetimeService", null, null);
        }

        protected override Agresso.Types.IRow OnAddRow(ClientContext client, Agresso.Meta.DataCarrier dc, string tableName, Agresso.Types.IRow parentRow)
        {
            return (Agresso.Types.IRow)CallOriginalMethod("OnAddRow",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier), typeof(string), typeof(Agresso.Types.IRow) },
                new object[] { client, dc, tableName, parentRow });
        }

        protected override void OnAfterAddedRow(Agresso.Meta.DataCarrier dc, Agresso.Types.IRow newRow, Agresso.Types.IRow parentRow)
        {
            CallOriginalMethod("OnAfterAddedRow", 
                new System.Type[] { typeof(Agresso.Meta.DataCarrier), typeof(Agresso.Types.IRow), typeof(Agresso.Types.IRow) }, new object[] { dc, newRow, parentRow });
        }

        /// <summary>
        /// Not forwarded: runs the inherited ManagerBase logic on this object.
        /// </summary>
        protected override void OnDefaultFromField(ClientContext client, Agresso.Types.IRow row, string validatedField)
        {
            base.OnDefaultFromField(client, row, validatedField);
        }

        protected override void OnDeleteRows(ClientContext client, Agresso.Meta.DataCarrier dc, string tableName, Agresso.Types.IRow[] rowsToBeDeleted)
        {
            CallOriginalMethod("OnDeleteRows", 
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier), typeof(string), typeof(Agresso.Types.IRow[]) },
                new object[] { client, dc, tableName, rowsToBeDeleted });
        }

        /// <summary>
        /// The first parameter is a string here, and the types array matches that.
        /// </summary>
        protected override void OnFillDescriptions(string client, Agresso.Meta.DataCarrier dc)
        {
            CallOriginalMethod("OnFillDescriptions", 
                new System.Type[] { typeof(string), typeof(Agresso.Meta.DataCarrier) }, new object[] { client, dc });
        }

        protected override object OnGetDefaultOverride(ClientContext client, string tableName, string columnName)
        {
            return (object)CallOriginalMethod("OnGetDefaultOverride", 
                new System.Type[] { typeof(ClientContext), typeof(string), typeof(string) }, new object[] { client, tableName, columnName });
        }

        protected override Agresso.Types.DefaultCollection OnGetDefaultValueColl(ClientContext client, string tableName, IEntityDefinition definition)
        {
            return (Agresso.Types.DefaultCollection)CallOriginalMethod("OnGetDefaultValueColl",
                new System.Type[] { typeof(ClientContext), typeof(string), typeof(IEntityDefinition) }, new object[] { client, tableName, definition });
        }

        protected override Agresso.Meta.DataCarrier OnGetEmpty(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return (Agresso.Meta.DataCarrier)CallOriginalMethod("OnGetEmpty", 
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier) }, new object[] { client, dc });
        }

        /// <summary>
        /// Inherited counterpart of OnGetEmpty.
        /// </summary>
        protected Agresso.Meta.DataCarrier BaseOnGetEmpty(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return base.OnGetEmpty(client, dc);
        }

        protected override Agresso.Data.DataList OnGetList(ClientContext client, Agresso.Data.TableField field, Agresso.Data.RowPosition data, Agresso.Data.BatchOffset offset)
        {
            return (Agresso.Data.DataList)CallOriginalMethod("OnGetList",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Data.TableField), typeof(Agresso.Data.RowPosition), typeof(Agresso.Data.BatchOffset) },
                new object[] { client, field, data, offset });
        }

        protected override Agresso.Meta.DataCarrier OnGetNew(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return (Agresso.Meta.DataCarrier)CallOriginalMethod("OnGetNew", new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier) }, new object[] { client, dc });
        }

        /// <summary>
        /// Runs the inherited save logic on this object instead of forwarding it. Virtual calls
        /// made inside that logic resolve to the overrides in this class. When the save fails but
        /// dc reports no errors, pending application messages are copied into Ctx.
        /// </summary>
        protected override bool OnSave(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            var result = base.OnSave(client, dc);
            if (!result)
            {
                // Messages are gathered only when the carrier has no errors of its own. That way a
                // failed save still leaves a reason for the caller.
                if (!dc.HasErrors)
                {
                    // The loop relies on each GetNextMessage call removing one message so Count
                    // reaches zero. The messages are therefore consumed from the application
                    // context, not just copied.
                    while (Agresso.Foundation.AppContext.Current.Message.Count > 0)
                    {
                        Ctx.AppContextMessages.Add(Agresso.Foundation.AppContext.Current.Message.GetNextMessage().Message);
                    }
                }
            }
            return result;
        }
        
        protected override Agresso.Meta.DataCarrier OnSelect(ClientContext client, Agresso.Meta.DataCarrier dc, EntityQuery query, string[] selectTables)
        {
            return (Agresso.Meta.DataCarrier)CallOriginalMethod("OnSelect",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier), typeof(EntityQuery), typeof(string[]) },
                new object[] { client, dc, query, selectTables });
        }
        
        /// <summary>
        /// Inherited counterpart of OnSelect for subclasses that build their own select.
        /// </summary>
        protected Agresso.Meta.DataCarrier BaseOnSelect(ClientContext client, Agresso.Meta.DataCarrier dc, EntityQuery query, string[] selectTables)
        {
            return base.OnSelect(client, dc, query, selectTables);
        }
        
        /// <summary>
        /// The validation entry points here run the ManagerBase versions on this object and are not
        /// forwarded.
        /// </summary>
        protected override bool OnValidate(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return base.OnValidate(client, dc);
        }
        
        /// <summary>
        /// Runs the inherited row validation for a single row; not forwarded.
        /// </summary>
        protected override bool OnValidate(ClientContext client, Agresso.Types.IRow row, IEntityDefinition definition, string lastColumn)
        {
            return base.OnValidate(client, row, definition, lastColumn);
        }
        
        /// <summary>
        /// The ref level is passed straight through to the base call, so any change it makes
        /// reaches the caller.
        /// </summary>
        protected override bool OnValidateField(ClientContext client, IEntityDefinition def, string field, Agresso.Types.IRow row, ref ValidationLevel level)
        {
            return base.OnValidateField(client, def, field, row, ref level);
        }
        
        /// <summary>
        /// Unlike the other OnValidateField overload, this one is forwarded to the loaded manager.
        /// </summary>
        protected override bool OnValidateField(ClientContext client, Agresso.Types.IRow row, string fieldName)
        {
            return (bool)CallOriginalMethod("OnValidateField",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Types.IRow), typeof(string) }, new object[] { client, row, fieldName });
        }

        protected override bool PostSave(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return (bool)CallOriginalMethod("PostSave",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier) }, new object[] { client, dc });
        }
        
        /// <summary>
        /// Inherited counterpart of PostSave.
        /// </summary>
        protected bool BasePostSave(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return base.PostSave(client, dc);
        }

        protected override void PostSaveRow(ClientContext client, Agresso.Meta.EntityBase entity, IEntityDefinition entityDef)
        {
            CallOriginalMethod("PostSaveRow",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.EntityBase), typeof(IEntityDefinition) },
                new object[] { client, entity, entityDef });
        }
        
        protected override bool PreSave(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return (bool)CallOriginalMethod("PreSave", new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.DataCarrier) }, new object[] { client, dc });
        }
        
        /// <summary>
        /// Inherited counterpart of PreSave.
        /// </summary>
        protected bool BasePreSave(ClientContext client, Agresso.Meta.DataCarrier dc)
        {
            return base.PreSave(client, dc);
        }
        
        protected override bool PreSaveRow(ClientContext client, Agresso.Meta.EntityBase entity, IEntityDefinition entityDef)
        {
            return (bool)CallOriginalMethod("PreSaveRow",
                new System.Type[] { typeof(ClientContext), typeof(Agresso.Meta.EntityBase), typeof(IEntityDefinition) },
                new object[] { client, entity, entityDef });
        }
        
        /// <summary>
        /// Inherited counterpart of PreSaveRow.
        /// </summary>
        protected bool BasePreSaveRow(ClientContext client, Agresso.Meta.EntityBase entity, IEntityDefinition entityDef)
        {
            return base.PreSaveRow(client, entity, entityDef);
        }
        
        protected override void PrepareSelectQuery(ClientContext client, EntityQuery query, IEntityDefinition definition)
        {
            CallOriginalMethod("PrepareSelectQuery", 
                new System.Type[] { typeof(ClientContext), typeof(EntityQuery), typeof(IEntityDefinition) }, new object[] { client, query, definition });
        }
        
        protected override void PrepareSelectWhere(ClientContext client, EntityQuery query, IEntityDefinition definition,
            string tablePrefix, ref string where)
        {
            // The arguments array is kept in a local because reflection writes the final value of
            // a ref argument back into the array.
            var parameters = new object[] { client, query, definition, tablePrefix, where };
            // MakeByRefType describes the ref string parameter, which the exact match needs. The
            // updated value is then read from slot 4, so a where clause changed by the loaded
            // manager reaches the caller.
            CallOriginalMethod("PrepareSelectWhere", 
                new System.Type[] { typeof(ClientContext), typeof(EntityQuery), typeof(IEntityDefinition), typeof(string), typeof(string).MakeByRefType() },
                parameters);
            where = (string)parameters[4];
        }
        
        /// <summary>
        /// The loaded manager registers its defaulting handlers on the dispatcher passed here.
        /// </summary>
        protected override void RegisterDefaultingHandler(IDefaultingHandlerDispatch defaultDispatch)
        {
            CallOriginalMethod("RegisterDefaultingHandler", 
                new System.Type[] { typeof(IDefaultingHandlerDispatch) }, new object[] { defaultDispatch });
        }
        
        /// <summary>
        /// The loaded manager's RegisterValidation receives the dispatcher passed here. The dynamic
        /// result is not used.
        /// </summary>
        public override void RegisterValidation(IValidateDispatch valDisp)
        {
            var result = CallOriginalMethod("RegisterValidation",
                new System.Type[] { typeof(IValidateDispatch) }, new object[] { valDisp });
        }
        
        protected override bool SaveChildRows(Agresso.Meta.EntityBase entity, IEntityDefinition entityDef)
        {
            return (bool)CallOriginalMethod("SaveChildRows", new System.Type[] { typeof(Agresso.Meta.EntityBase), typeof(IEntityDefinition) }, new object[] { entity, entityDef });
        }
        
        /// <summary>
        /// Inherited counterpart of SaveChildRows.
        /// </summary>
        protected bool BaseSaveChildRows(Agresso.Meta.EntityBase entity, IEntityDefinition entityDef)
        {
            return base.SaveChildRows(entity, entityDef);
        }
        
        protected override bool SaveRow(Agresso.Meta.EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return (bool)CallOriginalMethod("SaveRow", new System.Type[] { typeof(Agresso.Meta.EntityBase), typeof(IEntityDefinition), typeof(bool) }, new object[] { entity, entityDef, doChildren });
        }
        
        /// <summary>
        /// Inherited counterpart of SaveRow.
        /// </summary>
        protected bool BaseSaveRow(Agresso.Meta.EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return base.SaveRow(entity, entityDef, doChildren);
        }
        
        protected override void SelectChildren(ClientContext client, Agresso.Meta.DataCarrier dc, string headerWhere, ISql headerQuery, string headerTables, string prefix,
            IEntityDefinition headDef, IEntityDefinition childDef, IRelationDefinition relation, string[] selectTables, EntityQuery entityQuery)
        {
            // Eleven types are listed in the same order as the eleven arguments. Swapping two of
            // them would stop the exact match from finding the method.
            CallOriginalMethod("SelectChildren",
                new System.Type[]
                {
                    typeof(ClientContext), typeof(Agresso.Meta.DataCarrier), typeof(string), typeof(ISql), typeof(string), typeof(string), typeof(IEntityDefinition),
                    typeof(IEntityDefinition), typeof(IRelationDefinition), typeof(string[]), typeof(EntityQuery)
                },
                new object[] { client, dc, headerWhere, headerQuery, headerTables, prefix, headDef, childDef, relation, selectTables, entityQuery }
            );
        }
        
        /// <summary>
        /// Inherited counterpart of SelectChildren.
        /// </summary>
        protected void BaseSelectChildren(ClientContext client, Agresso.Meta.DataCarrier dc, string headerWhere, ISql headerQuery, string headerTables, string prefix,
            IEntityDefinition headDef, IEntityDefinition childDef, IRelationDefinition relation, string[] selectTables, EntityQuery entityQuery)
        {
            base.SelectChildren(client, dc, headerWhere, headerQuery, headerTables, prefix, headDef, childDef, relation, selectTables, entityQuery);
        }

        /// <summary>
        /// Text comes from the loaded instance; null types select its parameterless ToString.
        /// </summary>
        public override string ToString()
        {
            return (string)CallOriginalMethod("ToString", null, null);
        }
        
        /// <summary>
        /// Client translation is decided by the loaded manager.
        /// </summary>
        public override string TranslateClient(string client)
        {
            return (string)CallOriginalMethod("TranslateClient", new System.Type[] { typeof(string) }, new object[] { client });
        }

        protected override bool UpdateRow(Agresso.Meta.EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return (bool)CallOriginalMethod("UpdateRow", new System.Type[] { typeof(Agresso.Meta.EntityBase), typeof(IEntityDefinition), typeof(bool) }, new object[] { entity, entityDef, doChildren });
        }
        
        /// <summary>
        /// Inherited counterpart of UpdateRow.
        /// </summary>
        protected bool BaseUpdateRow(Agresso.Meta.EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return base.UpdateRow(entity, entityDef, doChildren);
        }
        
        /// <summary>
        /// Whether child queries use SELECT DISTINCT is decided by the loaded manager.
        /// </summary>
        protected override bool UseSelectDistinctForChildQuery(IEntityDefinition childDef)
        {
            return (bool)CallOriginalMethod("UseSelectDistinctForChildQuery", new System.Type[] { typeof(IEntityDefinition) }, new object[] { childDef });
        }
        
        /// <summary>
        /// Row validation from outside goes to the loaded manager, while the OnValidate hooks above
        /// run the inherited logic.
        /// </summary>
        public override bool ValidateRow(ClientContext client, Agresso.Types.IRow row)
        {
            return (bool)CallOriginalMethod("ValidateRow", new System.Type[] { typeof(ClientContext), typeof(Agresso.Types.IRow) }, new object[] { client, row });
        }
    }
}
