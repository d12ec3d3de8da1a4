/*
 * Shows QrCodeData as a combo box of the default compatible data names, without localization.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(QrCodeLibObject))]
	public class QrCodeInspector : AutoInspector<QrCodeLibObject>
	{
		protected override void Internal_Build()
		{
			var comboBox = this.AddProperty<ComboBoxProperty>(nameof(QrCodeLibObject.QrCodeData));
			ConfigureComboBox(comboBox);
		}

		private void ConfigureComboBox(ComboBoxProperty comboBox)
		{
			// The combo box works on indices into this array. The getter finds the current data's
			// position, and the setter stores the name at the chosen index.
			string[] names = QrCodeLibObject.DefaultCompatibleDatas().ToArray();

			comboBox.UseLocalization = false;
			comboBox.SetNames(names);
			comboBox.ConfigureGetSet(
				i => names.IndexOf(Cast(i).QrCodeData),
				(i, val) =>
				{
					Cast(i).QrCodeData = names[(int)val];
				});
		}
	}
}
