// Stand-in for ModelShark's Pro Tooltips TooltipTrigger: the component that shows a tooltip over its object; it keeps the tooltip's named text fields. No tooltip is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ModelShark
{
    [Serializable]
    public partial class ParameterizedTextField
    {
        public string name;
        public string placeholder;
        public string value;
    }

    public partial class TooltipTrigger : MonoBehaviour
    {
        public List<ParameterizedTextField> parameterizedTextFields = new List<ParameterizedTextField>();

        /// <summary>Sets the value of the named text field, adding the field when the tooltip has none of that name.</summary>
        public void SetText(string parameterName, string text)
        {
            var field = parameterizedTextFields.Find(f => f.name == parameterName);
            if (field == null)
            {
                field = new ParameterizedTextField { name = parameterName };
                parameterizedTextFields.Add(field);
            }

            field.value = text;
        }
    }
}
