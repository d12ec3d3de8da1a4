/*
 * Tool-menu panel for the 3D paint tool. Initialize receives the Write3DTool and caches its pen
 * sub-tool. Start then wires the mode buttons to the tool and the brush, colour and thickness
 * controls to the pen, so Initialize must run before Start. Update copies the pen's thickness into
 * the slider when the two drift apart, so changes made elsewhere are shown.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
	public class Paint3DPanel : ToolMenuPanel<Write3DTool>
	{
		public Brush3DButton[] Brushes;
		public ColorButton[] Colors;
		public RadioButton PenButton;
		public RadioButton EraserButton;
		public RadioButton MeasureButton;
		public Button ClearButton;
		public Slider BrushThicknessSlider;
		private Write3DTool _paint;
		private Pen3D _pen;

		private void Start()
		{
			PenButton.OnSelected.AddListener(() => _paint.SetTool(Paint3DToolId.PEN));
			EraserButton.OnSelected.AddListener(() => _paint.SetTool(Paint3DToolId.ERASER));
			MeasureButton.OnSelected.AddListener(() => _paint.SetTool(Paint3DToolId.MEASURE));
			
			foreach (var brushButton in Brushes)
			{
				brushButton.OnSelected += _pen.SetBrush;
			}
			
			ClearButton.onClick.AddListener(_paint.Clear);
			BrushThicknessSlider.onValueChanged.AddListener(thickness => _pen.SetStrokeThickness(thickness));
			
			foreach (var colorButton in Colors)
			{
				colorButton.OnSelected += _pen.SetColor;
			}
			
			// The range is set before the value because a Slider clamps its value to the current
			// min and max.
			BrushThicknessSlider.minValue = _pen.MinThickness;
			BrushThicknessSlider.maxValue = _pen.MaxThickness;
			BrushThicknessSlider.value = _pen.Thickness;
		}

		protected void Update()
		{
			// Approximately ignores float noise. Setting the value raises onValueChanged, which
			// writes the same thickness back to the pen.
			if (!Mathf.Approximately(BrushThicknessSlider.value, _pen.Thickness))
			{
				BrushThicknessSlider.value = _pen.Thickness;
			}
		}

		protected override void Initialize(Write3DTool tool)
		{
			_paint = tool;
			_pen = _paint.GetTool<Pen3D>(Paint3DToolId.PEN);
		}
	}
}
