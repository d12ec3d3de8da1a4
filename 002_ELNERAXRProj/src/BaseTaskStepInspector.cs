/*
 * Edits a task step's activation: an enum field chooses Auto or Trigger, and setting it installs
 * or clears the step's StepActivationAction. After each change, an inline sub-inspector for
 * ActivationAction is rebound so it shows the current action. The template text fields from the
 * base class come after these two entries.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ModestTree;
using UnityEngine;

namespace ELNERA.XRProj
{
	public enum ActivationMode
	{
		Auto,
		Trigger
	}

	public class BaseTaskStepInspector<T> : ProcedureDataInspector<T> where T : TaskStep
	{
		/// <summary>
		/// Auto has no entry, because SetActivationMode looks up only the other modes here, so a
		/// new mode needs its action type added.
		/// </summary>
		private static readonly Dictionary<ActivationMode, Type> ModeMap = new()
		{
			{ ActivationMode.Trigger, typeof(TriggerActivationAction) }
		};

		private SubInspectorProperty _activationProperty;

		protected override string            FieldPrefix       => "step";
		protected override ProcedureElementType FieldElementType => ProcedureElementType.TASKSTEP;

		protected override void Internal_Build()
		{
			AddProperty<EnumProperty>(
					"StepActivationMode",
					GetActivationMode, SetActivationMode)
			   .PropertyType = typeof(ActivationMode);

			_activationProperty        = AddSubInspector(nameof(TaskStep.ActivationAction));
			_activationProperty.Inline = true;

			base.Internal_Build();
		}

		public override void Init(object component)
		{
			base.Init(component);
			UpdateActivationInspector();
		}

		private object GetActivationMode(object instance)
		{
			var step = (TaskStep)Cast(instance);
			// Any action that is not a TriggerActivationAction, including null, reads as Auto.
			return step.ActivationAction is TriggerActivationAction ? ActivationMode.Trigger : ActivationMode.Auto;
		}

		private void SetActivationMode(object instance, object value)
		{
			var           step      = (TaskStep)Cast(instance);
			var           mode      = (ActivationMode)value;
			StepActivationAction newAction = null;

			if (mode != ActivationMode.Auto)
			{
				Type type = ModeMap[mode];
				// An existing component of the type is reused rather than added again; choosing
				// Auto only sets ActivationAction to null and leaves any such component on the
				// step.
				if (!step.TryGetComponent(type, out var comp))
					comp = step.AddComponent(type);

				newAction = (StepActivationAction)comp;
			}

			step.ActivationAction = newAction;
			UpdateActivationInspector();
		}

		private void UpdateActivationInspector()
		{
			// Guards against a call before Internal_Build has created the sub-inspector.
			if (_activationProperty != null)
				RebindSubInspector(_activationProperty);
		}
	}
}
