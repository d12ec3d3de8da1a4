/*
 * Two ISearchDataSource value types: one wraps a caller's list or enumerable, the other takes a
 * snapshot of the scene's components of a given type.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public struct DataSource : ISearchDataSource
    {
        private readonly IReadOnlyList<Component> _source;
        private readonly IEnumerable<Component> _sourceEnumerable;

        public DataSource(IReadOnlyList<Component> source)
        {
            _source = source;
            _sourceEnumerable = null;
        }

        public DataSource(IEnumerable<Component> sourceEnumerable)
        {
            _source = null;
            _sourceEnumerable = sourceEnumerable;
        }

        public IEnumerable<Component> GetItems()
        {
            // Each constructor sets exactly one field, so whichever is non-null is returned.
            return _source ?? _sourceEnumerable;
        }
    }

    public struct SceneDataSource : ISearchDataSource
    {
        private readonly Component[] _components;

        public SceneDataSource(XRScene scene, Type type)
        {
            // ToArray copies the result at construction, so scene changes made later show only in
            // a newly built source.
            _components = scene.GetObjects(type, false).ToArray();
        }

        public IEnumerable<Component> GetItems()
        {
            return _components;
        }
    }
}
