// Stand-in for Odin Inspector's ValueDropdownItem: a label and the value it stands for, as editor dropdowns list them.
namespace Sirenix.OdinInspector
{
    public struct ValueDropdownItem
    {
        public ValueDropdownItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text;
        public object Value;
    }
}
