/*
 * Serializable settings for one material slot: index, name, colour, optional texture override,
 * alpha handling, tiling and UV offset. SetMaterialData fills in the colour and alpha fields from
 * a Unity Material. Tiling, offset and texture override are left as they are.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [Serializable]
    public class XRMaterial
    {
        [SerializeField] private int _index;
        [SerializeField] private string _materialName;
        [SerializeField] private Color _color;
        [SerializeField] private ImageMediaObject _textureOverride;

        [SerializeField] private bool _alphaClip;
        [SerializeField] private float _cutoff = 0.5f;
        [SerializeField] private SurfaceType _alphaMode;

        /// <summary>
        /// U and V tiling may be coupled through _uniformTiling; read them through the properties,
        /// not these fields.
        /// </summary>
        [SerializeField] private float _uTiling = 1;
        [SerializeField] private bool _uniformTiling = true;
        [SerializeField] private float _vTiling = 1;
        [SerializeField] private float _uOffset;
        [SerializeField] private float _vOffset;

        /// <summary>
        /// Copies identity, colour and alpha settings from mat; existing tiling and offset values
        /// are kept.
        /// </summary>
        public void SetMaterialData(int index, Material mat)
        {
            _index = index;
            _materialName = mat.name;
            _color = mat.GetBaseColor();
            _alphaClip = mat.GetAlphaClip();
            _cutoff = mat.GetCutoff();
            _alphaMode = mat.GetAlphaMode();
        }

        public int Index
        {
            get => _index;
            set => _index = value;
        }

        public ImageMediaObject TextureOverride
        {
            get => _textureOverride;
            set => _textureOverride = value;
        }

        public string MaterialName
        {
            get => _materialName;
            set => _materialName = value;
        }

        public float UTiling
        {
            get => _uTiling;
            set
            {
                // With uniform tiling on, both fields are written: UTiling = 2 stores 2 in
                // _uTiling and _vTiling.
                if (_uniformTiling)
                    _vTiling = value;

                _uTiling = value;
            }
        }

        public float VTiling
        {
            // With uniform tiling on, V always reads the U value, so _vTiling matters only while
            // uniform tiling is off.
            get => UniformTiling ? _uTiling : _vTiling;
            set
            {
                // Under uniform tiling only _uTiling is written: VTiling = 3 makes both properties
                // read 3, but _vTiling keeps its old value and shows again if uniform tiling is
                // turned off.
                if (_uniformTiling)
                {
                    _uTiling = value;
                    return;
                }

                _vTiling = value;
            }
        }

        public bool UniformTiling
        {
            get => _uniformTiling;
            set => _uniformTiling = value;
        }

        public float UOffset
        {
            get => _uOffset;
            set => _uOffset = value;
        }

        public float VOffset
        {
            get => _vOffset;
            set => _vOffset = value;
        }

        public Color Color
        {
            get => _color;
            set => _color = value;
        }

        public SurfaceType AlphaMode
        {
            get => _alphaMode;
            set => _alphaMode = value;
        }

        public bool AlphaClip
        {
            get => _alphaClip;
            set => _alphaClip = value;
        }

        public float Cutoff
        {
            get => _cutoff;
            set => _cutoff = value;
        }
    }
}
