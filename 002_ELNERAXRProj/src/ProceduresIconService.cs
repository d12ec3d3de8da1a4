/*
 * Pairs procedure data types with sprites for TypeIconService. Each entry is serialized so it can
 * be edited in the inspector, and the entries are read back through TypeName and Icon.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class ProceduresIconService : TypeIconService<ProceduresIconService.IconData>
    {
        [Serializable]
        public struct IconData : ITypeIconData
        {
            /// <summary>
            /// The type name can only be picked from ProcedureData types.
            /// </summary>
            [TypeSelector(typeof(ProcedureData), true)]
            [SerializeField] private string _typeName;
            [SerializeField] private Sprite _icon;
            
            public string TypeName => _typeName;
            public Sprite Icon => _icon;
        }
    }
}
