/*
 * Pairs type names with sprites and looks up the icon for a System.Type; the lookup may return
 * null.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProj
{
    public interface ITypeIconData {
        string TypeName { get; }
        Sprite Icon { get; }
    }

    public interface ITypeIconService
    {
        [CanBeNull]
        Sprite GetIcon(Type type);
    }
}
