/*
 * Holds one UTI thickness reading as a BaseModel-derived bindable entity and derives the result
 * fields from the raw measurements. Setting any of ThicknessA to ThicknessD, or
 * MinAllowedThickness, stores the value, raises IsModified and calls Recalculate. Recalculate
 * rewrites MinGaugedThickness, DiminutionValue, DiminutionPercent and, unless it is "NA", Remarks
 * through their own setters. The derived setters only raise IsModified, so a value assigned to
 * them directly is kept until the next input change recomputes them. The three local ids and
 * IsModified are JsonIgnore and never appear in Newtonsoft.Json output.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace DORVERIX.Entities
{
    public class UTIReadingsModel : BaseModel
    {
        /// <summary>
        /// Ids kept out of JSON; LocalUTIItemId is nullable, so a reading can exist with no linked
        /// UTI item.
        /// </summary>
        private int _localUTIReadingId;
        private int _localItemId;
        private int? _localUTIItemId;

        private int _utiReadingId;
        private int? _itemId;
        private int? _utiItemId;
        /// <summary>
        /// Raw gauge inputs; null means not measured, and Recalculate skips it.
        /// </summary>
        private decimal? _thicknessA;
        private decimal? _thicknessB;
        private decimal? _thicknessC;
        private decimal? _thicknessD;
        /// <summary>
        /// Threshold input; a change to it triggers Recalculate like the four thickness values do.
        /// </summary>
        private decimal? _minAllowedThickness;        
        /// <summary>
        /// Derived by Recalculate; a value set directly survives only until the next thickness or
        /// threshold change.
        /// </summary>
        private decimal? _minGaugedThickness;        
        private decimal? _diminutionValue;        
        private decimal? _diminutionPercent;
        private string _remarks;        
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        private string _syncId;
        private int _isUpdated;
        private int _isDeleted;

        /// <summary>
        /// Raised by input and derived setters alike, so a Recalculate that changes a result also
        /// marks the reading modified; nothing here clears it.
        /// </summary>
        private bool _isModified;


        [JsonIgnore]
        public int LocalUTIReadingId
        {
            get { return _localUTIReadingId; }
            set { SetProperty(ref _localUTIReadingId, value); }
        }

        [JsonIgnore]
        public int LocalItemId
        {
            get { return _localItemId; }
            set { SetProperty(ref _localItemId, value); }
        }

        [JsonIgnore]
        public int? LocalUTIItemId
        {
            get { return _localUTIItemId; }
            set { SetProperty(ref _localUTIItemId, value); }
        }

        public int UTIReadingId
        {
            get
            {
                return _utiReadingId;
            }
            set
            {
                SetProperty(ref _utiReadingId, value);
            }
        }

        public int? ItemId
        {
            get
            {
                return _itemId;
            }
            set
            {
                SetProperty(ref _itemId, value);
            }
        }

        public int? UTIItemId
        {
            get
            {
                return _utiItemId;
            }
            set
            {
                SetProperty(ref _utiItemId, value);
            }
        }

        public decimal? ThicknessA
        {
            get
            {
                return _thicknessA;
            }
            set
            {
                // Recalculate must come after SetProperty: it reads _thicknessA from the field, so
                // calling it first would compute from the old value.
                if (SetProperty(ref _thicknessA, value))
                {
                    IsModified = true;

                    Recalculate(updateRemarks: true);
                }
            }
        }

        public decimal? ThicknessB
        {
            get
            {
                return _thicknessB;
            }
            set
            {
                if (SetProperty(ref _thicknessB, value))
                {
                    IsModified = true;
                    Recalculate(updateRemarks: true);
                }
            }
        }

        public decimal? ThicknessC
        {
            get
            {
                return _thicknessC;
            }
            set
            {
                if (SetProperty(ref _thicknessC, value))
                {
                    IsModified = true;
                    Recalculate(updateRemarks: true);
                }
            }
        }

        public decimal? ThicknessD
        {
            get
            {
                return _thicknessD;
            }
            set
            {
                if (SetProperty(ref _thicknessD, value))
                {
                    IsModified = true;
                    Recalculate(updateRemarks: true);
                }
            }
        }

        public decimal? MinAllowedThickness
        {
            get
            {
                return _minAllowedThickness;
            }
            set
            {
                if (SetProperty(ref _minAllowedThickness, value))
                {
                    IsModified = true;
                    Recalculate(updateRemarks: true);
                }
            }
        }

        public decimal? MinGaugedThickness
        {
            get
            {
                return _minGaugedThickness;
            }
            set
            {
                // No recalculation here: this is an output, and Recalculate itself assigns through
                // this setter, so recalculating here would re-enter Recalculate.
                if (SetProperty(ref _minGaugedThickness, value))
                    IsModified = true;
            }
        }

        public decimal? DiminutionValue
        {
            get
            {
                return _diminutionValue;
            }
            set
            {
                if (SetProperty(ref _diminutionValue, value))
                    IsModified = true;
            }
        }

        public decimal? DiminutionPercent
        {
            get
            {
                return _diminutionPercent;
            }
            set
            {
                if (SetProperty(ref _diminutionPercent, value))
                    IsModified = true;
            }
        }

        public string Remarks
        {
            get
            {
                return _remarks;
            }
            set
            {
                // Manual edits count as changes; a value of "NA" is left alone by Recalculate,
                // while any other text is replaced on the next input change once both gauged and
                // allowed thickness exist.
                if (SetProperty(ref _remarks, value))
                    IsModified = true;
            }
        }

        /// <summary>
        /// Recomputes the derived fields from the four thickness fields and the minimum allowed
        /// thickness, writing each through its property so change notification and IsModified
        /// follow. Example: A 10.5, B 9.8, C null, D 10.2 and allowed 9.0 give gauged 9.8 and
        /// diminution 0.8. The percent is 0.8 / 9.0 * 100 = 8.888..., rounded to 8.89, and Remarks
        /// becomes "Accepted".
        /// </summary>
        public void Recalculate(bool updateRemarks = true)
        {
            // Null thickness values are dropped before taking the minimum, so a single reading of
            // 9.8 alone still yields a gauged value.
            var values = new decimal?[] { _thicknessA, _thicknessB, _thicknessC, _thicknessD }
            .Where(v => v.HasValue)
            .Select(v => v.Value)
            .ToList();

            // With no thickness entered the list is empty and Min would throw, so the gauged value
            // is set to null instead.
            MinGaugedThickness = values.Any() ? values.Min() : null;

            // Both sides must be present; a missing gauged or allowed value sends control to the
            // else branch, which clears the diminution fields.
            if (MinGaugedThickness.HasValue && _minAllowedThickness.HasValue)
            {
                // Positive when the thinnest gauged point is above the allowed minimum, e.g. 9.8 -
                // 9.0 = 0.8, and negative when it is below.
                DiminutionValue = MinGaugedThickness.Value - _minAllowedThickness.Value;

                // A zero allowed thickness would divide by zero, so the percent is left null in
                // that case. Math.Round on decimal rounds midpoints to even by default, e.g.
                // 12.345 becomes 12.34.
                DiminutionPercent = _minAllowedThickness.Value == 0
                    ? null
                    : Math.Round((DiminutionValue.Value / _minAllowedThickness.Value) * 100, 2);

                // Remarks of exactly "NA" (case-sensitive) are kept; null or any other text is
                // overwritten.
                if (updateRemarks && Remarks != "NA")
                {
                    // Only a value strictly greater than zero is "Accepted"; a gauged value equal
                    // to the allowed minimum gives 0 and "Wasted".
                    Remarks = DiminutionValue.Value > 0
                        ? "Accepted"
                        : "Wasted";
                }
            }
            else
            {
                // Remarks is not touched here, so an earlier "Accepted" or "Wasted" stays after a
                // thickness or the threshold is cleared.
                DiminutionValue = null;
                DiminutionPercent = null;
            }
        }

        public DateTime CreatedOn
        {
            get
            {
                return _createdOn;
            }
            set
            {
                SetProperty(ref _createdOn, value);
            }
        }

        public DateTime ModifiedOn
        {
            get
            {
                return _modifiedOn;
            }
            set
            {
                SetProperty(ref _modifiedOn, value);
            }
        }

        public string CreatedBy
        {
            get
            {
                return _createdBy;
            }
            set
            {
                SetProperty(ref _createdBy, value);
            }
        }

        public string ModifiedBy
        {
            get
            {
                return _modifiedBy;
            }
            set
            {
                SetProperty(ref _modifiedBy, value);
            }
        }

        public string SyncId
        {
            get
            {
                return _syncId;
            }
            set
            {
                SetProperty(ref _syncId, value);
            }
        }

        public int IsUpdated
        {
            get
            {
                return _isUpdated;
            }
            set
            {
                SetProperty(ref _isUpdated, value);
            }
        }

        public int IsDeleted
        {
            get
            {
                return _isDeleted;
            }
            set
            {
                SetProperty(ref _isDeleted, value);
            }
        }

        /// <summary>
        /// Kept out of JSON; since Newtonsoft.Json deserializes through the setters, loading
        /// thickness values also runs Recalculate and can raise this flag and rewrite Remarks.
        /// </summary>
        [JsonIgnore]
        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }
    }
}
