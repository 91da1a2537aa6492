/*
 * Wraps another master file manager that is created at runtime from an assembly and class name
 * supplied by a derived class, and forwards most overridable members to that inner instance
 * through reflection. The inner instance is built lazily on first use of OriginalManager, and
 * every forwarded call goes through CallOriginalMethod, which records any failure in Ctx before
 * rethrowing it. Derived classes can remove single validators or defaulters from the inner
 * instance's private registries by table, column and method name. The Base* methods run the
 * framework base class's own logic on this wrapper instead of the inner instance. Ctx has to be
 * assigned before a forwarded call can fail and before OnSave reports a failed save, because both
 * read it.
 */
namespace CALVAREN.Service.AgressoServices.Base
{
    using Agresso.Driver.Database;
    using Agresso.Foundation;
    using Agresso.Meta;
    using Agresso.Module.Fundamentals.Attributes;
    using Agresso.Server.Foundation;
    using Agresso.Types;
    using CALVAREN.Service.Base;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting;

    /// <summary>
    /// Abstract wrapper: a derived class names the assembly and type through Dll and Instance, and
    /// can then override single members while everything else keeps the inner instance's behavior.
    /// </summary>
    internal abstract class CustomMasterFileManagerBase : MasterFileManagerBase
    {
        /// <summary>
        /// Holds the inner manager. Lazy defers creating it until first use, so the abstract Dll
        /// and Instance overrides are not read while the base constructor is still running.
        /// </summary>
        private readonly Lazy<MasterFileManagerBase> _originalManager;

        /// <summary>
        /// Assembly file name or path of the inner manager; only the file name without its
        /// extension is used to load it.
        /// </summary>
        internal abstract string Dll { get; }
        /// <summary>
        /// Full type name passed to Assembly.CreateInstance, so it must include the namespace for
        /// the type to be found.
        /// </summary>
        internal abstract string Instance { get; }

        /// <summary>
        /// Only sets up the lazy factory; no assembly is loaded and no object is created here.
        /// </summary>
        internal CustomMasterFileManagerBase()
        {
            // Lazy with a value factory uses the thread-safe default mode and caches an exception
            // thrown by the factory, so after one failed creation each later access to
            // OriginalManager throws that same exception.
            _originalManager = new Lazy<MasterFileManagerBase>(() =>
            {
                // Path.GetFileNameWithoutExtension turns a value such as "Lib.Managers.dll" into
                // "Lib.Managers", which is then resolved as an assembly name by the runtime's
                // normal probing rules rather than as a file path.
                var dll = Assembly.Load(Path.GetFileNameWithoutExtension(Dll));
                // CreateInstance uses the public parameterless constructor and returns null when
                // no type with that name exists in the assembly.
                var obj = dll.CreateInstance(Instance);

                // A missing type ends creation here with an exception that names the requested
                // type.
                if (obj == null) throw new Exception("Object: " + Instance + ". Could not be created. Contact support");

                // The "as" cast yields null when the created object does not derive from
                // MasterFileManagerBase; that null is then cached as the value.
                return obj as MasterFileManagerBase;
            }
            );
        }

        /// <summary>
        /// First access triggers loading and creation; every forwarding member in this class goes
        /// through this property.
        /// </summary>
        protected MasterFileManagerBase OriginalManager { get { return _originalManager.Value; } }

        /// <summary>
        /// Service context that receives errors from forwarded calls and messages from a failed
        /// save; it is not set by this class.
        /// </summary>
        public CalvarenServiceContext Ctx { get; set; }

        /// <summary>
        /// Removes one validator, matched by its method name, from the table and column entry of
        /// the inner instance's private validation map. Only the first matching validator is
        /// removed, and nothing happens when none matches.
        /// </summary>
        protected void RemoveValidation(string table, string column, string validatorName)
        {
            // The validation map is a private field of the dispatcher, so it is reached by
            // reflection; if the field is not found, the null-conditional chain leaves the map
            // null and the method does nothing.
            var validationMapField = OriginalManager.ValidateDispatch.GetType().GetField("_validationMap", BindingFlags.Instance | BindingFlags.NonPublic);
            var _validations = validationMapField?.GetValue(OriginalManager.ValidateDispatch) as Dictionary<string, ValidateField[]>;

            // Map keys combine table and column with a percent sign, for example table "T" and
            // column "C" give "T%C".
            var tableColumnKey = table + "%" + column;
            // The key must already exist in the map: the dictionary indexer throws
            // KeyNotFoundException for a table and column that have no validators.
            var fieldValidation = _validations?[tableColumnKey].FirstOrDefault(x => x.Method.Name == validatorName);

            if (fieldValidation != null)
            {
                // The entry is an array, so it is copied to a list, the validator removed, and a
                // new array stored back under the same key.
                var validateFields = _validations[tableColumnKey].ToList();
                validateFields.Remove(fieldValidation);
                _validations[tableColumnKey] = validateFields.ToArray();

                // A key left with no validators is dropped entirely rather than kept with an empty
                // array.
                if (!_validations[tableColumnKey].Any())
                {
                    _validations.Remove(tableColumnKey);
                }

                // The dictionary was changed in place, so this write puts back the same instance;
                // afterwards the dispatcher no longer runs the removed validator for that field.
                validationMapField.SetValue(OriginalManager.ValidateDispatch, _validations);
            }
        }

