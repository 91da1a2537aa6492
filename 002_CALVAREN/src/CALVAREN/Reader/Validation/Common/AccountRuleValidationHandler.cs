/*
 * Checks each master-file record against the single account rule that covers its account and
 * period. When a check fails, it marks the record as in error and logs the failure to the report.
 * Both entry methods pick the rule and then call ValidateDims, which walks Dim1 to Dim7 through
 * ValidateDim; mandatory, optional and fixed dims go on to ValidateDimCombination, which builds
 * the allowed attribute values and passes them to FinalValidation. A fixed dim, or a dim tied to a
 * related attribute, may first validate another dim through RecursivelyValidateDim, which can fill
 * that dim and records its index so the outer loop skips it. The current record, rule, period and
 * dim live in instance fields shared by all these methods, so calls on one instance must not
 * overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Interface.CommonExtension;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Account;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Common.Settings;
using CALVAREN.Definition.Structures;
using CALVAREN.Service;

namespace CALVAREN.Reader.Validation.Common
{
    /// <summary>
    /// Each entry call resets the record fields for every master file, and ValidateDims clears
    /// validatedDims for every record, so one instance can serve successive runs.
    /// </summary>
    internal sealed class  AccountRuleValidationHandler
    {
        /// <summary>
        /// Number of dims checked (Dim1 to Dim7); a MatrixId at or below this value is read as a
        /// 1-based dim number rather than as a matrix key.
        /// </summary>
        private const int MaxAccountDimNumber = 7;
        /// <summary>
        /// A MatrixId from this value up is a key into CalvarenContext.MatrixValues; a MatrixId of
        /// 8 or 9 yields no fixed value.
        /// </summary>
        private const int MinMatrixId = 10;
        /// <summary>
        /// Attributes with more active values than this skip the combination check here and only
        /// get a note in the report.
        /// </summary>
        private const int MaxComboAttributeValues = 50000;
        /// <summary>
        /// Status an attribute value must carry to count as usable in FinalValidation,
        /// TrySetDefaultDim and the fixed-value filter.
        /// </summary>
        private const string ActiveStatus = "N";
        /// <summary>
        /// Attribute maintenance code under which an Optional dim skips the combination check.
        /// </summary>
        private const string OptionalMaintenance = "O";

        /// <summary>
        /// Record being validated; the entry methods set it for each master file, and every check
        /// reads it.
        /// </summary>
        private IRelatedMasterFile currentMasterFile { get; set; }
        /// <summary>
        /// Dim field name plus its attribute, such as "Dim2 (NO ATTRIBUTE)", used in error texts.
        /// </summary>
        private string fieldName { get; set; }
        private string dimFieldName { get; set; }
        private string attributeDescription { get; set; }
        /// <summary>
        /// Value of the current dim field; SetDim updates it so later checks in the same pass see a
        /// filled value.
        /// </summary>
        private string currentValue { get; set; }
        private AccountDimRule accountRuleDim { get; set; }
        /// <summary>
        /// Period of the current record, compared inclusively with the PeriodFrom and PeriodTo of
        /// rules and attribute values.
        /// </summary>
        private int currentPeriod { get; set; }
        private AccountRuleStructure accountRule { get; set; }
        /// <summary>
        /// Dim indexes already validated through RecursivelyValidateDim for the current record.
        /// </summary>
        private readonly List<int> validatedDims = new List<int>();

        private CALVARENService service { get; }

        public AccountRuleValidationHandler()
        {
            service = new CALVARENService();
        }

        internal void ValidateTransactionAccountRules(IRelatedMasterFile[] masterFiles)
        {
            // Either setting turns off the whole check before any rule is loaded.
            if(SettingsManager.GetSettings().SkipAccRuleValidation || SettingsManager.GetSettings().SkipAttributeValidation) return;

            // Rules are loaded once per call and keyed by account code; each account can hold
            // several rules with period ranges.
            var accountsDictionary = service.GetAccountRulesDefinitions(CurrentContext.Session.Client);

            foreach (var masterFile in masterFiles)
            {
                currentMasterFile = masterFile;
                attributeDescription = currentMasterFile.GetFieldValue("SequenceNo");

                var dimAccount = currentMasterFile.GetFieldValue("Account");
                var dimPeriod = currentMasterFile.GetFieldValue("Period");
                var dimTransType = currentMasterFile.GetFieldValue("TransType");

                // Records missing the sequence number, account, period or transaction type are
                // skipped without an error.
                if(string.IsNullOrEmpty(attributeDescription) || 
                   string.IsNullOrEmpty(dimAccount) || 
                   string.IsNullOrEmpty(dimPeriod) || 
                   string.IsNullOrEmpty(dimTransType)) continue;

                // int.Parse throws on a non-numeric period, and nothing here catches it, so one
                // such record ends the whole call.
                currentPeriod = int.Parse(dimPeriod);

                // An account with no rules defined is not checked and raises no error.
                if (accountsDictionary.ContainsKey(dimAccount))
                {
                    // Ranges are inclusive: a rule with PeriodFrom 3 and PeriodTo 6 covers period
                    // 6 but not period 7.
                    var possibleAccountRules = accountsDictionary[dimAccount].Where(ar => ar.PeriodFrom <= currentPeriod && currentPeriod <= ar.PeriodTo).ToArray();

                    // Dims are checked only when exactly one rule covers the period.
                    if (ValidateRuleNumber(possibleAccountRules))
                    {
                        accountRule = possibleAccountRules.First();
                        // A wrong transaction type is logged, but the dim checks below still run.
                        ValidateAccountTransType(dimTransType);
                        ValidateDims();
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ValidateTransactionAccountRules, except that TransType is neither required
        /// nor compared with the rule type.
        /// </summary>
        internal void ValidateAmendmentAccountRules(IEnumerable<IRelatedMasterFile> masterFiles)
        {
            if (SettingsManager.GetSettings().SkipAccRuleValidation || SettingsManager.GetSettings().SkipAttributeValidation) return;

            var accountsDictionary = service.GetAccountRulesDefinitions(CurrentContext.Session.Client);

            foreach (var masterFile in masterFiles)
            {
                currentMasterFile = masterFile;
                attributeDescription = currentMasterFile.GetFieldValue("SequenceNo");

                var dimAccount = currentMasterFile.GetFieldValue("Account");
                var dimPeriod = currentMasterFile.GetFieldValue("Period");

                if(string.IsNullOrEmpty(attributeDescription) || 
                   string.IsNullOrEmpty(dimAccount) || 
                   string.IsNullOrEmpty(dimPeriod)) continue;

                currentPeriod = int.Parse(dimPeriod);

                if (accountsDictionary.ContainsKey(dimAccount))
                {
                    var possibleAccountRules = accountsDictionary[dimAccount].Where(ar => ar.PeriodFrom <= currentPeriod && currentPeriod <= ar.PeriodTo).ToArray();

                    if (ValidateRuleNumber(possibleAccountRules))
                    {
                        accountRule = possibleAccountRules.First();
                        ValidateDims();
                    }
                }
            }
        }

        private void ValidateAccountTransType(string transType)
        {
            try
            {
                // Thrown and caught at once, so the mismatch gets the same error marking and
                // logging as the other failures.
                if (transType != accountRule.Type) throw new InvalidAccountTypeException(attributeDescription, accountRule.Type, transType);
            }
            catch (CalvarenExceptionBase exception)
            {
                currentMasterFile.HasError = true;
                Logger.Instance.LogToReport(exception);
            }
        }

        /// <summary>
        /// Returns true only for exactly one rule; for zero or several rules it marks the record,
        /// logs the reason and returns false.
        /// </summary>
        private bool ValidateRuleNumber(AccountRuleStructure[] applicableAccountRules)
        {
            try
            {
                if(!applicableAccountRules.Any()) throw new InvalidAccRuleValueException(attributeDescription, "No rules defined for this period");
                if(applicableAccountRules.Length > 1) throw new InvalidAccRuleValueException(attributeDescription, "Overlapping rules defined for this period");

                return true;
            }
            catch (CalvarenExceptionBase exception)
            {
                currentMasterFile.HasError = true;
                Logger.Instance.LogToReport(exception);
                return false;
            }
        }

        /// <summary>
        /// Per-dim failures are caught here, so one bad dim is logged and the loop moves on;
        /// exceptions not derived from CalvarenExceptionBase, such as ArgumentOutOfRangeException
        /// for an unknown flag, leave the loop.
        /// </summary>
        private void ValidateDims()
        {
            validatedDims.Clear();

            for (var dimIndex = 0; dimIndex < MaxAccountDimNumber; dimIndex++)
            {
                try
                {
                    // Dims already checked as the source of another dim's rule in this record are
                    // not checked again.
                    if (validatedDims.Contains(dimIndex)) continue;
                    ValidateDim(dimIndex);
                }
                catch (CalvarenExceptionBase exception)
                {
                    currentMasterFile.HasError = true;
                    Logger.Instance.LogToReport(exception);
                    continue;
                }
            }
        }

        private void ValidateDim(int dimIndex)
        {
            dimFieldName = $"Dim{dimIndex + 1}";
            // A field already flagged with an error is not checked again, which avoids a second
            // report for it.
            if (currentMasterFile.FieldHasError(dimFieldName)) return;

            currentValue = currentMasterFile.GetFieldValue(dimFieldName);
            // dimIndex runs from 0 to 6, so accountRule.Dim must hold seven entries or this
            // indexing throws.
            accountRuleDim = accountRule.Dim[dimIndex];
            var possibleDimValues = string.IsNullOrEmpty(accountRuleDim.Attribute) ? "NO ATTRIBUTE" : accountRuleDim.Attribute;
            fieldName = dimFieldName + " (" + possibleDimValues + ")";

            // A dim with no attribute in the rule must stay empty; any value is an error.
            if (string.IsNullOrEmpty(accountRuleDim.Attribute))
            {
                if (string.IsNullOrEmpty(currentValue)) return;
                throw new InvalidAccRuleValueException(attributeDescription, fieldName + " does not accept values");
            }

            switch (accountRuleDim.Flag)
            {
                case DimFlag.Mandatory:
                    if (string.IsNullOrEmpty(currentValue))
                    {
                        // An empty mandatory dim passes with a warning on the parent record when
                        // HasDefaultDim is true; no value is filled here.
                        if (HasDefaultDim())
                        {
                            currentMasterFile.ParentMasterFile.HasWarning = true;
                            Logger.Instance.LogToReport($"Transaction SeqNo: {attributeDescription}. WARNING: No value defined for mandatory {fieldName}. Default value will be used if defined in the rule");
                            break;
                        }
                        throw new InvalidAccRuleValueException(attributeDescription,
                            $"{fieldName} must have a value.");
                    }
                    ValidateDimCombination();

                    break;
                case DimFlag.Optional:
                    // An empty optional dim without a default needs no check; with a default, it
                    // goes on so that TrySetDefaultDim can fill it.
                    if (string.IsNullOrEmpty(currentValue) && string.IsNullOrEmpty(accountRuleDim.DefaultValue)) break;
                    // This skip applies even when the dim is empty and has a default.
                    if(CalvarenContext.AttributeDefinitions.ContainsKey(accountRuleDim.Attribute) && CalvarenContext.AttributeDefinitions[accountRuleDim.Attribute].Maintenance == OptionalMaintenance) break;
                    ValidateDimCombination();

                    break;
                case DimFlag.Fixed:
                    // Fixed dims are always checked, because ValidateDimCombination may fill them
                    // from the allowed values.
                    ValidateDimCombination();

                    break;
                case DimFlag.NoCheck:
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Dim rule flag {accountRuleDim.Flag} not defined");
            }
        }

        /// <summary>
        /// True when the rule could supply a value through a nonzero MatrixId, a related attribute
        /// or a default value.
        /// </summary>
        private bool HasDefaultDim()
        {
            return accountRuleDim.MatrixId != 0 || (!string.IsNullOrEmpty(accountRuleDim.RelatedAttribute) || !string.IsNullOrEmpty(accountRuleDim.DefaultValue));
        }

        private void ValidateDimCombination()
        {
            // An attribute absent from AttributeDefinitions counts as 0 values and is always
            // checked.
            var totalValues = CalvarenContext.AttributeDefinitions.ContainsKey(accountRuleDim.Attribute) ? CalvarenContext.AttributeDefinitions[accountRuleDim.Attribute].ActiveValuesCount : 0;

            if (totalValues > MaxComboAttributeValues)
            {
                Logger.Instance.LogToReport($"Account rule validation against {accountRuleDim.Attribute} will be run by the ERP since " +
                                            $"its defined values ({totalValues}) are higher than maximum allowed ({MaxComboAttributeValues})");
                return;
            }

            // With a related attribute, the allowed set holds only values tied to the related
            // field's value; otherwise it holds every value of the attribute, whatever its status.
            var possibleDimValues = !string.IsNullOrEmpty(accountRuleDim.RelatedAttribute)
                ? GetRelatedDimAllowedValues()
                : AttributeHelper.GetStatusIndependentAttributeValues(accountRuleDim.Attribute).ToArray();

            if (accountRuleDim.Flag == DimFlag.Fixed)
            {
                // After this call, only active in-period values remain; with a nonzero MatrixId,
                // the result from GetFixedDimValue is used instead.
                possibleDimValues = FilterIncorrectStatusAndPeriodValues(possibleDimValues);

                // An empty fixed dim takes the first remaining value, so with values A and B it
                // becomes A; a filled dim keeps its value and is checked in FinalValidation.
                if (string.IsNullOrEmpty(currentValue))
                    if (possibleDimValues.Any())
                        SetDim(possibleDimValues[0].Value);

                // An empty set throws whether or not the field had a value.
                if (!possibleDimValues.Any())
                    throw new InvalidAccRuleValueException(attributeDescription, fieldName +
                                                                                " was expected to have a fixed value but related rules failed to retrieve an accepted one");
            }

            if (!string.IsNullOrEmpty(accountRuleDim.RelatedAttribute))
            {
                // FirstOrDefault yields null when no relation names RelatedAttribute, and null
                // does not allow the wildcard either.
                var allowWildcard = CalvarenContext.AttributeDefinitions.ContainsKey(accountRuleDim.Attribute)
                    ? CalvarenContext.AttributeDefinitions[accountRuleDim.Attribute].Relations.FirstOrDefault(r => r.Attribute == accountRuleDim.RelatedAttribute)?.AllowWildcard
                    : null;

                // An empty allowed set passes when the relation allows wildcards; an attribute
                // missing from AttributeDefinitions does not allow them.
                if (possibleDimValues.Length == 0 && allowWildcard == true) return;
            }
            FinalValidation(possibleDimValues);
        }

        /// <summary>
        /// Writes the value into the record's field named dimFieldName when that field exists, and
        /// always into currentValue so the following checks use it.
        /// </summary>
        private void SetDim(string value)
        {
            currentMasterFile.Fields.FirstOrDefault(f => f.FieldName == dimFieldName)?.SetValue(value);
            currentValue = value;
        }

        /// <summary>
        /// Takes the related value from the first rule dim that uses the related attribute; when no
        /// dim uses it, the value comes from a header field chosen by RelatedAttributeId.
        /// </summary>
        private AttributeValueStructure[] GetRelatedDimAllowedValues()
        {
            var dimRelatedValue = string.Empty;
            var relatedDimRule = accountRule.Dim.FirstOrDefault(dr => dr.Attribute == accountRuleDim.RelatedAttribute);

            if (relatedDimRule != null)
            {
                var index = Array.IndexOf(accountRule.Dim, relatedDimRule);
                if (index >= 0 && index < MaxAccountDimNumber)
                {
                    dimRelatedValue = currentMasterFile.GetFieldValue($"Dim{index + 1}");
                    // A related dim that is Fixed and empty is validated first so it can be
                    // filled, then it is read again.
                    if (relatedDimRule.Flag == DimFlag.Fixed && string.IsNullOrEmpty(dimRelatedValue))
                    {
                        RecursivelyValidateDim(index);
                        dimRelatedValue = currentMasterFile.GetFieldValue($"Dim{index + 1}");
                    }
                }
            }
            else
            {
                // Codes other than these four leave the related value empty, which gives an empty
                // allowed set.
                switch (accountRuleDim.RelatedAttributeId)
                {
                    case "A0":
                        dimRelatedValue = currentMasterFile.GetFieldValue("Account");
                        break;
                    case "A2":
                        dimRelatedValue = currentMasterFile.GetFieldValue("Currency");
                        break;
                    case "A1":
                        dimRelatedValue = currentMasterFile.GetFieldValue("TaxCode");
                        break;
                    case "GK":
                        dimRelatedValue = currentMasterFile.GetFieldValue("TaxSystem");
                        break;
                }
            }

            // A value qualifies when one of its relations names RelatedAttribute with exactly the
            // related field's value.
            return string.IsNullOrEmpty(dimRelatedValue)
                ? Array.Empty<AttributeValueStructure>()
                : AttributeHelper.GetStatusIndependentAttributeValues(accountRuleDim.Attribute).Where(d =>
                        d.Relations.Any(r => r.RelatedAttribute == accountRuleDim.RelatedAttribute && r.Value == dimRelatedValue)).ToArray();
        }

        /// <summary>
        /// Saves and restores the per-dim fields around a nested ValidateDim so the caller's dim
        /// stays current.
        /// </summary>
        private void RecursivelyValidateDim(int dimIndex)
        {
            var originalDimFieldName = dimFieldName;
            var originalFieldName = fieldName;
            var originalCurrentValue = currentValue;
            var originalAccRuleDim = accountRuleDim;

            try
            {
                ValidateDim(dimIndex);
            }
            finally
            {
                // Added in finally so the outer loop skips this dim even when its check threw;
                // such an exception is then logged once by the ValidateDims catch.
                validatedDims.Add(dimIndex);
            }
            // The restore runs only on success; an exception ends the calling dim's check as well.
            dimFieldName = originalDimFieldName;
            fieldName = originalFieldName;
            currentValue = originalCurrentValue;
            accountRuleDim = originalAccRuleDim;
        }

        /// <summary>
        /// Returns at most one value, derived from another dim or from a matrix, or an empty array
        /// when nothing is found.
        /// </summary>
        private AttributeValueStructure[] GetFixedDimValue()
        {
            if (accountRuleDim.MatrixId <= MaxAccountDimNumber)
            {
                // Here MatrixId is 1-based: a MatrixId of 3 reads rule Dim[2] and field Dim3.
                var relatedAccountRuleDim = accountRule.Dim[accountRuleDim.MatrixId - 1];

                if (relatedAccountRuleDim.Flag == DimFlag.Fixed)
                    RecursivelyValidateDim(accountRuleDim.MatrixId - 1);

                var relatedDimCode = currentMasterFile.GetFieldValue($"Dim{accountRuleDim.MatrixId}");

                if(!string.IsNullOrEmpty(relatedDimCode) && !string.IsNullOrEmpty(relatedAccountRuleDim.Attribute))
                {
                    var relatedDimValue = AttributeHelper.GetStatusIndependentAttributeValue(relatedAccountRuleDim.Attribute, relatedDimCode);

                    if (relatedDimValue != null)
                    {
                        // The source dim's value points through DirectRelationValue to the
                        // matching value of this dim's attribute.
                        var foundDimValue = AttributeHelper.GetStatusIndependentAttributeValue(accountRuleDim.Attribute, relatedDimValue.DirectRelationValue);

                        if (foundDimValue != null)
                            return new[] { foundDimValue };
                    }
                }
            }
            else if(accountRuleDim.MatrixId >= MinMatrixId)
            {
                var matrix = CalvarenContext.MatrixValues[accountRuleDim.MatrixId];

                if(matrix.DimAttribute != accountRuleDim.Attribute)
                    throw new InvalidAccRuleValueException(attributeDescription, fieldName + " has an error on it's matrix definition");

                // Each matrix attribute is looked up among the rule's dims; an empty matrix
                // attribute passes null.
                var dim1Code = GetRelatedDimCode(matrix.Attribute1);
                var dim2Code = GetRelatedDimCode(matrix.Attribute2);
                var dim3Code = GetRelatedDimCode(matrix.Attribute3);
                var dim4Code = GetRelatedDimCode(matrix.Attribute4);

                var matrixValues = matrix.GetDimValues(dim1Code, dim2Code, dim3Code, dim4Code);

                if (matrixValues.Any())
                {
                    // Only the first matrix result is used.
                    var relatedDimValue = AttributeHelper.GetStatusIndependentAttributeValue(accountRuleDim.Attribute, matrixValues.First());
                    if(relatedDimValue != null)
                        return new[] { relatedDimValue };
                }
            }

            return Array.Empty<AttributeValueStructure>();
        }

        private string GetRelatedDimCode(string matrixAttribute)
        {
            if (!string.IsNullOrEmpty(matrixAttribute))
            {
                var relatedAccountDim = accountRule.Dim.FirstOrDefault(ad => ad.Attribute == matrixAttribute);
                var relatedAccountDimIndex = Array.IndexOf(accountRule.Dim, relatedAccountDim);

                // The field number is the position of the first rule dim with that attribute, plus
                // one.
                return currentMasterFile.GetFieldValue($"Dim{relatedAccountDimIndex + 1}");
            }
            return null;
        }

        private void FinalValidation(AttributeValueStructure[] possibleDimValues)
        {
            // Checks run in order: default fill, empty set, membership, status, then period; the
            // first check that fails throws.
            if (TrySetDefaultDim(possibleDimValues)) return;

            // An empty value with an empty allowed set passes, while a non-empty value with an
            // empty set fails.
            if (!possibleDimValues.Any() && !string.IsNullOrEmpty(currentValue))
                throw new InvalidAccRuleValueException(attributeDescription, $"No values found for {fieldName}.");

            var possibleDimValuesMatching = possibleDimValues.Where(dv => dv.Value == currentValue).ToArray();

            if (!possibleDimValuesMatching.Any())
            {
                // A value that matches nothing fails only when there are allowed values to match.
                if (possibleDimValues.Any())
                    throw new InvalidAccRuleValueException(attributeDescription, fieldName, currentValue, accountRule.Name, "", accountRuleDim.RelatedAttribute);
                return;
            }

            var possibleDimValuesActive = possibleDimValuesMatching.Where(dv => dv.Status == ActiveStatus).ToArray();

            if (!possibleDimValuesActive.Any())
                throw new InvalidAccRuleValueException(attributeDescription, fieldName, currentValue, accountRule.Name, "Incorrect status", accountRuleDim.RelatedAttribute);

            // Only active matches are checked for period: value X with an active entry for periods
            // 1 to 5 fails at period 7, even if an inactive entry covers period 7.
            if (!possibleDimValuesActive.Any(d => d.PeriodFrom <= currentPeriod && currentPeriod <= d.PeriodTo))
                throw new InvalidAccRuleValueException(attributeDescription, fieldName, currentValue, accountRule.Name, "Incorrect period", accountRuleDim.RelatedAttribute);
        }

        /// <summary>
        /// Fills an empty dim with the rule default only when no related attribute applies and the
        /// default is itself an active, in-period allowed value; returns true when it fills the
        /// dim.
        /// </summary>
        private bool TrySetDefaultDim(AttributeValueStructure[] possibleDimValues)
        {
            if (string.IsNullOrEmpty(currentValue) && string.IsNullOrEmpty(accountRuleDim.RelatedAttribute) && !string.IsNullOrEmpty(accountRuleDim.DefaultValue))
            {
                var defaultDim = possibleDimValues.FirstOrDefault(ad => ad.Value == accountRuleDim.DefaultValue);

                if (defaultDim != null)
                    if (defaultDim.Status == ActiveStatus &&
                        defaultDim.PeriodFrom <= currentPeriod && currentPeriod <= defaultDim.PeriodTo)
                    {
                        SetDim(accountRuleDim.DefaultValue);
                        return true;
                    }
            }
            // On false, FinalValidation goes on with the empty value, which fails when there are
            // allowed values and none of them is empty.
            return false;
        }

        private AttributeValueStructure[] FilterIncorrectStatusAndPeriodValues(AttributeValueStructure[] possibleDimValues)
        {
            possibleDimValues = possibleDimValues.Where(ad => ad.Status == ActiveStatus && ad.PeriodFrom <= currentPeriod && currentPeriod <= ad.PeriodTo).ToArray();

            if (accountRuleDim.MatrixId != 0)
            {
                // This replaces the status and period filter above, so the value from
                // GetFixedDimValue is not filtered by status or period.
                possibleDimValues = GetFixedDimValue();

                if (possibleDimValues.Length > 1)
                    throw new InvalidAccRuleValueException(attributeDescription, $"Invalid {fieldName} flag. It can't be fixed as there are multiple possible values");
            }

            return possibleDimValues;
        }
    }
}
