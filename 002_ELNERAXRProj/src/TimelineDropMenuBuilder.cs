/*
 * Builds a context menu of track templates at a given position. Open stores the templates and the
 * click handler and then opens the target, and AddOptions lists one option per template, nested
 * under the template's group when it has one.
 */
using System;
using System.Collections.Generic;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class TimelineDropMenuBuilder : ContextMenuBuilder
    {
        private Action<ITrackTemplate> _onClick;
        private IEnumerable<ITrackTemplate> _templates;

        public override bool Dynamic => true;

        public void Open(Vector3 location, IEnumerable<ITrackTemplate> templates, Action<ITrackTemplate> onClick)
        {
            Target.transform.position = location;
            _templates = templates;
            _onClick = onClick;
            Target.Open();
        }

        public override void AddOptions()
        {
            foreach (ITrackTemplate template in _templates)
            {
                string category = template.Name;
                if (!string.IsNullOrEmpty(template.Group))
                {
                    // A template with Group "Lights" and Name "Spot" is listed as "Lights/Spot";
                    // with no group it is just "Spot".
                    category = template.Group + "/" + category;
                }
                AddOption(category, () =>
                {
                    // Each lambda captures its own loop template, so a click passes the matching
                    // template to the stored handler.
                    _onClick.Invoke(template);
                });
            }
        }
    }
}
