/*
 * Holds one checklist prompt's editable state for binding: the prompt, its result record and any
 * corrective action, plus seven answer flags. Turning a flag on looks up the result option with
 * that flag's abbreviation and writes the option's id into PromptResult. HasChanges is set only
 * when that id actually moves. The Unsat and fail flags then raise OnUnsatSelected. PromptResult
 * must be assigned before any flag is set, or the choice is not stored.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using System;
using System.Linq;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// One checklist row: the prompt, its result and any corrective action. Each answer flag, when
    /// set, stores the id of the result option with that abbreviation in the result; "Unsat" and
    /// "R" (fail) raise OnUnsatSelected.
    /// </summary>
    public class InspectionPromptDataModel : BaseModel
    {
        /// <summary>
        /// Raised after IsUnsatisfactory or IsFail is turned on, even when PromptResult is null and
        /// nothing was stored, so handlers cannot assume an option id was written.
        /// </summary>
        public event EventHandler OnUnsatSelected;

        private InspectionPromptModel _inspectionPrompt;
        private InspectionResultModel _promptResult;
        private CorrectiveActionsModel _corAction;
        private bool _hasCorAction;
        private string _corActionStatus;
        private bool _hasChanges;
        /// <summary>
        /// Setting one flag true leaves the others unchanged; only the option id in PromptResult
        /// follows the last flag turned on, and turning a flag off writes nothing.
        /// </summary>
        private bool _isSatisfactory, _isUnsatisfactory, _isPass, _isToMonitoring, _isToRepair, _isFail, _isNA;

        public InspectionPromptModel InspectionPrompt
        {
            get { return _inspectionPrompt; }
            set { SetProperty(ref _inspectionPrompt, value); }
        }

        public InspectionResultModel PromptResult
        {
            get { return _promptResult; }
            set { SetProperty(ref _promptResult, value); }
        }

        public CorrectiveActionsModel CorAction
        {
            get { return _corAction; }
            set { SetProperty(ref _corAction, value); }
        }

        public bool HasCorAction
        {
            get { return _hasCorAction; }
            set { SetProperty(ref _hasCorAction, value); }
        }

        public string CorActionStatus
        {
            get { return _corActionStatus; }
            set { SetProperty(ref _corActionStatus, value); }
        }

        public bool HasChanges
        {
            get { return _hasChanges; }
            set { SetProperty(ref _hasChanges, value); }
        }

        public bool IsSatisfactory
        {
            get { return _isSatisfactory; }
            // SetProperty returns true only when the value changed, so setting a flag that is
            // already true does no lookup.
            set { if (SetProperty(ref _isSatisfactory, value) && value) SelectOption("Sat"); }
        }

        public bool IsUnsatisfactory
        {
            get { return _isUnsatisfactory; }
            set { if (SetProperty(ref _isUnsatisfactory, value) && value) { SelectOption("Unsat"); OnUnsatSelected?.Invoke(this, EventArgs.Empty); } }
        }

        public bool IsPass
        {
            get { return _isPass; }
            set { if (SetProperty(ref _isPass, value) && value) SelectOption("A"); }
        }

        public bool IsToMonitoring
        {
            get { return _isToMonitoring; }
            set { if (SetProperty(ref _isToMonitoring, value) && value) SelectOption("AM"); }
        }

        public bool IsToRepair
        {
            get { return _isToRepair; }
            set { if (SetProperty(ref _isToRepair, value) && value) SelectOption("AR"); }
        }

        public bool IsFail
        {
            get { return _isFail; }
            set { if (SetProperty(ref _isFail, value) && value) { SelectOption("R"); OnUnsatSelected?.Invoke(this, EventArgs.Empty); } }
        }

        public bool IsNA
        {
            get { return _isNA; }
            set { if (SetProperty(ref _isNA, value) && value) SelectOption("NA"); }
        }

        /// <summary>
        /// Stores the id of the result option with this abbreviation; the row has changes once an
        /// option differs from the one it held.
        /// </summary>
        private void SelectOption(string abbreviation)
        {
            if (PromptResult == null)
                return;
            // The abbreviation match is exact and case-sensitive. A null list or no match leaves
            // the result untouched, and with duplicate abbreviations the first option wins.
            var option = new InspectionResultOption().Get(null)?.FirstOrDefault(x => x.Abbreviation == abbreviation);
            // Example: a result holding id 4 and a "Sat" option with id 4 stay as they are, and
            // HasChanges is not set. If the result held id 2 instead, it becomes 4 and HasChanges
            // turns true.
            if (option != null && PromptResult.InspecPromptResultOptionId != option.InspecPromptResultOptionId)
            {
                PromptResult.InspecPromptResultOptionId = option.InspecPromptResultOptionId;
                // Nothing in this class resets HasChanges to false.
                HasChanges = true;
            }
        }
    }
}
