/*
 * One selectable choice with an id, a name and a selected flag. Each setter routes through
 * BaseModel's SetProperty with its own property name, the same pattern ManufacturerModel uses.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.Models
{
    public class MultipleChoiceItem : BaseModel
    {
        private int _id;
        public int ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value, "ID"); }
        }
        private string _choiceName;
        public string ChoiceName
        {
            get { return _choiceName;  }
            set { SetProperty(ref _choiceName, value, "ChoiceName"); }
        }
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value, "IsSelected"); }
        }
    }
}
