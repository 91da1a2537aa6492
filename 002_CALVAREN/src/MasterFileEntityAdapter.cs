/*
 * Copies field values from a master-file record onto an entity row through reflection, marks the
 * row modified when something changed, and validates single fields, reporting each failure as an
 * error on the shared service context. The generic adapter keeps per-instance state: the service
 * context set in the constructor, the master file and data carrier set by callers, and a use case
 * and entity definition created on first use. MapEntityFromMasterFile walks every eligible
 * master-file field, calls SetEntityValue for each, and ORs the results into ValueChanged.
 * SetAndValidateIfValueIsDifferent first compares one field, then sets it, then runs
 * ValidateField. SetEntityValue returns false when nothing was written, so callers can tell
 * whether the entity changed.
 */
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using System;
using System.Linq;

internal abstract partial class MasterFileEntityAdapter<TParameters, TEntity> where TParameters : IUseCase where TEntity : EntityBase, IRow
{
    /// <summary>
    /// When true, MapEntityFromMasterFile still writes values but leaves an unchanged row's state
    /// as it is.
    /// </summary>
    protected bool SuppressSetModified;
    protected bool SkipValidation;
    /// <summary>
    /// Accumulated with |= and never reset in this class, so once true it stays true for later
    /// mapping calls on the same adapter instance.
    /// </summary>
    protected bool ValueChanged;
    private IMasterFile _mf;
    private CalvarenServiceContext _calvarenServiceContext;
    /// <summary>
    /// Built from TEntity's type on the first GetEntityDefinition call and reused for the lifetime
    /// of the instance.
    /// </summary>
    private readonly Lazy<EntityDefinition> _entityDefinition = new Lazy<EntityDefinition>(() => new EntityDefinitionAssembler().Create(typeof(TEntity)));
    private TParameters _useCase;
    private DataCarrier _dataCarrier;
    protected MasterFileEntityAdapter(CalvarenServiceContext calvarenServiceContext)
    {
        SetServiceContext(calvarenServiceContext);
    }

    protected IMasterFile GetMasterFile()
    {
        return _mf;
    }
    protected void SetMasterFile(IMasterFile mf)
    {
        _mf = mf;
    }
    protected internal CalvarenServiceContext GetServiceContext()
    {
        return _calvarenServiceContext;
    }
    private void SetServiceContext(CalvarenServiceContext calvarenServiceContext)
    {
        _calvarenServiceContext = calvarenServiceContext;
    }
    protected internal string GetMasterFileAttributeId()
    {
        // Uses only the first master file in the context; First throws InvalidOperationException
        // if the list is empty.
        return GetServiceContext().MasterFiles.First().AttributeId;
    }
    protected EntityDefinition GetEntityDefinition()
    {
        return _entityDefinition.Value;
    }
    protected virtual TParameters GetUseCase()
    {
        // Created on the first request and returned on later calls; the method is virtual, so
        // subclasses can supply their own instance.
        if (_useCase == null)
        {
            _useCase = ObjectFactory.CreateInstance<TParameters>();
        }
        return _useCase;
    }
    protected string GetClient()
    {
        return GetServiceContext().Client;
    }
    protected DataCarrier GetReturnDataSet()
    {
        return _dataCarrier;
    }

