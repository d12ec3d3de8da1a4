/*
 * Builds the inspector properties for a procedure data item from field templates, using the active
 * project's custom template when it has one and otherwise the document service's default template.
 * Each template becomes either a combo box or a multiline text property, and both read and write
 * the item's text field under a key made from the display name and the subclass's prefix.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ModestTree;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
	public abstract class ProcedureDataInspector<TData> : AutoInspector<TData> where TData : ProcedureData
	{
		[Inject] private IProcedureDocumentService _documentService;
		[Inject] private IXRProjectManager         _projManager;

		protected abstract string            FieldPrefix       { get; }
		protected abstract ProcedureElementType FieldElementType { get; }

		public override void Dispose()
		{
			base.Dispose();
			Clear();
		}

		/// <summary>
		/// Templates are fetched on each build, so changes to the active project's template show up
		/// the next time the inspector is built.
		/// </summary>
		protected override void Internal_Build()
		{
			ProcedureFieldTemplate[] templates = (_projManager.ActiveProject.CustomSopTemplate ?? _documentService.GetDefaultTemplate())
			   .GetFields(FieldElementType).ToArray();

			foreach (ProcedureFieldTemplate t in templates)
			{
				// The key is fixed here and captured by both accessors, so reads and writes always
				// use the same field name.
				string fixedField = ApplyNamePrefix(t.DisplayName, FieldPrefix);

				// The combo check runs first, so a template that matches both types becomes a
				// combo box; templates matching neither are skipped.
				if (t is ComboTextFieldTemplate comboTemplate)
				{
					string[] comboValues = comboTemplate.Values;
					var comboProp = new ComboBoxProperty(t.DisplayName,
						instance =>
						{
							var data = Cast(instance).GetTextField(fixedField);
							// A stored value not found among the options gives an index of -1,
							// which the clamp turns into 0, the first option.
							return Mathf.Clamp(comboValues.IndexOf(data), 0, comboValues.Length);
						},
						(instance, value) =>
						{
							var index = (int)value;
							Cast(instance).SetTextField(fixedField, comboValues[index]);
						}) { UseLocalization = false };

					comboProp.SetNames(comboValues);
					AddProperty(comboProp);
				}
				else if (t is TextFieldTemplate textTemplate)
				{
					var textProp = new TextProperty(t.DisplayName,
						instance => Cast(instance).GetTextField(fixedField),
						(instance, value) => Cast(instance).SetTextField(fixedField, (string)value))
					{
						Multiline    = true,
						LineCount    = 2,
						IsReadOnly   = false,
						UseLocalization = false
					};

					AddProperty(textProp);
				}
			}
		}

		/// <summary>
		/// Spaces become underscores and the result is lowercased, e.g. prefix "task" and "Safety
		/// Note" give "task_safety_note".
		/// </summary>
		private static string ApplyNamePrefix(string rawName, string prefix)
		{
			rawName           =  rawName.Replace(" ", "_");
			return (prefix + "_" + rawName).ToLower();
		}
	}
}
