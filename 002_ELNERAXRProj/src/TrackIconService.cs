/*
 * Supplies track icons by type. Each IconData entry pairs a TimelineTrack type name, picked in the
 * inspector, with a sprite.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.XRProj
{
    public class TrackIconService : TypeIconService<TrackIconService.IconData>
    {
        [Serializable]
        public struct IconData : ITypeIconData
        {
            /// <summary>
            /// FormerlySerializedAs keeps values that were saved under the older field names.
            /// </summary>
            [SerializeField, TypeSelector(typeof(TimelineTrack), true), FormerlySerializedAs("TypeName")] private string _typeName;
            [SerializeField, FormerlySerializedAs("Icon")] private Sprite _icon;

            public string TypeName => _typeName;
            public Sprite Icon => _icon;

            public Type TrackType()
            {
                return Type.GetType(TypeName);
            }
        }
    }
}
