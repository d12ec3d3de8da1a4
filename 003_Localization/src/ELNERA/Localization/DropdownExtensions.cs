/*
 * Fills a TextMeshPro dropdown with one option per enum member, in the order Enum.GetValues
 * returns them. Each option shows either the localized name, via the {Text.Type.Member} key, or
 * the raw member name. It also removes a run of options, by default from a start index to the end
 * of the list.
 */
using System;

using TMPro;

namespace ELNERA.Localization
{
    public static class DropdownExtensions
    {
        public static void SetEnumOptions<TEnum>(this TMP_Dropdown dropDown, bool localize = true) where TEnum : IConvertible
        {
            SetEnumOptions(dropDown, typeof(TEnum), localize);
        }
        
        public static void SetEnumOptions(this TMP_Dropdown dropDown, Type enumType, bool localize = true)
        {
            var enumValues = Enum.GetValues(enumType);

            dropDown.ClearOptions();

            // Every value is cast to Enum, so enumType must be an enum type.
            foreach (Enum enumerator in enumValues)
            {
                var text = localize ? enumerator.LocalizedName() : enumerator.ToString();
                dropDown.options.Add(new TMP_Dropdown.OptionData(text));
            }
        }

        public static void RemoveRange(this TMP_Dropdown dropDown, int start, int count = -1)
        {
            var optionsList = dropDown.options;

            // A count of -1 means to the end of the list. For example, with 5 options and start 2,
            // 5 - 2 = 3 options are removed.
            optionsList.RemoveRange(start, count == -1 ? optionsList.Count - start : count);
        }
    }
}
