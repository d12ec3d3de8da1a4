/*
 * Converts between WorkingUnits values and their scale factor relative to metres, in both
 * directions.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public static class WorkingUnitsUtils
    {
        public static float GetScale(this WorkingUnits units)
        {
            switch (units)
            {
                case WorkingUnits.MM: return 0.001f;
                case WorkingUnits.CM: return 0.01f;
                case WorkingUnits.INCHES: return 0.0254f;
                // M and any other unlisted unit use 1.
                default: return 1f;
            }
        }

        public static WorkingUnits GuessWorkingUnits(float scale)
        {
            // Checks each enum value in declaration order with Mathf.Approximately. For example,
            // 0.01 gives CM, while an unmatched scale such as 0.5 falls back to M.
            foreach (WorkingUnits unit in System.Enum.GetValues(typeof(WorkingUnits)))
            {
                if (Mathf.Approximately(GetScale(unit), scale))
                    return unit;
            }

            return WorkingUnits.M;
        }
    }
}