        /// <summary>
        /// Removes one defaulting handler, matched by its method name, from the table and column
        /// entry of the inner instance's default value dispatcher. Only the first match is removed.
        /// </summary>
        protected void RemoveDefaulter(string table, string column, string defaulterName)
        {
            // DefaultValueDispatch is read by reflection; the explicit cast throws if the property
            // is missing or holds a different dispatcher type.
            var defaultValueDispatch = (DefaultingHandlerDispatch)GetOriginalManagerPropertyValue("DefaultValueDispatch");
            // The handler lists sit in a non-public field; when the field is not found,
            // delegateLists is null and the method does nothing.
            var delegateLists = defaultValueDispatch.GetType().GetField("DelegateLists", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(defaultValueDispatch) as Dictionary<string, List<DefaultingHandler>>;
            // Same "table%column" key form as the validation map, for example "T%C".
            var key = table + "%" + column;
            // As with validators, a key that is absent from the dictionary makes the indexer throw
            // KeyNotFoundException.
            var delegateMethod = delegateLists != null ? delegateLists[key].FirstOrDefault(x => x.Method.Name == defaulterName) : null;

            if (delegateMethod != null)
            {
                // The list is changed in place, so the dispatcher sees the removal at once; unlike
                // RemoveValidation, an emptied list stays in the dictionary under its key.
                delegateLists[key].Remove(delegateMethod);
            }
        }
        #region Helper methods

        /// <summary>
        /// Reads any property of the inner instance by name, including non-public and static ones,
        /// and returns null when no property has that name.
        /// </summary>
        protected dynamic GetOriginalManagerPropertyValue(string propertyName)
        {
            // Protected members cannot be reached through a MasterFileManagerBase reference from
            // this class, which is why reflection is used here and for the protected getters
            // below.
            var propertyInfo = GetOriginalManagerProperty(propertyName);

            if (propertyInfo == null) return null;

            // For a static property the instance argument is ignored by reflection; the same call
            // covers both kinds.
            return propertyInfo.GetValue(OriginalManager);
        }

        protected PropertyInfo GetOriginalManagerProperty(string propertyName)
        {
            // Looks up by name on the runtime type of the inner instance, so members it declares
            // itself are found as well as public and protected inherited ones; the first match is
            // returned.
            return OriginalManager.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault(x => x.Name == propertyName);
        }

        protected FieldInfo GetOriginalManagerField(string fieldName)
        {
            // Same lookup for fields; private fields declared only in base classes are not
            // returned by GetFields on the derived type.
            return OriginalManager.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault(x => x.Name == fieldName);
        }

        /// <summary>
        /// Reads a field of the inner instance by name and returns null when no field has that
        /// name.
        /// </summary>
        protected object GetOriginalManagerFieldValue(string fieldName)
        {
            var field = GetOriginalManagerField(fieldName);

            if (field == null) return null;

            return field.GetValue(OriginalManager);
        }

        /// <summary>
        /// Invokes a method of the inner instance by name and exact parameter types and returns its
        /// result boxed, or null for a void method.
        /// </summary>
        protected dynamic CallOriginalMethod(string methodName, Type[] parameterTypes, object[] parameters)
        {
            // A null type list means the parameterless overload, for example GetDimValueColName()
            // rather than GetDimValueColName(string).
            if (parameterTypes == null)
            {
                parameterTypes = new Type[0];
            }

            // ExactBinding requires the parameter types to match the declaration exactly, so the
            // types arrays passed by the callers below pick a single overload; by-ref parameters
            // need MakeByRefType.
            var methodInfo = OriginalManager.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.InvokeMethod | BindingFlags.ExactBinding, null, parameterTypes, null);
            object value;
            try
            {
                // When no method matched, methodInfo is null and this line throws inside the try.
                // Exceptions raised by the invoked method arrive wrapped in a
                // TargetInvocationException.
                value = methodInfo.Invoke(OriginalManager, parameters);
            }
            catch (Exception e)
            {
                // The exception is recorded in the service context exactly as caught, which is the
                // reflection wrapper for failures inside the target method.
                Ctx.AddError(e);
                // Rethrowing keeps the stack trace, so callers still see the failure after it has
                // been logged.
                throw;
            }

            return value;
        }
        #endregion

        #region Dubplicate properties from Original Manager
        #region Property Getters

        /// <summary>
        /// Public members of the inner instance are read directly; only protected ones need
        /// reflection.
        /// </summary>
        public override string AttributeId => OriginalManager.AttributeId;

        /// <summary>
        /// Unboxing to bool throws if the property is not found, since the helper then returns
        /// null.
        /// </summary>
        protected override bool AutoInc => (bool)GetOriginalManagerPropertyValue("AutoInc");

        /// <summary>
        /// Read through reflection because the property is protected on the inner instance.
        /// </summary>
        protected override IAutoIncrementStrategy AutoIncrementStrategy => (IAutoIncrementStrategy)GetOriginalManagerPropertyValue("AutoIncrementStrategy");

        public override bool HasAddress => OriginalManager.HasAddress;
        public override bool HasFlexiFields => OriginalManager.HasFlexiFields;
        public override bool HasRelation => OriginalManager.HasRelation;
        public override IEntityDefinition ManagedEntity => OriginalManager.ManagedEntity;
        public override bool UniqueMasterFile => OriginalManager.UniqueMasterFile;
        /// <summary>
        /// Like AutoInc, a missing property surfaces as an exception from the unboxing cast.
        /// </summary>
        protected override bool UseOptimisticConcurrency => (bool)GetOriginalManagerPropertyValue("UseOptimisticConcurrency");

        /// <summary>
        /// Unlike the getters above, this returns the wrapper's own dispatcher from the base class,
        /// not the inner instance's, while RemoveValidation works on the inner instance's
        /// dispatcher.
        /// </summary>
        public override IValidateDispatch ValidateDispatch => base.ValidateDispatch;

        #endregion

        #endregion

