/*
 * Moves values between a page's controls and the shared data through DataContextReader and
 * ControlParser. FillFieldsNextPage pushes stored values into the controls. GatherPageInfo reads
 * the control values and saves them, and on back navigation it first drops the values flagged
 * Changing and removes their runtime parameters.
 */
using System.Collections.Generic;
using FenraLia.Core.DependencyObjects;
using FenraLia.Core.Tools.ControlTool;
using FenraLia.RuntimeInfo;

namespace FenraLia.Utils
{
    public class FrameworkElementUtil
    {
        public static void FillFieldsNextPage(List<object> controls, List<RuntimeParameter> parametersTable)
        {
            // FillInfo runs only when the controls list has items and parametersTable is not null.
            if ((controls != null && controls.Count > 0) && parametersTable != null)
            {
                DataContextReader.FillInfo(controls);
            }
        }

        public static void GatherPageInfo(List<object> controls, bool back = false)
        {
            if (controls == null || controls.Count <= 0)
            {
                return;
            }

            var values = ControlParser.GetControlValues(controls);

            // Going back drops the values flagged Changing before saving, so only the rest are
            // stored.
            if (back)
            {
                DeleteChangingValue(ref values);
            }

            DataContextReader.SaveControlValue(values);
        }

        /// <summary>
        /// Builds a new list and assigns it through ref, so the caller's variable ends up holding
        /// the filtered list while the list passed in stays unchanged.
        /// </summary>
        private static void DeleteChangingValue(ref List<ControlValue> controls)
        {
            if (controls == null || controls.Count <= 0)
            {
                return;
            }
            
            var newControls = new List<ControlValue>();
            
            foreach (var control in controls)
            {
                if (!control.Changing)
                {
                    newControls.Add(control);
                }
                else
                {
                    // Each dropped value's key is also removed from the shared RuntimeParameters
                    // table.
                    RuntimeParameters.RemoveParameter(control.Key);
                }
            }
            
            controls = newControls;
        }
    }
}
