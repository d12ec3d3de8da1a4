/*
 * Extension giving a procedure's total length as the sum of every step's Duration across all its
 * tasks; a procedure with no steps gives 0.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	public static class EditorProcedureUtils
	{
		public static float CalcDuration(this XRProcedure procedure)
		{
			float duration = 0;

			foreach (ProcedureTask task in procedure.Tasks)
			{
				foreach (TaskStep step in task.Steps)
				{
					duration += step.Duration;
				}
			}

			return duration;
		}
	}
}