        #region Exposing original methods
        #region Protected Methods

        /// <summary>
        /// Each override below forwards to the inner instance's method with the same name and
        /// signature, so the inner implementation runs on the inner object's own state, not on this
        /// wrapper.
        /// </summary>
        protected override void AcceptManagedData(IEntityDefinition root, DataCarrier dc)
        {
            CallOriginalMethod("AcceptManagedData", new Type[] { typeof(IEntityDefinition), typeof(DataCarrier) }, new object[] { root, dc });
        }

        protected override void AddLinkedEntities(ILinkedEntityDefinitionCollection linkedEntities)
        {
            // The forwarded method is void, so the returned value is always null and is not used.
            var valAdd = CallOriginalMethod("AddLinkedEntities", new Type[] { typeof(ILinkedEntityDefinitionCollection) }, new object[] { linkedEntities });
        }

        protected override void AfterSave(ClientContext client, DataCarrier dc)
        {
            CallOriginalMethod("AfterSave", new Type[] { typeof(ClientContext), typeof(DataCarrier) }, new object[] { client, dc });
        }

        /// <summary>
        /// The boxed result is unboxed to bool; a null result would throw here.
        /// </summary>
        protected override bool BeforeSave(ClientContext client, DataCarrier dc)
        {
            return (bool)CallOriginalMethod("BeforeSave", new Type[] { typeof(ClientContext), typeof(DataCarrier) }, new object[] { client, dc });
        }

        /// <summary>
        /// Runs the framework's own BeforeSave on this wrapper, skipping the inner instance, so a
        /// derived override can choose between the two behaviors. The Base* methods below follow
        /// the same pattern; inside them, calls to virtual members still reach this class's
        /// forwarding overrides.
        /// </summary>
        protected bool BaseBeforeSave(ClientContext client, DataCarrier dc)
        {
            return base.BeforeSave(client, dc);
        }

        /// <summary>
        /// Commits through the inner instance; the result reports whether the row changes were
        /// committed.
        /// </summary>
        protected override bool CommitRowChanges(ClientContext client, EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            var valCommit = CallOriginalMethod("CommitRowChanges", new Type[] { typeof(ClientContext), typeof(EntityBase), typeof(IEntityDefinition), typeof(bool) }, new object[] { client, entity, entityDef, doChildren });

            return (bool)valCommit;
        }

        /// <summary>
        /// Framework commit logic run on this wrapper; per-row steps it calls, such as SaveRow,
        /// still forward to the inner instance unless overridden.
        /// </summary>
        protected bool BaseCommitRowChanges(ClientContext client, EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return base.CommitRowChanges(client, entity, entityDef, doChildren);
        }

        protected override EntityDescriptionFiller CreateDescriptionFiller(IEntityDefinition definition)
        {
            return (EntityDescriptionFiller)CallOriginalMethod("CreateDescriptionFiller", new Type[] { typeof(IEntityDefinition) }, new object[] { definition });
        }

        /// <summary>
        /// The persister comes from the inner instance, so persistence uses its configuration.
        /// </summary>
        protected override IEntityPersister CreateEntityPersister(IEntityDefinition definition)
        {
            return (IEntityPersister)CallOriginalMethod("CreateEntityPersister", new Type[] { typeof(IEntityDefinition) }, new object[] { definition });
        }

        protected IEntityPersister BaseCreateEntityPersister(IEntityDefinition definition)
        {
            return base.CreateEntityPersister(definition);
        }
        /// <summary>
        /// Remoting references are produced by the inner object, so a remote client is given a
        /// reference based on the inner instance.
        /// </summary>
        public override ObjRef CreateObjRef(Type requestedType)
        {
            return (ObjRef)CallOriginalMethod("CreateObjRef", new Type[] { typeof(Type) }, new object[] { requestedType });
        }

        protected override bool CreateRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return (bool)CallOriginalMethod("CreateRow", new Type[] { typeof(EntityBase), typeof(IEntityDefinition), typeof(bool) }, new object[] { entity, entityDef, doChildren });
        }

        /// <summary>
        /// Returns the structure built by the inner instance; the cast throws if it returns another
        /// type.
        /// </summary>
        public override DataCarrier CreateStructure(DataCarrier dc, IEntityDefinition definition)
        {
            return (DataCarrier)CallOriginalMethod("CreateStructure", new Type[] { typeof(DataCarrier), typeof(IEntityDefinition) }, new object[] { dc, definition });
        }

        /// <summary>
        /// Public, unlike most Base* methods, so callers outside the derived classes can build the
        /// structure with the base framework's logic.
        /// </summary>
        public DataCarrier BaseCreateStructure(DataCarrier dc, IEntityDefinition definition)
        {
            return base.CreateStructure(dc, definition);
        }

        protected override bool DeleteChildRows(EntityBase entity, IEntityDefinition entityDef)
        {
            return (bool)CallOriginalMethod("DeleteChildRows", new Type[] { typeof(EntityBase), typeof(IEntityDefinition) }, new object[] { entity, entityDef });
        }