    protected void SetDataCarrier(DataCarrier dataSet)
    {
        _dataCarrier = dataSet;
    }
    protected internal void RemoveField(IMasterFileBase mf, string fieldName, bool forced = false)
    {
        // With forced set, removal is attempted even when FieldExists reports no match, and Single
        // then throws if zero or several fields carry the name.
        if (mf.FieldExists(fieldName, true) || forced)
        {
            mf.Fields.Remove(mf.Fields.Single(x => x.FieldName == fieldName));
        }
    }
    // Set all property values on the Agresso Row from the corresponding field values on the master file.
    protected internal virtual void MapEntityFromMasterFile(EntityBase entity, IMasterFileBase mf, params string[] excludeFields)
    {
        // Any field whose name contains "RelatedId" as a case-sensitive substring, or that is
        // listed in excludeFields, is never mapped.
        foreach (var field in mf.Fields
                     .Where(x => !x.FieldName.Contains("RelatedId") && !excludeFields.Contains(x.FieldName)))
        {
            // Key fields are not changed on update
            if (field.KeyField && mf.Operation == Operation.Update) continue;
            // On insert, fields with empty string values are skipped, so the entity keeps its own
            // values for them.
            if (mf.Operation == Operation.Insert && string.IsNullOrEmpty(field.GetStringValue())) continue;

            var prop = ((object)entity).GetType().GetProperty(field.FieldName);

            if (prop == null)
            {
                // A key field with no matching entity property is skipped silently, while any
                // other missing property aborts the whole mapping with an exception.
                if (field.KeyField)
                {
                    continue;
                }

                throw new Exception("MF: " + mf.DisplayName + ". Field  " + field.DisplayName + " does not exist in entity.");
            }

            var type = prop.PropertyType;
            // The property type must equal the field type exactly; TCounter properties are exempt
            // because SetEntityValue builds the counter from the raw value.
            if (type != field.FieldType && type != typeof(TCounter))
            {
                throw new Exception("MF: " + mf.DisplayName + ". SetEntityValue for field " + field.DisplayName +
                                    " does not have correct type.");
            }

            ValueChanged |= SetEntityValue(entity, mf, field.FieldName);
            // Example: the first field is equal (false) and the second differs (true), so the row
            // is marked modified once; the RowState check stops SetModified from repeating for
            // later fields.
            if (ValueChanged && !SuppressSetModified && entity.RowState == RowStateType.Unchanged)
            {
                entity.SetModified();
            }
        }
    }


    // Use this method if you are setting an Agresso attribute from a Master File attribute
    // For validate date attributes, this method adds the Min-max dates if needed. 


