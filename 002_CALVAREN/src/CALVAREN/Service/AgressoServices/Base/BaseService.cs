/*
 * Copies field values from an Agresso master file onto a TEntity row and checks them, collecting
 * failures on the service context instead of throwing. MapEntityFromMasterFile filters and
 * type-checks the master-file fields, then hands each one to SetEntityValue.
 * SetAndValidateIfValueIsDifferent gates a single field on EntityAndMasterFileValueIsDifferent,
 * then sets it and runs ValidateField. All value comparisons are done on ToString forms. The
 * RowAdded and RowModified flags are shared across calls and decide whether a saved row gets
 * marked modified.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Exceptions;

#endregion

// ReSharper disable once CheckNamespace
namespace CALVAREN.Service.AgressoServices.Base
{
    internal abstract partial class BaseService<TUseCase, TEntity>
        where TUseCase : IUseCase
        where TEntity : EntityBase, IRow

    {
        /// <summary>
        /// When true, MapEntityFromMasterFile does not call SetModified on the entity, even if
        /// values changed.
        /// </summary>
        protected bool RowAdded;
        protected bool RowExists;

        /// <summary>
        /// Only ever OR-ed to true in this code, so once any field changes it stays true across
        /// later calls.
        /// </summary>
        protected bool RowModified;
        private Definition.Structures.IMasterFile _currentMasterFile;
        private CalvarenServiceContext _calvarenServiceContext;
        /// <summary>
        /// Built from typeof(TEntity) on the first read of Definition, then reused for the life of
        /// the service.
        /// </summary>
        private readonly Lazy<EntityDefinition> _definitionLazy;

        private TUseCase _useCase;
        private DataCarrier _calvarenDataCarrier;

        protected BaseService(CalvarenServiceContext context)
        {
            _definitionLazy = new Lazy<EntityDefinition>(() =>
                new EntityDefinitionAssembler().Create(typeof(TEntity)));

            SetContext(context);
        }


        protected IMasterFile CurrentMasterFile
        {
            get { return _currentMasterFile; }
            set { _currentMasterFile = value; }
        }

        protected internal CalvarenServiceContext Ctx
        {
            get { return _calvarenServiceContext; }
        }


        private void SetContext(CalvarenServiceContext calvarenContext)
        {
            _calvarenServiceContext = calvarenContext;
        }


        protected internal string AttributeId
        {
            // Reads the first master file in the context, so an empty MasterFiles collection makes
            // First throw InvalidOperationException.
            get { return Ctx.MasterFiles.First().AttributeId; }
        }

        protected EntityDefinition Definition
        {
            get { return _definitionLazy.Value; }
        }

        protected virtual TUseCase UseCase
        {
            get
            {
                // The use case is created by ObjectFactory on first access and reused afterwards.
                if (_useCase == null)
                {
                    _useCase = ObjectFactory.CreateInstance<TUseCase>();
                }
                return _useCase;
            }
        }

        protected string Client
        {
            get { return Ctx.Client; }
        }

        protected DataCarrier CalvarenDataCarrier
        {
            get { return _calvarenDataCarrier; }
            set { _calvarenDataCarrier = value; }
        }


        protected internal void RemoveField(IMasterFileBase masterFile, string fieldName, bool removeRegardless = false)
        {
            // With removeRegardless set but no matching field, Single throws; Single also throws
            // if two fields share the name.
            if (masterFile.FieldExists(fieldName, true) || removeRegardless)
            {
                var field = masterFile.Fields.Single(x => x.FieldName == fieldName);
                masterFile.Fields.Remove(field);
            }
        }

        protected internal virtual void MapEntityFromMasterFile(EntityBase entity, IMasterFileBase masterFile,
            params string[] ignoreFieldNames)
        {
            // Fields whose name contains "RelatedId", and any name in ignoreFieldNames, are never
            // copied to the entity.
            var agressoFields = masterFile.Fields
                .Where(field => !field.FieldName.Contains("RelatedId") && !ignoreFieldNames.Contains(field.FieldName));

            foreach (var agressoField in agressoFields)
            {
                // On update, key fields are left as they are on the existing row.
                if (agressoField.KeyField && masterFile.Operation == Operation.Update)
                {
                    continue;
                }

                // On insert, empty master-file values are skipped, so the entity keeps its
                // defaults for them.
                if (masterFile.Operation == Operation.Insert && string.IsNullOrEmpty(agressoField.GetStringValue()))
                {
                    continue;
                }

                PropertyInfo property = entity.GetType().GetProperty(agressoField.FieldName);
                if (property == null)
                {
                    // A field with no matching entity property is an error unless it is a key
                    // field.
                    if (!agressoField.KeyField)
                    {
                        throw new Exception("MF: " + masterFile.DisplayName + ". Field  " + agressoField.DisplayName +
                                            " does not exist in entity.");
                    }

                    continue;
                }

                var type = property.PropertyType;
                // Property and field types must match exactly, except that a TCounter property
                // accepts any field type because SetEntityValue wraps the value.
                if (type != agressoField.FieldType && type != typeof(TCounter))
                {
                    throw new Exception("MF: " + masterFile.DisplayName + ". SetEntityValue for field " +
                                        agressoField.DisplayName + " does not have correct type.");
                }

                RowModified |= SetEntityValue(entity, masterFile, agressoField.FieldName);
                // Only a row already in Saved state, and not being added, is flagged modified.
                // Because RowModified is sticky, a later unchanged field also triggers SetModified
                // once an earlier one changed.
                if (RowModified && !RowAdded && entity.RowState == RowStateType.Saved)
                {
                    entity.SetModified();
                }
            }
        }


        protected internal void ValidateField(EntityBase entity, IMasterFileBase masterFile, string propertyName,
            string fieldDisplayName)
        {
            // Stays empty unless validation fails. The catch block uses this to tell a failure
            // while reporting from an unexpected exception.
            string message = string.Empty;
            object value;
            try
            {
                value = entity.GetValue(propertyName);
                if (value is DateTime)
                {
                    var valueDateTime = (DateTime)value;
                    // DateTime.MinValue is swapped for TDate.Min before validation, so an unset
                    // date is validated as the Agresso minimum date.
                    if (valueDateTime == DateTime.MinValue)
                    {
                        entity.SetDate(propertyName, TDate.Min);
                    }
                }

                // The message is only built, and reported, when validation fails.
                if (!UseCaseValidateField(entity, propertyName))
                {
                    message = "ID: " + masterFile.Id + ". MF: \"" + masterFile.DisplayName + "\". " +
                              string.Format("Field \"{0}\". Value: \"{1}\".", fieldDisplayName + " (" + propertyName + ")",
                                  value);

                    var agressoErrorMessage = entity.GetColumnError(propertyName);
                    if (!string.IsNullOrEmpty(agressoErrorMessage))
                    {
                        message = message + " Agresso Message: " + agressoErrorMessage;
                    }
                    Ctx.AddError(new AbwException(message));
                }
            }
            catch (Exception ex)
            {
                // A non-empty message means the exception came after the validation error was
                // built, so that error is still reported.
                if (!string.IsNullOrEmpty(message))
                {
                    Ctx.AddError(new AbwException(message));
                }
                else
                {
                    Ctx.AddError(new UnhandledException(ex));
                }
            }
        }

        protected internal bool SetAndValidateIfValueIsDifferent(EntityBase entity, IMasterFileBase masterFile,
            string propertyName, string fieldDisplayName)
        {
            // Nothing is set or validated unless the values differ. SetEntityValue then repeats
            // the comparison on string forms.
            if (EntityAndMasterFileValueIsDifferent(entity, masterFile, propertyName))
            {
                if (SetEntityValue(entity, masterFile, propertyName))
                {
                    ValidateField(entity, masterFile, fieldDisplayName, masterFile.GetFieldDisplayName(propertyName));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when it wrote a value to the entity. The value is dynamic so it can be
        /// passed to the TCounter constructor and compared with DateTime.MinValue whatever its
        /// runtime type.
        /// </summary>
        private static bool SetEntityValue(EntityBase entity, IMasterFileBase masterFile, string propertyName)
        {
            dynamic value;
            PropertyInfo entityProperty = entity.GetType().GetProperty(propertyName);
            var type = entityProperty?.PropertyType;

            var field = masterFile.Fields.FirstOrDefault(x => x.FieldName == propertyName);
            value = field?.Value;

            // A field that is absent or has a null value is never copied.
            if (value != null && ValuesBetweenEntityAndMasterFileAreDifferent(entity, propertyName, value))
            {
                if (type == typeof(TCounter))
                {
                    // For TCounter, a new TCounter is built from the raw master-file value instead
                    // of assigning the value directly.
                    TCounter value1 = new TCounter(value);
                    entity.GetType().GetProperty(propertyName)?.SetValue(entity, value1);
                    return true;
                }

                // A master-file DateTime.MinValue only overwrites an entity date that is itself
                // MinValue or MaxValue. For example, with DateTo equal to MaxValue, DateTo becomes
                // TDate.Max and the method returns true. Any other entity date is kept and the
                // method returns false.
                if (type == typeof(DateTime) && value == DateTime.MinValue)
                {
                    if ((DateTime)entityProperty.GetValue(entity) == DateTime.MinValue ||
                        (DateTime)entityProperty.GetValue(entity) == DateTime.MaxValue)
                    {
                        // Only DateFrom, DateTo and ExpiryDate are mapped. Other date names fall
                        // through and return false.
                        switch (propertyName)
                        {
                            case "DateFrom":
                                if (entity.GetType().GetProperty(propertyName) != null)
                                {
                                    entity.GetType().GetProperty(propertyName).SetValue(entity, TDate.Min);
                                }
                                return true;

                            case "DateTo":
                                if (entity.GetType().GetProperty(propertyName) != null)
                                {
                                    entity.GetType().GetProperty(propertyName).SetValue(entity, TDate.Max);
                                }
                                return true;

                            case "ExpiryDate":
                                if (entity.GetType().GetProperty(propertyName) != null)
                                {
                                    entity.GetType().GetProperty(propertyName).SetValue(entity, TDate.Max);
                                }
                                return true;

                        }
                    }
                    return false;
                }

                PropertyInfo property = entity.GetType().GetProperty(propertyName);
                property?.SetValue(entity, value);
                return true;
            }

            return false;
        }

        private static bool ValuesBetweenEntityAndMasterFileAreDifferent(EntityBase entity, string propertyName, object value)
        {
            // Compares string forms, so int 5 and "5" count as equal. A null entity value counts
            // as different from any non-null value.
            return entity.GetType().GetProperty(propertyName)?.GetValue(entity)?.ToString() != value.ToString();
        }

        private static bool EntityAndMasterFileValueIsDifferent(EntityBase entity, IMasterFileBase masterFile, string propertyName)
        {
            // A field missing from the master file is never treated as a change.
            if (!masterFile.FieldExists(propertyName, true))
            {
                return false;
            }

            // On insert, every field present counts as different, so it is always set.
            if (masterFile.Operation == Operation.Insert)
            {
                return true;
            }

            // Null on either side becomes "", so an entity null and a master-file null are equal.
            var entityValue = entity.GetType().GetProperty(propertyName)?.GetValue(entity)?.ToString() ?? "";
            var mfValue = masterFile.Fields.FirstOrDefault(x => x.FieldName == propertyName)?.Value?.ToString() ?? "";
            return entityValue != mfValue;
        }
    }
}
