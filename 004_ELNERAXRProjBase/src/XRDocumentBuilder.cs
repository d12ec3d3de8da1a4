using System.Linq;
using System.Xml.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Builds the procedure document into its layout controller from the SOP template: the project's
    /// own template, else the default one. The template's layout.xml holds a section for each
    /// element, <c>&lt;procedure&gt;</c>, <c>&lt;task&gt;</c> and <c>&lt;step&gt;</c>, shown once
    /// for the procedure and once for each task and each of its steps. In a section,
    /// <c>&lt;text&gt;</c> shows its text, <c>&lt;image src="…"/&gt;</c> the template's image of that
    /// entry path, <c>&lt;field name="…"/&gt;</c> the element's value of the template field of that
    /// display name, and any other element (a row or a cell) holds those within it.
    /// </summary>
    public class XRDocumentBuilder : MonoBehaviour
    {
        [SerializeField]
        private ProcedureLayoutController _controller;

        [Inject] private IXRProjectManager _projManager;
        [Inject] private IProcedureDocumentService _documentService;

        public ProcedureLayoutController Controller => _controller;

        /// <summary>
        /// Null leaves the document empty.
        /// </summary>
        public void Build(XRProcedure procedure)
        {
            _controller.Clear();

            if (procedure != null)
            {
                SopTemplateFile template = _projManager.ActiveProject.CustomSopTemplate ?? _documentService.GetDefaultTemplate();
                XElement layout = XElement.Parse(template.Layout);

                BuildEntry(template, layout, ProcedureElementType.PROCEDURE, procedure);
                foreach (ProcedureTask task in procedure.Tasks)
                {
                    _controller.AddTask(task, BuildEntry(template, layout, ProcedureElementType.TASK, task));
                    foreach (TaskStep step in task.Steps)
                    {
                        _controller.AddStep(task, step, BuildEntry(template, layout, ProcedureElementType.TASKSTEP, step));
                    }
                }
            }

            _controller.UpdateContent();
        }

        private GameObject BuildEntry(SopTemplateFile template, XElement layout, ProcedureElementType type, ProcedureData data)
        {
            GameObject entry = NewChild(data.name, _controller.transform);
            XElement section = layout.Element(SectionName(type));
            if (section != null)
            {
                BuildContent(template, section, type, data, entry.transform);
            }

            return entry;
        }

        private static void BuildContent(SopTemplateFile template, XElement container, ProcedureElementType type, ProcedureData data, Transform parent)
        {
            foreach (XElement element in container.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "text":
                        NewChild("text", parent).AddComponent<TextMeshProUGUI>().text = element.Value;
                        break;
                    case "image":
                        template.Resources.TryGetValue((string)element.Attribute("src") ?? "", out Texture2D texture);
                        NewChild("image", parent).AddComponent<RawImage>().texture = texture;
                        break;
                    case "field":
                        string name = (string)element.Attribute("name");
                        ProcedureFieldTemplate field = template.GetFields(type).FirstOrDefault(f => f.DisplayName == name);
                        if (field != null)
                        {
                            BuildField(field, data, FieldKey(type, field.DisplayName), NewChild(field.DisplayName, parent));
                        }
                        break;
                    default:
                        BuildContent(template, element, type, data, NewChild(element.Name.LocalName, parent).transform);
                        break;
                }
            }
        }

        /// <summary>
        /// A text field takes what is typed when its template accepts it, and otherwise shows the
        /// template's message and its stored value again; a combo field offers its values.
        /// </summary>
        private static void BuildField(ProcedureFieldTemplate field, ProcedureData data, string key, GameObject widget)
        {
            if (field is ComboTextFieldTemplate combo)
            {
                var dropdown = widget.AddComponent<TMP_Dropdown>();
                dropdown.captionText = NewChild("Label", widget.transform).AddComponent<TextMeshProUGUI>();
                dropdown.AddOptions(combo.Values.ToList());
                dropdown.SetValueWithoutNotify(Mathf.Max(0, System.Array.IndexOf(combo.Values, data.GetTextField(key))));
                dropdown.onValueChanged.AddListener(index => data.SetTextField(key, combo.Values[index]));
            }
            else if (field is TextFieldTemplate text)
            {
                var input = widget.AddComponent<TMP_InputField>();
                input.textComponent = NewChild("Text", widget.transform).AddComponent<TextMeshProUGUI>();
                input.textComponent.text = data.GetTextField(key);
                input.SetTextWithoutNotify(data.GetTextField(key));
                var messageText = NewChild("Message", widget.transform).AddComponent<TextMeshProUGUI>();
                input.onEndEdit.AddListener(value =>
                {
                    if (text.Validate(value, out string message))
                    {
                        data.SetTextField(key, value);
                    }
                    else
                    {
                        input.SetTextWithoutNotify(data.GetTextField(key));
                    }

                    messageText.text = message;
                });
            }
            else if (field is ImageFieldTemplate)
            {
                ImageMediaObject image = data.GetImageField(key);
                widget.AddComponent<RawImage>().texture = image != null ? image.Media : null;
            }
        }

        private static string SectionName(ProcedureElementType type)
        {
            return type switch
            {
                ProcedureElementType.PROCEDURE => "procedure",
                ProcedureElementType.TASK => "task",
                _ => "step",
            };
        }

        /// <summary>
        /// The key under which the editor's inspector keeps the field's value: "Part Number" of a
        /// step gives "step_part_number".
        /// </summary>
        private static string FieldKey(ProcedureElementType type, string displayName)
        {
            return (SectionName(type) + "_" + displayName.Replace(" ", "_")).ToLower();
        }

        private static GameObject NewChild(string name, Transform parent)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child;
        }
    }
}