    protected internal void ValidateField(EntityBase entity, IMasterFileBase mf, string entityProp, string mfProp)
    {
        // Declared outside the try so the catch can still report a parsing error if the exception
        // happens after the message was built.
        string message = "";
        object value = null;
        try
        {
            var tempValue = entity.GetValue(entityProp);
            value = tempValue;

            // Empty dates are stored as the minimum date
            if (value is DateTime && (DateTime)value == DateTime.MinValue)
            {
                // A DateTime.MinValue read from the entity is rewritten as TDate.Min before
                // validation runs.
                entity.SetDate(entityProp, TDate.Min);
            }

            // UseCaseValidateField is defined in another part of this partial class; false means
            // the value failed validation.
            if (!UseCaseValidateField(entity, entityProp))
            {
                message = "ID: " + mf.Id + ". MF: \"" + mf.DisplayName + "\". " +
                                     $"Field \"{mfProp + " (" + entityProp + ")"}\". Value: \"{value}\".";
                // Any column error text held by the entity is appended to the message.
                var agressoMessage = entity.GetColumnError(entityProp);
                if (!string.IsNullOrEmpty(agressoMessage))
                {
                    message += " Agresso Message: " + agressoMessage;
                }
                GetServiceContext().AddError(new ParsingException(message));
            }
        }
        catch (Exception ex)
        {
            if (!string.IsNullOrEmpty(message))
            {
                GetServiceContext().AddError(new ParsingException(message));
            }
            else
            {
                // Failures that happen before a message exists, such as reading the value, are
                // wrapped in a CorruptDatabaseException.
                GetServiceContext().AddError(new CorruptDatabaseException(ex));
            }
        }
    }
    protected internal bool SetAndValidateIfValueIsDifferent(EntityBase entity, IMasterFileBase mf, string entityProp, string mfProp)
    {
        // Set and validate are skipped when the field is absent or the string forms already match;
        // on insert, setting is always attempted.
        if (EntityAndMasterFileValueIsDifferent(entity, mf, entityProp))
        {
            if (SetEntityValue(entity, mf, entityProp))
            {
                // Validation runs only after a value was written; the method still returns true
                // when validation adds errors, because those errors go to the context.
                ValidateField(entity, mf, mfProp, mf.GetFieldDisplayName(entityProp));
                return true;
            }
            return false;
        }

        return false;
    }
    private static bool SetEntityValue(EntityBase entity, IMasterFileBase
            mf, string entityProp)
    {
        var prop = ((object)entity).GetType().GetProperty(entityProp);
        var propType = prop?.PropertyType;
        var field = mf.Fields.FirstOrDefault(x => x.FieldName == entityProp);
        dynamic mfVal = field?.Value;

        // A null master-file value, or equal string forms such as entity "5" and master-file 5,
        // means nothing is written and false is returned.
        if (mfVal == null || !ValuesBetweenEntityAndMasterFileAreDifferent(entity, entityProp, mfVal)) return false;

        if (propType == typeof(TCounter))
        {
            // mfVal is dynamic, so the TCounter constructor overload is chosen at runtime from the
            // value's actual type.
            var newObj = new TCounter(mfVal);
            (((object)entity).GetType().GetProperty(entityProp))?.SetValue(entity, newObj);
            return true;
        }
        else if (propType == typeof(DateTime) && mfVal == DateTime.MinValue)
        {
            //For "MinDate"
            var dt = (DateTime)prop.GetValue(entity);
            // A minimum master-file date only overwrites an entity date that is MinValue or
            // MaxValue: DateFrom gets TDate.Min, while DateTo and ExpiryDate get TDate.Max.
            if (dt == DateTime.MinValue || dt == DateTime.MaxValue)
            {
                switch (entityProp)
                {
                    case "DateFrom":
                        {
                            var p = ((object)entity).GetType().GetProperty(entityProp);
                            if (p != null)
                                p.SetValue(entity, TDate.Min);
                        }
                        break;
                    case "DateTo":
                        {
                            var p = ((object)entity).GetType().GetProperty(entityProp);
                            if (p != null)
                                p.SetValue(entity, TDate.Max);
                        }
                        break;
                    case "ExpiryDate":
                        {
                            var p = ((object)entity).GetType().GetProperty(entityProp);
                            if (p != null)
                                p.SetValue(entity, TDate.Max);
                            break;
                        }
                    default:
                        // Date properties with any other name are left untouched and report no
                        // change.
                        return false;
                }

                return true;
            }

            return false;
        }
        else
        {
            // Any other type is assigned as is, and SetValue throws if mfVal cannot be assigned to
            // the property; if the property is missing, nothing is written, but true is still
            // returned.
            var tempProp = ((object)entity).GetType().GetProperty(entityProp);
            if (tempProp != null)
                tempProp.SetValue(entity, mfVal);
        }

        return true;

    }

    private static bool ValuesBetweenEntityAndMasterFileAreDifferent(EntityBase entity, string entityProp, object mfVal)
    {
        // Compares by ToString; a missing property or a null entity value gives null, which never
        // equals the master-file string.
        return ((object)entity).GetType().GetProperty(entityProp)?.GetValue(entity)?.ToString() !=
               mfVal.ToString();
    }
    
    private static bool EntityAndMasterFileValueIsDifferent(EntityBase entity, IMasterFileBase mf, 
        string entityProp)
    {
        if (!mf.FieldExists(entityProp, true)) return false;
        if (mf.Operation is Operation.Insert) return true;
        // A missing property or null value on either side becomes "", so null and empty compare as
        // equal here.
        var entityval = ((object)entity).GetType().GetProperty(entityProp)?.GetValue(entity)?.ToString() ?? "";
        var mfVal = mf.Fields.FirstOrDefault(x => x.FieldName == entityProp)?.Value?.ToString() ?? "";
        return entityval != mfVal;

    }
}