        protected override bool DeleteRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return (bool)CallOriginalMethod("DeleteRow", new Type[] { typeof(EntityBase), typeof(IEntityDefinition), typeof(bool) }, new object[] { entity, entityDef, doChildren });
        }

        /// <summary>
        /// Equality is decided by the inner instance's Equals with obj as its argument.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (bool)CallOriginalMethod("Equals", new Type[] { typeof(object) }, new object[] { obj });
        }

        /// <summary>
        /// Two Exists overloads exist; the types array selects the one taking a client and a key
        /// string.
        /// </summary>
        protected override bool Exists(ClientContext client, string keyColVal)
        {
            return (bool)CallOriginalMethod("Exists", new Type[] { typeof(ClientContext), typeof(string) }, new object[] { client, keyColVal });
        }

        /// <summary>
        /// Here the single TDimValue parameter type selects the other overload.
        /// </summary>
        public override bool Exists(TDimValue dimValue)
        {
            return (bool)CallOriginalMethod("Exists", new Type[] { typeof(TDimValue) }, new object[] { dimValue });
        }

        /// <summary>
        /// The dictionary type must match the declared IDictionary&lt;string, object&gt; exactly
        /// because of ExactBinding.
        /// </summary>
        protected override bool ExistsByMultipleKeys(ClientContext client, IDictionary<string, object> keyColsAndVals)
        {
            return (bool)CallOriginalMethod("ExistsByMultipleKeys", new Type[] { typeof(ClientContext), typeof(IDictionary<string, object>) }, new object[] { client, keyColsAndVals });
        }

        /// <summary>
        /// Extra selects run on the inner instance and write into the given DataCarrier.
        /// </summary>
        protected override void ExtraSelects(ClientContext client, DataCarrier dc, string where, ISql sql, string[] selectTables)
        {
            CallOriginalMethod("ExtraSelects", new Type[] { typeof(ClientContext), typeof(DataCarrier), typeof(string), typeof(ISql), typeof(string[]) }, new object[] { client, dc, where, sql, selectTables });
        }

        /// <summary>
        /// Base framework version, for derived classes that add selects without the inner
        /// instance's ones.
        /// </summary>
        protected void BaseExtraSelects(ClientContext client, DataCarrier dc, string where, ISql sql, string[] selectTables)
        {
            base.ExtraSelects(client, dc, where, sql, selectTables);
        }

        public override void FilterSelect(ClientContext client, DataCarrier dc)
        {
            CallOriginalMethod("FilterSelect", new Type[] { typeof(ClientContext), typeof(DataCarrier) }, new object[] { client, dc });
        }

        protected override void FilterWithDataControl(ClientContext client, DataCarrier dc, IEntityDefinition def)
        {
            CallOriginalMethod("FilterWithDataControl", new Type[] { typeof(ClientContext), typeof(DataCarrier), typeof(IEntityDefinition) }, new object[] { client, dc, def });
        }

        /// <summary>
        /// Reads one entry by its key string through the inner instance.
        /// </summary>
        public override DataCarrier Get(ClientContext client, string o)
        {
            return (DataCarrier)CallOriginalMethod("Get", new Type[] { typeof(ClientContext), typeof(string) }, new object[] { client, o });
        }

        public override DataCarrier Get(TDimValue dimValue)
        {
            return (DataCarrier)CallOriginalMethod("Get", new Type[] { typeof(TDimValue) }, new object[] { dimValue });
        }

        public override string GetAttributeIdForField(ClientContext client, IRow row, string field, string attId)
        {
            return (string)CallOriginalMethod("GetAttributeIdForField", new Type[] { typeof(ClientContext), typeof(IRow), typeof(string), typeof(string) }, new object[] { client, row, field, attId });
        }

        /// <summary>
        /// Fully qualified types are used here, and the same types must appear in the array for the
        /// overload to be found.
        /// </summary>
        protected override Agresso.Interface.CoreServices.AttributeValueInfo GetAttributeValueInfo(TDimValue dimValue, Agresso.Foundation.IEntityRow entity, IEntityDefinition entityDef)
        {
            return (Agresso.Interface.CoreServices.AttributeValueInfo)CallOriginalMethod("GetAttributeValueInfo", new Type[] { typeof(TDimValue), typeof(Agresso.Foundation.IEntityRow), typeof(IEntityDefinition) }, new object[] { dimValue, entity, entityDef });
        }

        public override string GetClientColName(string prefix)
        {
            return (string)CallOriginalMethod("GetClientColName", new Type[] { typeof(string) }, new object[] { prefix });
        }

        /// <summary>
        /// The default is returned as is, and may be null when the inner instance has no default
        /// for the column.
        /// </summary>
        public override object GetDefault(ClientContext client, string tableName, string columnName, IEntityDefinition definition)
        {
            var value = CallOriginalMethod("GetDefault", new Type[] { typeof(ClientContext), typeof(string), typeof(string), typeof(IEntityDefinition) }, new object[] { client, tableName, columnName, definition });

            return value;
        }

        public override string GetDescription(ClientContext client, object primaryColValue)
        {
            return (string)CallOriginalMethod("GetDescription", new Type[] { typeof(ClientContext), typeof(object) }, new object[] { client, primaryColValue });
        }

        /// <summary>
        /// Passing null types and arguments selects the parameterless overload, which differs from
        /// the public overload taking a prefix.
        /// </summary>
        protected override string GetDimValueColName()
        {
            return (string)CallOriginalMethod("GetDimValueColName", null, null);
        }

        /// <summary>
        /// Base framework column name, bypassing the inner instance.
        /// </summary>
        protected string BaseGetDimValueColName()
        {
            return base.GetDimValueColName();
        }

        public override string GetDimValueColName(string prefix)
        {
            return (string)CallOriginalMethod("GetDimValueColName", new Type[] { typeof(string) }, new object[] { prefix });
        }

        /// <summary>
        /// Empty carrier produced by the inner instance.
        /// </summary>
        public override DataCarrier GetEmpty(ClientContext client, DataCarrier dc)
        {
            return (DataCarrier)CallOriginalMethod("GetEmpty", new Type[] { typeof(ClientContext), typeof(DataCarrier) }, new object[] { client, dc });
        }
        /// <summary>
        /// Public so that callers outside the hierarchy can get an empty carrier from the base
        /// framework logic.
        /// </summary>
        public DataCarrier BaseGetEmpty(ClientContext client, DataCarrier dc)
        {
            return base.GetEmpty(client, dc);
        }
        /// <summary>
        /// The result must be a boxed int; the cast throws on null or on any other numeric type.
        /// </summary>
        protected override int GetGLPeriodFrom(IRow row)
        {
            return (int)CallOriginalMethod("GetGLPeriodFrom", new Type[] { typeof(IRow) }, new object[] { row });
        }

        protected override int GetGLPeriodTo(IRow row)
        {
            return (int)CallOriginalMethod("GetGLPeriodTo", new Type[] { typeof(IRow) }, new object[] { row });
        }

        /// <summary>
        /// Hashing follows the inner instance, so the hash of this wrapper matches the inner
        /// object's hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)CallOriginalMethod("GetHashCode", null, null);
        }

        public override DataCarrier GetListBoxes(ClientContext client)
        {
            return (DataCarrier)CallOriginalMethod("GetListBoxes", new Type[] { typeof(ClientContext) }, new object[] { client });
        }

        public override DataCarrier GetNew(ClientContext client, DataCarrier dc)
        {
            return (DataCarrier)CallOriginalMethod("GetNew", new Type[] { typeof(ClientContext), typeof(DataCarrier) }, new object[] { client, dc });
        }

        /// <summary>
        /// Unboxing requires the returned value to be exactly a long.
        /// </summary>
        protected override long GetNextAutoInc(string tableName, string autoIncFieldName, IRow headerRow, AndQuery filter)
        {
            return (long)CallOriginalMethod("GetNextAutoInc", new Type[] { typeof(string), typeof(string), typeof(IRow), typeof(AndQuery) }, new object[] { tableName, autoIncFieldName, headerRow, filter });
        }

        protected override long GetNextGlobalAutoInc(string tableName, string autoIncFieldName, IRow currentRow, AndQuery filter)
        {
            return (long)CallOriginalMethod("GetNextGlobalAutoInc", new Type[] { typeof(string), typeof(string), typeof(IRow), typeof(AndQuery) }, new object[] { tableName, autoIncFieldName, currentRow, filter });
        }

        protected override string GetParentJoin(IRelationDefinition relation, string parentprefix, string childprefix)
        {
            return (string)CallOriginalMethod("GetParentJoin", new Type[] { typeof(IRelationDefinition), typeof(string), typeof(string) }, new object[] { relation, parentprefix, childprefix });
        }

        /// <summary>
        /// Remoting lease settings come from the inner instance rather than from this wrapper.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return CallOriginalMethod("InitializeLifetimeService", null, null);
        }

        protected override bool IsNewValue(ClientContext client, TDimValue dimValue)
        {
            return (bool)CallOriginalMethod("IsNewValue", new Type[] { typeof(ClientContext), typeof(TDimValue) }, new object[] { client, dimValue });
        }

        /// <summary>
        /// The new row is created by the inner instance, including any row defaults it applies.
        /// </summary>
        protected override IRow OnAddRow(ClientContext client, DataCarrier dc, string tableName, IRow parentRow)
        {
            return (IRow)CallOriginalMethod("OnAddRow", new Type[] { typeof(ClientContext), typeof(DataCarrier), typeof(string), typeof(IRow) }, new object[] { client, dc, tableName, parentRow });
        }

        protected override void OnAfterAddedRow(DataCarrier dc, IRow newRow, IRow parentRow)
        {
            CallOriginalMethod("OnAfterAddedRow", new Type[] { typeof(DataCarrier), typeof(IRow), typeof(IRow) }, new object[] { dc, newRow, parentRow });
        }

        protected override Agresso.Data.IListService OnCreateListService()
        {
            return (Agresso.Data.IListService)CallOriginalMethod("OnCreateListService", null, null);
        }

        /// <summary>
        /// The field validator is created by the inner instance.
        /// </summary>
        protected override IFieldValidator OnCreateValidator()
        {
            return (IFieldValidator)CallOriginalMethod("OnCreateValidator", null, null);
        }

        /// <summary>
        /// Not forwarded: defaulting from a field uses the base framework logic on this wrapper.
        /// </summary>
        protected override void OnDefaultFromField(ClientContext client, IRow row, string validatedField)
        {
            base.OnDefaultFromField(client, row, validatedField);
        }

        protected override void OnDeleteRows(ClientContext client, DataCarrier dc, string tableName, IRow[] rowsToBeDeleted)
        {
            CallOriginalMethod("OnDeleteRows", new Type[] { typeof(ClientContext), typeof(DataCarrier), typeof(string), typeof(IRow[]) }, new object[] { client, dc, tableName, rowsToBeDeleted });
        }

        /// <summary>
        /// The client is passed as a string here, and the types array matches that overload.
        /// </summary>
        protected override void OnFillDescriptions(string client, DataCarrier dc)
        {
            CallOriginalMethod("OnFillDescriptions", new Type[] { typeof(string), typeof(DataCarrier) }, new object[] { client, dc });
        }

        /// <summary>
        /// The override value is passed back unchanged and may be null.
        /// </summary>
        protected override object OnGetDefaultOverride(ClientContext client, string tableName, string columnName)
        {
            var value = CallOriginalMethod("OnGetDefaultOverride", new Type[] { typeof(ClientContext), typeof(string), typeof(string) }, new object[] { client, tableName, columnName });

            return value;
        }

        protected override DefaultCollection OnGetDefaultValueColl(ClientContext client, string tableName, IEntityDefinition definition)
        {
            return (DefaultCollection)CallOriginalMethod("OnGetDefaultValueColl", new Type[] { typeof(ClientContext), typeof(string), typeof(IEntityDefinition) }, new object[] { client, tableName, definition });
        }

        /// <summary>
        /// Forwards to the inner instance; BaseOnGetEmpty below offers the framework version
        /// instead.
        /// </summary>
        protected override DataCarrier OnGetEmpty(ClientContext client, DataCarrier dc)
        {
            return (DataCarrier)CallOriginalMethod("OnGetEmpty", new Type[] { typeof(ClientContext), typeof(DataCarrier) }, new object[] { client, dc });
        }

        protected DataCarrier BaseOnGetEmpty(ClientContext client, DataCarrier dc)
        {
            return base.OnGetEmpty(client, dc);
        }
        /// <summary>
        /// These obsolete overloads still forward, with the types array picking each overload by
        /// its parameter count and order.
        /// </summary>
        [Obsolete("Never called, remains from the old IFieldManager interface for the old datalist system, use GetListService() instead, 23/7/2009")]
        protected override DataCarrier OnGetFieldValues(ClientContext client)
        {
            return (DataCarrier)CallOriginalMethod("OnGetFieldValues", new Type[] { typeof(ClientContext) }, new object[] { client });
        }

        [Obsolete("Never called, remains from the old IFieldManager interface for the old datalist system, use GetListService() instead, 23/7/2009")]
        protected override DataCarrier OnGetFieldValues(ClientContext client, int maxRows)
        {
            return (DataCarrier)CallOriginalMethod("OnGetFieldValues", new Type[] { typeof(ClientContext), typeof(int) }, new object[] { client, maxRows });
        }

        [Obsolete("Never called, remains from the old IFieldManager interface for the old datalist system, use GetListService() instead, 23/7/2009")]
        protected override DataCarrier OnGetFieldValues(ClientContext client, int maxRows, string extraSelectQuery)
        {
            return (DataCarrier)CallOriginalMethod("OnGetFieldValues", new Type[] { typeof(ClientContext), typeof(int), typeof(string) }, new object[] { client, maxRows, extraSelectQuery });
        }

        [Obsolete("Never called, remains from the old IFieldManager interface for the old datalist system, use GetListService() instead, 23/7/2009")]
        protected override DataCarrier OnGetFieldValues(ClientContext client, int maxRows, string extraSelectQuery, string extraWhereQuery)
        {
            return (DataCarrier)CallOriginalMethod("OnGetFieldValues", new Type[] { typeof(ClientContext), typeof(int), typeof(string), typeof(string) }, new object[] { client, maxRows, extraSelectQuery, extraWhereQuery });
        }

        /// <summary>
        /// The only non-obsolete overload of this group; it forwards all five arguments.
        /// </summary>
        protected override DataCarrier OnGetFieldValues(ClientContext client, int maxRows, string extraSelectQuery, string extraWhereQuery, bool overrideDefaultWhere)
        {
            return (DataCarrier)CallOriginalMethod("OnGetFieldValues", new Type[] { typeof(ClientContext), typeof(int), typeof(string), typeof(string), typeof(bool) }, new object[] { client, maxRows, extraSelectQuery, extraWhereQuery, overrideDefaultWhere });
        }

        /// <summary>
        /// List fetching for a field is done by the inner instance for the given row position and
        /// batch offset.
        /// </summary>
        protected override Agresso.Data.DataList OnGetList(ClientContext client, Agresso.Data.TableField field, Agresso.Data.RowPosition data, Agresso.Data.BatchOffset offset)
        {
            return (Agresso.Data.DataList)CallOriginalMethod("OnGetList", new Type[] { typeof(ClientContext), typeof(Agresso.Data.TableField), typeof(Agresso.Data.RowPosition), typeof(Agresso.Data.BatchOffset) }, new object[] { client, field, data, offset });
        }

        protected override DataCarrier OnGetNew(ClientContext client, DataCarrier dc)
        {
            return (DataCarrier)CallOriginalMethod("OnGetNew", new Type[] { typeof(ClientContext), typeof(DataCarrier) }, new object[] { client, dc });
        }

        /// <summary>
        /// The parameter types use MakeByRefType so ExactBinding finds the method with two ref
        /// parameters.
        /// </summary>
        [Obsolete("Never called, remains from the old IFieldManager interface, 23/7/2009")]
        protected override bool OnIsLegal(ClientContext client, ref object keyColumnValue, ref string errorMessage)
        {
            // The ref arguments are passed in an object array. A value the target assigns is
            // written into that array and then copied back to the caller's arguments.
            var args = new object[] { client, keyColumnValue, errorMessage };
            var result = (bool)CallOriginalMethod("OnIsLegal", new Type[] { typeof(ClientContext), typeof(object).MakeByRefType(), typeof(string).MakeByRefType() }, args);
            keyColumnValue = args[1];
            errorMessage = (string)args[2];
            return result;
        }

        /// <summary>
        /// Saving runs the framework's own OnSave on this wrapper rather than the inner instance,
        /// and the steps it calls are forwarded by the other overrides.
        /// </summary>
        protected override bool OnSave(ClientContext client, DataCarrier dc)
        {
            var isSaved = base.OnSave(client, dc);

            // Messages are collected only when the save reports failure.
            if (isSaved == false)
            {
                // Messages are copied only when the carrier has no errors of its own and Ctx
                // already holds at least one message.
                if (dc.HasErrors == false && Ctx.AppContextMessages.IsEmpty == false)
                {
                    // Each GetNextMessage call takes one message off the current application
                    // context's queue, so the loop ends once the count reaches zero.
                    while (Agresso.Foundation.AppContext.Current.Message.Count > 0)
                    {
                        Ctx.AppContextMessages.Add(Agresso.Foundation.AppContext.Current.Message.GetNextMessage().Message);
                    }
                }
            }

            // The result of the base save is passed back unchanged whether or not messages were
            // copied.
            return isSaved;
        }

        /// <summary>
        /// The select itself is run by the inner instance and returns its carrier.
        /// </summary>
        protected override DataCarrier OnSelect(ClientContext client, DataCarrier dc, Agresso.Foundation.EntityQuery query, string[] selectTables)
        {
            return (DataCarrier)CallOriginalMethod("OnSelect", new Type[] { typeof(ClientContext), typeof(DataCarrier), typeof(Agresso.Foundation.EntityQuery), typeof(string[]) }, new object[] { client, dc, query, selectTables });
        }
        /// <summary>
        /// Base framework select for derived classes that want to skip the inner instance's query.
        /// </summary>
        protected DataCarrier BaseOnSelect(ClientContext client, DataCarrier dc, Agresso.Foundation.EntityQuery query, string[] selectTables)
        {
            return base.OnSelect(client, dc, query, selectTables);
        }

        /// <summary>
        /// The validation overrides that call base run the framework's rules on this wrapper, which
        /// uses the wrapper's own ValidateDispatch.
        /// </summary>
        protected override bool OnValidate(ClientContext client, DataCarrier dc)
        {
            return base.OnValidate(client, dc);
        }

        protected override bool OnValidate(ClientContext client, IRow row, IEntityDefinition definition, string lastColumn)
        {
            return base.OnValidate(client, row, definition, lastColumn);
        }

        /// <summary>
        /// The ref level is passed through to the base method, so its change reaches the caller
        /// directly.
        /// </summary>
        protected override bool OnValidateField(ClientContext client, IEntityDefinition def, string field, IRow row, ref ValidationLevel level)
        {
            return base.OnValidateField(client, def, field, row, ref level);
        }

        /// <summary>
        /// This overload, unlike the one above, forwards to the inner instance.
        /// </summary>
        protected override bool OnValidateField(ClientContext client, IRow row, string fieldName)
        {
            var value = CallOriginalMethod("OnValidateField", new Type[] { typeof(ClientContext), typeof(IRow), typeof(string) }, new object[] { client, row, fieldName });

            return (bool)value;
        }

        /// <summary>
        /// Post-save step of the inner instance; the unboxing cast throws if it returns null.
        /// </summary>
        protected override bool PostSave(ClientContext client, DataCarrier dc)
        {
            var value = CallOriginalMethod("PostSave", new Type[] { typeof(ClientContext), typeof(DataCarrier) }, new object[] { client, dc });

            return (bool)value;
        }

        protected bool BasePostSave(ClientContext client, DataCarrier dc)
        {
            return base.PostSave(client, dc);
        }

        /// <summary>
        /// Called for each saved row; the inner instance handles it.
        /// </summary>
        protected override void PostSaveRow(ClientContext client, EntityBase entity, IEntityDefinition entityDef)
        {
            CallOriginalMethod("PostSaveRow", new Type[] { typeof(ClientContext), typeof(EntityBase), typeof(IEntityDefinition) }, new object[] { client, entity, entityDef });
        }

        /// <summary>
        /// A false result from the inner instance is returned as is.
        /// </summary>
        protected override bool PreSave(ClientContext client, DataCarrier dc)
        {
            var value = CallOriginalMethod("PreSave", new Type[] { typeof(ClientContext), typeof(DataCarrier) }, new object[] { client, dc });

            return (bool)value;
        }

        protected bool BasePreSave(ClientContext client, DataCarrier dc)
        {
            return base.PreSave(client, dc);
        }

        /// <summary>
        /// Per-row pre-save check done by the inner instance.
        /// </summary>
        protected override bool PreSaveRow(ClientContext client, EntityBase entity, IEntityDefinition entityDef)
        {
            var value = CallOriginalMethod("PreSaveRow", new Type[] { typeof(ClientContext), typeof(EntityBase), typeof(IEntityDefinition) }, new object[] { client, entity, entityDef });

            return (bool)value;
        }

        protected bool BasePreSaveRow(ClientContext client, EntityBase entity, IEntityDefinition entityDef)
        {
            return base.PreSaveRow(client, entity, entityDef);
        }

        /// <summary>
        /// The query object is changed by the inner instance in place.
        /// </summary>
        protected override void PrepareSelectQuery(ClientContext client, Agresso.Foundation.EntityQuery query, IEntityDefinition definition)
        {
            CallOriginalMethod("PrepareSelectQuery", new Type[] { typeof(ClientContext), typeof(Agresso.Foundation.EntityQuery), typeof(IEntityDefinition) }, new object[] { client, query, definition });
        }

        /// <summary>
        /// The last parameter type is a by-ref string, which ExactBinding requires to find this
        /// method.
        /// </summary>
        protected override void PrepareSelectWhere(ClientContext client, Agresso.Foundation.EntityQuery query, IEntityDefinition definition, string tablePrefix, ref string where)
        {
            // The string "where" is passed in the argument array. Any change the target makes to
            // it is written into that array and then copied back to the caller's "where".
            var args = new object[] { client, query, definition, tablePrefix, where };
            CallOriginalMethod("PrepareSelectWhere", new Type[] { typeof(ClientContext), typeof(Agresso.Foundation.EntityQuery), typeof(IEntityDefinition), typeof(string), typeof(string).MakeByRefType() }, args);
            where = (string)args[4];
        }

        /// <summary>
        /// Defaulting handlers are registered by the inner instance onto the dispatcher passed in,
        /// which may differ from the inner instance's own DefaultValueDispatch.
        /// </summary>
        protected override void RegisterDefaultingHandler(IDefaultingHandlerDispatch defaultDispatch)
        {
            CallOriginalMethod("RegisterDefaultingHandler", new Type[] { typeof(IDefaultingHandlerDispatch) }, new object[] { defaultDispatch });
        }

        /// <summary>
        /// The inner instance registers its validators on the given dispatcher; a later
        /// RemoveValidation works on the inner instance's own dispatcher only.
        /// </summary>
        public override void RegisterValidation(IValidateDispatch valDisp)
        {
            CallOriginalMethod("RegisterValidation", new Type[] { typeof(IValidateDispatch) }, new object[] { valDisp });
        }

        /// <summary>
        /// Child rows are saved through the inner instance.
        /// </summary>
        protected override bool SaveChildRows(EntityBase entity, IEntityDefinition entityDef)
        {
            return (bool)CallOriginalMethod("SaveChildRows", new Type[] { typeof(EntityBase), typeof(IEntityDefinition) }, new object[] { entity, entityDef });
        }

        protected bool BaseSaveChildRows(EntityBase entity, IEntityDefinition entityDef)
        {
            return base.SaveChildRows(entity, entityDef);
        }

        /// <summary>
        /// Saves one row; doChildren is passed through so the inner instance decides whether to
        /// save children.
        /// </summary>
        protected override bool SaveRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            var value = CallOriginalMethod("SaveRow", new Type[] { typeof(EntityBase), typeof(IEntityDefinition), typeof(bool) }, new object[] { entity, entityDef, doChildren });

            return (bool)value;
        }

        protected bool BaseSaveRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return base.SaveRow(entity, entityDef, doChildren);
        }

        /// <summary>
        /// All eleven parameter types must be listed in order for ExactBinding to find the child
        /// select method.
        /// </summary>
        protected override void SelectChildren(ClientContext client, DataCarrier dc, string headerWhere, ISql headerQuery, string headerTables, string prefix, IEntityDefinition headDef, IEntityDefinition childDef, Agresso.Foundation.IRelationDefinition relation, string[] selectTables, Agresso.Foundation.EntityQuery entityQuery)
        {
            CallOriginalMethod("SelectChildren", new Type[] { typeof(ClientContext), typeof(DataCarrier), typeof(string), typeof(ISql), typeof(string), typeof(string), typeof(IEntityDefinition), typeof(IEntityDefinition), typeof(Agresso.Foundation.IRelationDefinition), typeof(string[]), typeof(Agresso.Foundation.EntityQuery) }, new object[] { client, dc, headerWhere, headerQuery, headerTables, prefix, headDef, childDef, relation, selectTables, entityQuery });
        }

        /// <summary>
        /// Runs the base framework child select on this wrapper instead of the inner instance.
        /// </summary>
        protected void BaseSelectChildren(ClientContext client, DataCarrier dc, string headerWhere, ISql headerQuery, string headerTables, string prefix, IEntityDefinition headDef, IEntityDefinition childDef, Agresso.Foundation.IRelationDefinition relation, string[] selectTables, Agresso.Foundation.EntityQuery entityQuery)
        {
            base.SelectChildren(client, dc, headerWhere, headerQuery, headerTables, prefix, headDef, childDef, relation, selectTables, entityQuery);
        }
        /// <summary>
        /// Text form follows the inner instance, so the wrapper prints like the object it wraps.
        /// </summary>
        public override string ToString()
        {
            return (string)CallOriginalMethod("ToString", null, null);
        }

        /// <summary>
        /// Client code translation is done by the inner instance.
        /// </summary>
        public override string TranslateClient(string client)
        {
            return (string)CallOriginalMethod("TranslateClient", new Type[] { typeof(string) }, new object[] { client });
        }

        /// <summary>
        /// Row update through the inner instance; the result must unbox to bool.
        /// </summary>
        protected override bool UpdateRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            var value = CallOriginalMethod("UpdateRow", new Type[] { typeof(EntityBase), typeof(IEntityDefinition), typeof(bool) }, new object[] { entity, entityDef, doChildren });

            return (bool)value;
        }

        protected bool BaseUpdateRow(EntityBase entity, IEntityDefinition entityDef, bool doChildren)
        {
            return base.UpdateRow(entity, entityDef, doChildren);
        }

        /// <summary>
        /// The inner instance decides whether the child query uses DISTINCT.
        /// </summary>
        protected override bool UseSelectDistinctForChildQuery(IEntityDefinition childDef)
        {
            return (bool)CallOriginalMethod("UseSelectDistinctForChildQuery", new Type[] { typeof(IEntityDefinition) }, new object[] { childDef });
        }

        public override bool ValidateDimValue(string field, IRow row, ref ValidationLevel level)
        {
            // The level passed here is the caller's current value. Any new value set by the target
            // is written into the argument array and then copied back to the caller's level.
            var args = new object[] { field, row, level };
            var result = (bool)CallOriginalMethod("ValidateDimValue", new Type[] { typeof(string), typeof(IRow), typeof(ValidationLevel).MakeByRefType() }, args);
            level = (ValidationLevel)args[2];
            return result;
        }

        /// <summary>
        /// Row validation is forwarded, unlike the OnValidate overloads above, which use the base
        /// logic.
        /// </summary>
        public override bool ValidateRow(ClientContext client, IRow row)
        {
            return (bool)CallOriginalMethod("ValidateRow", new Type[] { typeof(ClientContext), typeof(IRow) }, new object[] { client, row });
        }

        #endregion
        #endregion
    }
}
